/*
 * Drives the screen-space UI around a Vuforia-tracked VuMark scene. Each frame it raycasts taps
 * into the 3D scene, shows or hides panels through their CanvasGroups, and spins a loading image.
 * Button handlers mostly change UI_STATE rather than setting panel visibility themselves.
 * ReadGameState then turns GameManager.GAME_STATE, GameManager.SCAN_STATE and UI_STATE into panel
 * settings on the next Update. Two worker threads, stored one at a time in _myUIThread, post the
 * scanned game id to a user profile service and fetch past game box scores; they share
 * GameManager.vuMarkIdList under a lock and hand Unity object work back through
 * UnityMainThreadDispatcher.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;
using System;
using System.Threading;
using Newtonsoft.Json;
using System.Xml;
using System.IO;
using Vuforia;

/// <summary>
/// Singleton MonoBehaviour. Awake must run before any handler, because it caches the CanvasGroups
/// and subscribes to the tracking and GameManager events the other methods rely on. The three
/// pointer interface methods have empty bodies.
/// </summary>
public class UIController : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerClickHandler {

    /// <summary>
    /// Screen mode of the UI. ReadGameState reads it every frame to decide which of the top,
    /// onboarding and option panels are visible.
    /// </summary>
    public enum UIState
    {
        None,
        RightMenu,
        OptionButtons,
        VuMarkAnimate,
        Ingame,
        VideoMode,
    }

    /// <summary>
    /// Set by the first instance to wake. Any later instance destroys its own GameObject.
    /// </summary>
    public static UIController Instance = null;

    #region INSPECTOR
    public GameObject PlayerCardObject;
    public GameObject RightMenuPanelObject;

    public Button[] TopQuarterPanelButtons;

    public GameObject TopPanel;
    public GameObject OnboardingPanel;
    public GameObject ErrorPanel;
    public GameObject ScrollContent;
    public GameObject ScrollView;
    public GameObject GameCard;
    public GameObject BackButton;
    public GameObject OptionButtonCanvas;
    public GameObject LoadingImage;

    public GameObject ErrorCourtPanelObject;
    public Text ErrorText;

    public DefaultTrackableEventHandler defaultTrackableEventHandler;
    #endregion

    #region UI
    /// <summary>
    /// Raised with GameManager.GAME_ID when a ball object is tapped and no player card is showing.
    /// It is null while nothing has subscribed, which Update checks before calling it.
    /// </summary>
    public UnityAction<string> OnSubmitShotsData;

    public UIState UI_STATE = UIState.None;
    /// <summary>
    /// _lastPressedButton and _lastSprite together record which quarter button is highlighted and
    /// which sprite to put back on it when another quarter is picked.
    /// </summary>
    public Button _lastPressedButton;
    /// <summary>
    /// Written from worker threads and read in Update, where it shows the spinner's parent and
    /// rotates the spinner.
    /// </summary>
    public bool isLoading;
    /// <summary>
    /// Recomputed each frame in Update from the player card's alpha, so a write elsewhere only
    /// holds until the next frame.
    /// </summary>
    public bool isPlayerCardOn;
    /// <summary>
    /// True while the right menu is open. It blocks the sideline links and makes Update clamp the
    /// menu scroll each frame.
    /// </summary>
    public bool onMenuClick;

    /// <summary>
    /// The fetch thread adds one for each id it tries, whether or not that card loaded. OnBackClick
    /// resets it, and OnDragBegin uses it as the scroll limit.
    /// </summary>
    private int _gameCardCount;
    public Sprite _lastSprite;

    private CanvasGroup _playerCardCG;
    private CanvasGroup _topPanelCG;
    private CanvasGroup _onBoardingPanelCG;
    private CanvasGroup _errorPanelCG;
    private CanvasGroup _optionButtonCG;

    /// <summary>
    /// Holds the game cards and the back button built for the right menu, so OnBackClick can
    /// destroy them together.
    /// </summary>
    private List<GameObject> menuObjectList;
    #endregion

    /// <summary>
    /// Holds whichever worker thread was started last. Both workers compare it with
    /// Thread.CurrentThread in their final step.
    /// </summary>
    private Thread _myUIThread;


    private void Awake ()
    {
        // Unity defers Destroy to the end of the frame, so the rest of Awake still runs on a
        // duplicate instance.
        if (Instance == null)
            Instance = this;
        else
            Destroy(this.gameObject);

        _playerCardCG = PlayerCardObject.GetComponent<CanvasGroup>();
        _topPanelCG = TopPanel.GetComponent<CanvasGroup>();
        _onBoardingPanelCG = OnboardingPanel.GetComponent<CanvasGroup>();
        _optionButtonCG = OptionButtonCanvas.GetComponent<CanvasGroup>();
        _errorPanelCG = ErrorPanel.GetComponent<CanvasGroup>();
        menuObjectList = new List<GameObject>();

        // Tracking events only change GameManager.SCAN_STATE. The visible reaction comes later
        // from ReadGameState.
        defaultTrackableEventHandler.TrackingFound += OnVuMarkFound;
        defaultTrackableEventHandler.TrackingLost += OnVuMarkLost;

        // GameManager.Instance must already exist when this Awake runs, or these subscriptions
        // throw.
        GameManager.Instance.OnShowOptionButtons += ShowOptionButtons;
        GameManager.Instance.OnShowIngameShotChart += ShowIngameShotChart;
        GameManager.Instance.OnVuMarkScanPostGameIDToServer += PostGameIdToUserProfile;

        // Quarter 1 starts highlighted. Its normal sprite is saved so a later quarter pick can
        // restore it, and its pressed sprite is shown instead.
        _lastPressedButton = TopQuarterPanelButtons[0];
        _lastSprite = TopQuarterPanelButtons[0].image.sprite;
        TopQuarterPanelButtons[0].image.sprite = TopQuarterPanelButtons[0].spriteState.pressedSprite;
        ErrorCourtPanelObject.SetActive(false);
    }
    void Update ()
    {
        // A press casts a physics ray from the main camera, and the tag of the nearest collider
        // hit picks the action.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {

                if (hit.transform.tag == "BasketBall" && !isPlayerCardOn)
                {
                    // Only the first tapped ball is remembered. ClosePlayerCard clears it so the
                    // next tap can be recorded.
                    if (GameManager.Instance.lastShotIdGameObject == null)
                    {
                        GameManager.Instance.lastShotIdGameObject = hit.transform.gameObject;
                    }
                    // The card fades in over one second. Once alpha reaches 0.8, the check below
                    // marks the card as on, which blocks further ball and sideline taps.
                    _playerCardCG.DOFade(1, 1f);
                    if (OnSubmitShotsData != null)
                    {
                        OnSubmitShotsData(GameManager.Instance.GAME_ID);
                    }
                    // The tapped object's name is handed to its own PlayerCard component.
                    hit.transform.gameObject.GetComponent<PlayerCard>().LoadPlayerData(hit.transform.name);

                }
                //FOR Sideline ads
                else if (hit.transform.tag.Equals("sideline1") && !isPlayerCardOn && !onMenuClick)
                {
                    Application.OpenURL(GameManager.Instance.SIDELINEAD1_URL);
                }
                else if (hit.transform.tag.Equals("sideline2") && !isPlayerCardOn && !onMenuClick)
                {
                    Application.OpenURL(GameManager.Instance.SIDELINEAD2_URL);
                }
            }
        }

        // Input follows the alpha: at 0.8 or above the card takes clicks, and below that clicks
        // pass through it. A fade-in therefore enables input partway through rather than at the
        // end.
        if (_playerCardCG.alpha >= 0.8f)
        {
            isPlayerCardOn = true;
            _playerCardCG.interactable = true;
            _playerCardCG.blocksRaycasts = true;
        }
        else
        {
            isPlayerCardOn = false;
            _playerCardCG.interactable = false;
            _playerCardCG.blocksRaycasts = false;
        }

        // DEV TOOL
        if (Input.GetKey(KeyCode.Escape) && UI_STATE == UIState.RightMenu)
        {
            // GetKey stays true on every frame the key is held. OnBackClick sets UI_STATE to None,
            // so this condition fails on the next frame and one hold closes the menu only once.
            OnBackClick();
        }

        if (isLoading)
        {
            // The parent is toggled rather than the image itself. The spin runs at 100 degrees per
            // second about the view axis, scaled by frame time.
            LoadingImage.transform.parent.gameObject.SetActive(true);
            LoadingImage.transform.Rotate(Vector3.back * Time.deltaTime * 100);
        }
        else
        {
            LoadingImage.transform.parent.gameObject.SetActive(false);
        }

        if (onMenuClick)
        {
            // Clamping runs every frame while the menu is open, not only when a drag starts.
            OnDragBegin();
        }
        
        // Panel visibility is recomputed every frame, so writes to those CanvasGroups made
        // elsewhere are overwritten here.
        ReadGameState();
    }
    #region Quarter
    /// <summary>
    /// Order matters: data is reset and PERIOD set before LoadShotChartData reads them. The
    /// previously highlighted button gets its saved sprite back, and this one shows its pressed
    /// sprite.
    /// </summary>
    public void SelectQuarter_1 ()
    {
        ErrorCourtPanelObject.SetActive(false);
        DataDispatcher.Instance.ResetAllData();

        GameManager.Instance.PERIOD = "1";

        // change image;
        _lastPressedButton.image.sprite = _lastSprite;


        TopQuarterPanelButtons[0].image.sprite = TopQuarterPanelButtons[0].spriteState.pressedSprite;
        _lastPressedButton = TopQuarterPanelButtons[0];
        // The disabled sprite is saved as the one to restore later. After the first switch, a
        // deselected quarter therefore shows its disabled look, not the normal sprite Awake saved.
        _lastSprite = TopQuarterPanelButtons[0].spriteState.disabledSprite;
        DataDispatcher.Instance.LoadShotChartData();
    }

    /// <summary>
    /// Same steps as SelectQuarter_1, for period "2" and button index 1.
    /// </summary>
    public void SelectQuarter_2 ()
    {
        ErrorCourtPanelObject.SetActive(false);
        DataDispatcher.Instance.ResetAllData();

        GameManager.Instance.PERIOD = "2";

        // change image;
        _lastPressedButton.image.sprite = _lastSprite;
        TopQuarterPanelButtons[1].image.sprite = TopQuarterPanelButtons[1].spriteState.pressedSprite;
        _lastPressedButton = TopQuarterPanelButtons[1];
        _lastSprite = TopQuarterPanelButtons[1].spriteState.disabledSprite;
        DataDispatcher.Instance.LoadShotChartData();
    }

    /// <summary>
    /// Same steps as SelectQuarter_1, for period "3" and button index 2.
    /// </summary>
    public void SelectQuarter_3 ()
    {
        ErrorCourtPanelObject.SetActive(false);
        DataDispatcher.Instance.ResetAllData();

        GameManager.Instance.PERIOD = "3";

        // change image;
        _lastPressedButton.image.sprite = _lastSprite;
        TopQuarterPanelButtons[2].image.sprite = TopQuarterPanelButtons[2].spriteState.pressedSprite;
        _lastPressedButton = TopQuarterPanelButtons[2];
        _lastSprite = TopQuarterPanelButtons[2].spriteState.disabledSprite;
        DataDispatcher.Instance.LoadShotChartData();
    }

    /// <summary>
    /// Same steps as SelectQuarter_1, for period "4" and button index 3.
    /// </summary>
    public void SelectQuarter_4 ()
    {
        ErrorCourtPanelObject.SetActive(false);
        DataDispatcher.Instance.ResetAllData();

        GameManager.Instance.PERIOD = "4";

        // change image;
        _lastPressedButton.image.sprite = _lastSprite;
        TopQuarterPanelButtons[3].image.sprite = TopQuarterPanelButtons[3].spriteState.pressedSprite;
        _lastPressedButton = TopQuarterPanelButtons[3];
        _lastSprite = TopQuarterPanelButtons[3].spriteState.disabledSprite;
        DataDispatcher.Instance.LoadShotChartData();
    }
    /// <summary>
    /// Unlike the numbered quarters, this loads data only in Postgame, and only when HasOT says so.
    /// In any other game state the data stays reset and nothing is loaded.
    /// </summary>
    public void Select_OT ()
    {
        ErrorCourtPanelObject.SetActive(false);
        DataDispatcher.Instance.ResetAllData();

        GameManager.Instance.PERIOD = "OT";

        // change image;
        _lastPressedButton.image.sprite = _lastSprite;
        TopQuarterPanelButtons[4].image.sprite = TopQuarterPanelButtons[4].spriteState.pressedSprite;
        _lastPressedButton = TopQuarterPanelButtons[4];
        _lastSprite = TopQuarterPanelButtons[4].spriteState.disabledSprite;

        // Show error panel if the game does not have OT.
        if (GameManager.Instance.GAME_STATE == GameManager.GameState.Postgame)
        {
            // HasOT is compared as text, so only the exact lowercase strings "true" and "false"
            // act. Any other value leaves the court error panel hidden and the data unloaded.
            if (DataDispatcher.Instance.shotChartData.HasOT == "true")
            {
                ErrorCourtPanelObject.SetActive(false);
                DataDispatcher.Instance.LoadShotChartData();
            }
            else if (DataDispatcher.Instance.shotChartData.HasOT == "false")
            {
                ErrorCourtPanelObject.SetActive(true);
            }
        }
        
        
    }
    #endregion
    /// <summary>
    /// Slides the right menu panel left by its own width over 0.25 s. For example, at x = 0 with
    /// width 400 it moves to -400, and OnBackClick adds the width back.
    /// </summary>
    public void ClickMenuButton ()
    {
        if (_myUIThread != null)
        {
            isLoading = true;
            _myUIThread = new Thread(GetPastGameScores);
            _myUIThread.Start();
        }
        // RightMenu state makes ReadGameState hide the top panel and makes Update clamp the menu
        // scroll.
        onMenuClick = true;
        UI_STATE = UIState.RightMenu;

        float panelWidth = RightMenuPanelObject.GetComponent<RectTransform>().sizeDelta.x;
        float moveAmount = RightMenuPanelObject.transform.localPosition.x - (panelWidth);

        RightMenuPanelObject.transform.DOLocalMoveX(moveAmount, 0.25f);
    }

    /// <summary>
    /// Input is turned off at once rather than when the 0.5 s fade ends. The info canvas of the
    /// last tapped ball fades over 0.3 s, and the reference is cleared so the next tap records a
    /// new ball.
    /// </summary>
    public void ClosePlayerCard ()
    {
        isPlayerCardOn = false;
        _playerCardCG.DOFade(0, 0.5f);
        _playerCardCG.interactable = false;
        _playerCardCG.blocksRaycasts = false;
        if (GameManager.Instance.lastShotIdGameObject != null)
        {
            GameManager.Instance.lastShotIdGameObject.GetComponent<PlayerCard>().PlayerInfoCanvas.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
            GameManager.Instance.lastShotIdGameObject = null;
        }
    }

    /// <summary>
    /// Maps game state, scan state and UI_STATE onto the panel CanvasGroups. A panel is shown with
    /// alpha 1 plus interactable and raycast blocking on, and hidden with all three off. A branch
    /// that doesn't mention a panel leaves it as an earlier frame set it; for example, RightMenu
    /// leaves the option buttons alone, and Ingame leaves the top and onboarding panels alone.
    /// </summary>
    void ReadGameState ()
    {

        switch (GameManager.Instance.GAME_STATE)
        {
            // Pregame only shows the error panel. Of the cases below, only GameState.None hides it
            // again.
            case GameManager.GameState.Pregame:
                ErrorText.text = "No stats are currently available. \nPlease check back when the game starts.";
                _errorPanelCG.alpha = 1f;
                _errorPanelCG.interactable = true;
                _errorPanelCG.blocksRaycasts = true;
                break;
            case GameManager.GameState.Ingame:
            case GameManager.GameState.Postgame:
                // While the marker is tracked, the top panel appears only in UI_STATE None. Every
                // other mode hides it, except Ingame, which leaves it as it was.
                if (GameManager.Instance.SCAN_STATE == GameManager.ScanState.VuMarkScan)
                {

                    if (UI_STATE == UIState.None)
                    {
                        _onBoardingPanelCG.alpha = 0f;
                        _onBoardingPanelCG.interactable = false;
                        _onBoardingPanelCG.blocksRaycasts = false;

                        _topPanelCG.alpha = 1f;
                        _topPanelCG.interactable = true;
                        _topPanelCG.blocksRaycasts = true;

                        _optionButtonCG.alpha = 0f;
                        _optionButtonCG.blocksRaycasts = false;
                        _optionButtonCG.interactable = false;
                    }
                    else if (UI_STATE == UIState.VuMarkAnimate)
                    {
                        _onBoardingPanelCG.alpha = 0f;
                        _onBoardingPanelCG.interactable = false;
                        _onBoardingPanelCG.blocksRaycasts = false;

                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;

                        _optionButtonCG.alpha = 0f;
                        _optionButtonCG.blocksRaycasts = false;
                        _optionButtonCG.interactable = false;
                    }
                    else if (UI_STATE == UIState.RightMenu)
                    {
                        _onBoardingPanelCG.alpha = 0f;
                        _onBoardingPanelCG.interactable = false;
                        _onBoardingPanelCG.blocksRaycasts = false;
                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;
                    }
                    else if (UI_STATE == UIState.OptionButtons)
                    {
                        _onBoardingPanelCG.alpha = 0f;
                        _onBoardingPanelCG.interactable = false;
                        _onBoardingPanelCG.blocksRaycasts = false;

                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;

                        _optionButtonCG.alpha = 1f;
                        _optionButtonCG.blocksRaycasts = true;
                        _optionButtonCG.interactable = true;
                    }
                    else if (UI_STATE == UIState.VideoMode)
                    {
                        _onBoardingPanelCG.alpha = 0f;
                        _onBoardingPanelCG.interactable = false;
                        _onBoardingPanelCG.blocksRaycasts = false;

                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;

                        _optionButtonCG.alpha = 0f;
                        _optionButtonCG.blocksRaycasts = false;
                        _optionButtonCG.interactable = false;
                    }
                    else if (UI_STATE == UIState.Ingame)
                    {
                        _optionButtonCG.alpha = 0f;
                        _optionButtonCG.blocksRaycasts = false;
                        _optionButtonCG.interactable = false;
                    }
                }
                else if (GameManager.Instance.SCAN_STATE == GameManager.ScanState.VuMarkLost)
                {
                    // With the marker lost, every mode except Ingame hides the top panel.
                    // Onboarding shows in None, OptionButtons and VideoMode.
                    if (UI_STATE == UIState.None)
                    {
                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;

                        _onBoardingPanelCG.alpha = 1f;
                        _onBoardingPanelCG.interactable = true;
                        _onBoardingPanelCG.blocksRaycasts = true;
                    }
                    else if (UI_STATE == UIState.VuMarkAnimate)
                    {
                        _onBoardingPanelCG.alpha = 0f;
                        _onBoardingPanelCG.interactable = false;
                        _onBoardingPanelCG.blocksRaycasts = false;

                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;

                        _optionButtonCG.alpha = 0f;
                        _optionButtonCG.blocksRaycasts = false;
                        _optionButtonCG.interactable = false;
                    }
                    else if (UI_STATE == UIState.RightMenu)
                    {
                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;

                        _onBoardingPanelCG.alpha = 0f;
                        _onBoardingPanelCG.interactable = false;
                        _onBoardingPanelCG.blocksRaycasts = false;
                    }
                    else if (UI_STATE == UIState.OptionButtons)
                    {
                        _onBoardingPanelCG.alpha = 1f;
                        _onBoardingPanelCG.interactable = true;
                        _onBoardingPanelCG.blocksRaycasts = true;

                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;

                        _optionButtonCG.alpha = 0f;
                        _optionButtonCG.blocksRaycasts = false;
                        _optionButtonCG.interactable = false;
                    }
                    else if (UI_STATE == UIState.VideoMode)
                    {
                        _onBoardingPanelCG.alpha = 1f;
                        _onBoardingPanelCG.interactable = true;
                        _onBoardingPanelCG.blocksRaycasts = true;

                        _topPanelCG.alpha = 0f;
                        _topPanelCG.interactable = false;
                        _topPanelCG.blocksRaycasts = false;

                        _optionButtonCG.alpha = 0f;
                        _optionButtonCG.blocksRaycasts = false;
                        _optionButtonCG.interactable = false;
                    }
                    else if (UI_STATE == UIState.Ingame)
                    {
                        _optionButtonCG.alpha = 0f;
                        _optionButtonCG.blocksRaycasts = false;
                        _optionButtonCG.interactable = false;
                    }
                }

                // This runs in Ingame and Postgame whatever the scan state, so an open menu hides
                // the top panel even when SCAN_STATE is neither value above.
                if (UI_STATE == UIState.RightMenu)
                {
                    _topPanelCG.alpha = 0f;
                    _topPanelCG.interactable = false;
                    _topPanelCG.blocksRaycasts = false;
                }
                break;
            case GameManager.GameState.Error:
                _errorPanelCG.alpha = 1f;
                _errorPanelCG.interactable = true;
                _errorPanelCG.blocksRaycasts = true;
                // When this object is the singleton, Instance.ErrorText is the same field as
                // ErrorText.
                Instance.ErrorText.text = "Error has occurred. \nPlease check back later.";

                break;
            // GameState.None, which OnClickQuit sets, is the only case here that clears the error
            // panel, and it shows onboarding.
            case GameManager.GameState.None:
                _onBoardingPanelCG.alpha = 1f;
                _onBoardingPanelCG.interactable = true;
                _onBoardingPanelCG.blocksRaycasts = true;

                _errorPanelCG.alpha = 0;
                _errorPanelCG.interactable = false;
                _errorPanelCG.blocksRaycasts = false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The tracking callbacks only record the scan state. ReadGameState turns that into panel
    /// changes.
    /// </summary>
    void OnVuMarkFound ()
    {
        GameManager.Instance.SCAN_STATE = GameManager.ScanState.VuMarkScan;

    }

    void OnVuMarkLost ()
    {
        GameManager.Instance.SCAN_STATE = GameManager.ScanState.VuMarkLost;
    }

    /// <summary>
    /// Runs the profile post on a worker thread so the blocking web request doesn't stall frames.
    /// It replaces whatever thread _myUIThread held before.
    /// </summary>
    private void PostGameIdToUserProfile ()
    {
        _myUIThread = new Thread(PostGameId);
        _myUIThread.Start();
    }

    /// <summary>
    /// Posts a MERGE of key vumark_id with the current GAME_ID as JSON. It then reads the returned
    /// id list by string search rather than by JSON parsing and appends the ids to
    /// GameManager.vuMarkIdList. It runs on a worker thread and touches no Unity objects, and on
    /// any error the list may stay unchanged.
    /// </summary>
    void PostGameId()
    {
        if (GameManager.Instance.SSO_TICKET != string.Empty)
        {

            UserProfile userProfile = new UserProfile();
            userProfile.Operation = "MERGE";


            List<Entry> entryList = new List<Entry>();
            Entry entry = new Entry();
            entry.Key = "vumark_id";
            entry.Value = GameManager.Instance.GAME_ID;
            entryList.Add(entry);
            userProfile.Entry = entryList;

            // With Newtonsoft defaults the body comes out as
            // {"Operation":"MERGE","Entry":[{"Key":"vumark_id","Value":"<GAME_ID>","Values":null}]}.
            string jsonString = JsonConvert.SerializeObject(userProfile);

            try
            {

                System.Net.WebRequest request = System.Net.WebRequest.Create(GameManager.Instance.VUMARKLIST_URL);
                if (request != null)
                {
                    request.Method = "POST";
                    // The timeout is in milliseconds, so the request gives up after 12 seconds.
                    request.Timeout = 12000;
                    request.ContentType = "application/json";
                    request.Headers.Add("X-TellaLia-Ticket", GameManager.Instance.SSO_TICKET);
                    request.Headers.Add("Cache-Control", "no-cache");

                    using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(jsonString);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    using (Stream stream = request.GetResponse().GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {

                            string result = sr.ReadToEnd();

                            // start falls just past the vumark_id entry prefix, and end at the
                            // first "}}" anywhere in the response. For example, in
                            // ...{"Key":"vumark_id","Values":{"Value":["a","b"]}}... the slice is
                            // "Values":{"Value":["a","b"].
                            int start = result.IndexOf("{\"Key\":\"vumark_id\",", StringComparison.Ordinal) + "{\"Key\":\"vumark_id\",".Length;
                            int end = result.IndexOf("}}", StringComparison.Ordinal);

                            string memberIdList = result.Substring(start, end - start);
                            
                            if (memberIdList.Contains("\"Values\":{\"Value\":["))
                            {
                                // Continuing the example, the text between "Value":[ and the last
                                // ] is "a","b". Splitting on commas and stripping quotes and
                                // spaces gives a and b.
                                start = memberIdList.IndexOf("\"Value\":[", StringComparison.Ordinal) + "\"Value\":[".Length;
                                end = memberIdList.LastIndexOf("]", StringComparison.Ordinal);
                                string vuMarkId = memberIdList.Substring(start, end - start);

                                string[] ids = vuMarkId.Split(',');

                                // Ids are appended; one already in the list is skipped, so a
                                // repeated post gives no second game card.
                                lock (GameManager.Instance.vuMarkIdList)
                                foreach (string id in ids)
                                {
                                    string cleanedUpId = id.Replace("\"", string.Empty);
                                    if (!GameManager.Instance.vuMarkIdList.Contains(cleanedUpId.Trim()))
                                        GameManager.Instance.vuMarkIdList.Add(cleanedUpId.Trim());
                                }
                            }
                            else
                            {
                                // When the entry has no Values array, the current GAME_ID is added
                                // without the duplicate check used in the loop above.
                                lock (GameManager.Instance.vuMarkIdList) GameManager.Instance.vuMarkIdList.Add(GameManager.Instance.GAME_ID);
                            }

                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Network, parsing and substring failures all end here. They are only logged, and
                // nothing is retried.
                Debug.Log(e.ToString());

            }
            finally
            {
                Debug.Log("_myUIThread Complete with vuMarkIdList count: " + GameManager.Instance.vuMarkIdList.Count);
                lock (GameManager.Instance.vuMarkIdList)
                foreach (string s in GameManager.Instance.vuMarkIdList)
                {
                    Debug.Log(s);
                }
                // Only while the shared field still holds this thread; a menu fetch started since
                // is left to finish.
                if (_myUIThread == Thread.CurrentThread)
                {
                    Debug.Log("Aborting UI Thread");
                    _myUIThread.Abort();
                }
            }
        }
    }
    /// <summary>
    /// For each stored id, loads a box score XML from GAMESTATE_URL plus the id on this worker
    /// thread. It then queues card creation on the main thread, because Instantiate and UI text
    /// must run there.
    /// </summary>
    void GetPastGameScores()
    {
        // Walks a copy, as a post or a quit may change the list meanwhile on another thread.
        string[] vumarkIds;
        // The lock guards only the copy. The loop below runs without it, so slow downloads don't
        // block the poster or OnClickQuit.
        lock (GameManager.Instance.vuMarkIdList) vumarkIds = GameManager.Instance.vuMarkIdList.ToArray();
        foreach (string vumarkId in vumarkIds)
        {
            try
            {

                Debug.Log("GetpastGameScore for : " + vumarkId);
                XmlDocument myXmlDocument = new XmlDocument();
                // A null resolver stops the loader from fetching any DTD or external entity the
                // document references.
                myXmlDocument.XmlResolver = null;

                myXmlDocument.Load(GameManager.Instance.GAMESTATE_URL + vumarkId);

                // The lambda captures the loop variable and the loaded document. Each foreach
                // iteration has its own copies, so each queued card keeps its own id and data.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    GameObject insObj = Instantiate(GameCard) as GameObject;
                    insObj.transform.SetParent(ScrollContent.transform);
                    insObj.transform.localScale = new Vector3(1, 1, 1);
                    insObj.name = vumarkId;

                    string timestamp = myXmlDocument.SelectSingleNode("Boxscore/Timestamp").InnerText;
                    // Only the first ten characters of Timestamp are shown. If the value starts
                    // with a yyyy-MM-dd date, just that date remains.
                    insObj.GetComponent<GameCardView>().GameDateText.text = timestamp.Substring(0, 10);

                    XmlNodeList awayNodeList = myXmlDocument.SelectNodes("Boxscore/AwayTeam");
                    // If several AwayTeam nodes exist, the last one's attributes win. The HomeTeam
                    // loop below works the same way.
                    foreach (XmlElement x in awayNodeList)
                    {
                        insObj.GetComponent<GameCardView>().AwayTeamText.text = x.GetAttribute("Name");
                        insObj.GetComponent<GameCardView>().AwayScore.text = x.GetAttribute("Score");
                        insObj.GetComponent<GameCardView>().AwayTricode = x.GetAttribute("TriCode");
                    }



                    XmlNodeList homeNodeList = myXmlDocument.SelectNodes("Boxscore/HomeTeam");
                    foreach (XmlElement x in homeNodeList)
                    {
                        insObj.GetComponent<GameCardView>().HomeScore.text = x.GetAttribute("Score");
                        insObj.GetComponent<GameCardView>().HomeTeamText.text = x.GetAttribute("Name");
                        insObj.GetComponent<GameCardView>().HomeTricode = x.GetAttribute("TriCode");
                    }

                    // LoadImage is called after both tricodes are set on the view.
                    insObj.GetComponent<GameCardView>().LoadImage();
                    menuObjectList.Add(insObj);
                    insObj.SetActive(true);
                });
            }
            catch (Exception e)
            {
                // A failed load skips that card but still counts toward _gameCardCount below. It
                // also clears isLoading before the remaining ids are done.
                Debug.Log("Exception");
                isLoading = false;
                Debug.Log("Error: " + e.ToString());
            }
            _gameCardCount++;
        }

        // The back button is queued after every card action and kept in menuObjectList, so
        // OnBackClick removes it with the cards.
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            GameObject insObj = Instantiate(BackButton) as GameObject;
            insObj.transform.SetParent(ScrollContent.transform);
            insObj.transform.localScale = new Vector3(1, 1, 1);
            insObj.SetActive(true);
            menuObjectList.Add(insObj);
        });
        // isLoading is cleared when the loop ends, which can come before the main thread has run
        // the queued card actions.
        isLoading = false;
        if (_myUIThread == Thread.CurrentThread)
        {
            Debug.Log("Aborting UI Thread");
            _myUIThread.Abort();
        }
    }

    /// <summary>
    /// Mirrors ClickMenuButton: the panel moves right by its width, so one open followed by one
    /// close returns it to where it started. With UI_STATE None, the top panel reappears on the
    /// next ReadGameState while the marker is tracked.
    /// </summary>
    public void OnBackClick ()
    {
        foreach (GameObject o in menuObjectList)
        {
            Destroy(o);
        }
        onMenuClick = false;
        UI_STATE = UIState.None;

        float panelWidth = RightMenuPanelObject.GetComponent<RectTransform>().sizeDelta.x;
        float moveAmount = RightMenuPanelObject.transform.localPosition.x + (panelWidth);

        RightMenuPanelObject.transform.DOLocalMoveX(moveAmount, 0.25f);

        _gameCardCount = 0;
    }

    /// <summary>
    /// Keeps the scroll content between -6 and one card height per counted card. For example, with
    /// 3 cards of height 200, y = 650 snaps to 600, y = -20 snaps to -6, and values between are
    /// left alone. With no cards the upper limit is 0.
    /// </summary>
    public void OnDragBegin ()
    {
        float gameCardHeight = GameCard.GetComponent<RectTransform>().sizeDelta.y;
        float yPos = ScrollView.GetComponent<ScrollRect>().content.localPosition.y;
        if (yPos >= (_gameCardCount * gameCardHeight))
        {
            ScrollView.GetComponent<ScrollRect>().content.localPosition = new Vector2(ScrollView.GetComponent<ScrollRect>().content.localPosition.x, gameCardHeight * _gameCardCount);
        }
        else if (yPos <= -6)
        {
            ScrollView.GetComponent<ScrollRect>().content.localPosition = new Vector2(ScrollView.GetComponent<ScrollRect>().content.localPosition.x, -6);
        }
    }

    /// <summary>
    /// UI_STATE changes only when the 0.1 s fade completes. Until then, ReadGameState keeps
    /// applying the previous mode each frame.
    /// </summary>
    public void ShowOptionButtons ()
    {
        _optionButtonCG.DOFade(1, 0.1f).OnComplete(delegate
        {
            UI_STATE = UIState.OptionButtons;
        });
    }

    public void ShowIngameShotChart ()
    {
        ClickLoadShotChart();
    }

    /// <summary>
    /// Clears shared game state before quitting. The id list is cleared under the same lock the
    /// worker threads use. Application.Quit does nothing inside the Unity editor.
    /// </summary>
    public void OnClickQuit ()
    {
        GameManager.Instance.GAME_STATE = GameManager.GameState.None;
        GameManager.Instance.GAME_ID = string.Empty;
        GameManager.Instance.lastShotIdGameObject = null;
        lock (GameManager.Instance.vuMarkIdList) GameManager.Instance.vuMarkIdList.Clear();
        GameManager.Instance.currentVuMarkID = string.Empty;
        DataDispatcher.Instance.prizeDictionary.Clear();
        GameManager.Instance.StopRefreshTimer();
        DataDispatcher.Instance.ResetAllData();

        Application.Quit();
    }

    /// <summary>
    /// VideoMode hides all three panels while the marker is tracked and shows onboarding when it is
    /// lost. The highlights delegate is called only if something has subscribed.
    /// </summary>
    public void ClickViewHighlights ()
    {
        UI_STATE = UIState.VideoMode;
        Instance.isLoading = true;
        if (GameManager.Instance.OnLoadVideoHighlights != null)
        {
            GameManager.Instance.OnLoadVideoHighlights();
        }
    }

    /// <summary>
    /// Returns to UI_STATE None so the top quarter panel shows while the marker is tracked. The
    /// refresh timer starts only for Ingame games, and BackToOptions stops it.
    /// </summary>
    public void ClickLoadShotChart ()
    {
        UI_STATE = UIState.None;

        if (GameManager.Instance.OnLoadShotChart != null)
        {
            GameManager.Instance.OnLoadShotChart();
        }

        if (GameManager.Instance.GAME_STATE == GameManager.GameState.Ingame)
        {
            GameManager.Instance.StartRefreshTimer();
        }
    }

    /// <summary>
    /// Leaves video or shot chart mode: it stops highlights through GameManager's delegate if one
    /// is set, stops the refresh timer, clears loaded data, and returns to the option buttons.
    /// </summary>
    public void BackToOptions ()
    {
        if (GameManager.Instance.OnStopVideoHighlights != null)
        {
            GameManager.Instance.OnStopVideoHighlights();
        }

        GameManager.Instance.StopRefreshTimer();
        DataDispatcher.Instance.ResetAllData();
        
        UI_STATE = UIState.OptionButtons;
        
    }

    /// <summary>
    /// The three pointer handlers are empty and exist only to meet the interfaces on the class.
    /// </summary>
    public void OnPointerUp (PointerEventData eventData)
    {
    }

    public void OnPointerDown (PointerEventData eventData)
    {
    }

    public void OnPointerClick (PointerEventData eventData)
    {
    }
}

/// <summary>
/// Holds the Value of an entry's Values object in the profile JSON. PostGameId never fills it, so
/// it serialises as null.
/// </summary>
public class Values
{
    public string Value { get; set; }
}

/// <summary>
/// One key/value pair of a profile operation. PostGameId sets only Key and Value.
/// </summary>
public class Entry
{
    public string Key { get; set; }
    public string Value { get; set; }
    public Values Values { get; set; }
}

/// <summary>
/// Root of the JSON body that PostGameId posts: an operation name and its list of entries.
/// </summary>
public class UserProfile
{
    public string Operation { get; set; }
    public List<Entry> Entry { get; set; }
}
