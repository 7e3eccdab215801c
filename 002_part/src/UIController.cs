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

public class UIController : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerClickHandler {

    public enum UIState
    {
        None,
        RightMenu,
        OptionButtons,
        VuMarkAnimate,
        Ingame,
        VideoMode,
    }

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
    public UnityAction<string> OnSubmitShotsData;

    public UIState UI_STATE = UIState.None;
    public Button _lastPressedButton;
    public bool isLoading;
    public bool isPlayerCardOn;
    public bool onMenuClick;

    private int _gameCardCount;
    public Sprite _lastSprite;

    private CanvasGroup _playerCardCG;
    private CanvasGroup _topPanelCG;
    private CanvasGroup _onBoardingPanelCG;
    private CanvasGroup _errorPanelCG;
    private CanvasGroup _optionButtonCG;

    private List<GameObject> gameIdList;
    #endregion

    private Thread _myUIThread;


    private void Awake ()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this.gameObject);

        _playerCardCG = PlayerCardObject.GetComponent<CanvasGroup>();
        _topPanelCG = TopPanel.GetComponent<CanvasGroup>();
        _onBoardingPanelCG = OnboardingPanel.GetComponent<CanvasGroup>();
        _optionButtonCG = OptionButtonCanvas.GetComponent<CanvasGroup>();
        _errorPanelCG = ErrorPanel.GetComponent<CanvasGroup>();
        gameIdList = new List<GameObject>();

        defaultTrackableEventHandler.TrackingFound += OnVuMarkFound;
        defaultTrackableEventHandler.TrackingLost += OnVuMarkLost;

        GameManager.Instance.OnShowOptionButtons += ShowOptionButtons;
        GameManager.Instance.OnShowIngameShotChart += ShowIngameShotChart;
        GameManager.Instance.OnVuMarkScanPostGameIDToServer += PostGameIdToUserProfile;

        _lastPressedButton = TopQuarterPanelButtons[0];
        _lastSprite = TopQuarterPanelButtons[0].image.sprite;
        TopQuarterPanelButtons[0].image.sprite = TopQuarterPanelButtons[0].spriteState.pressedSprite;
        ErrorCourtPanelObject.SetActive(false);
    }
    void Update ()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {

                if (hit.transform.tag == "BasketBall" && !isPlayerCardOn)
                {
                    if (GameManager.Instance.lastShotIdGameObject == null)
                    {
                        GameManager.Instance.lastShotIdGameObject = hit.transform.gameObject;
                    }
                    _playerCardCG.DOFade(1, 1f);
                    if (OnSubmitShotsData != null)
                    {
                        OnSubmitShotsData(GameManager.Instance.GAME_ID);
                    }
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
            OnBackClick();
        }

        if (isLoading)
        {
            LoadingImage.transform.parent.gameObject.SetActive(true);
            LoadingImage.transform.Rotate(Vector3.back * Time.deltaTime * 100);
        }
        else
        {
            LoadingImage.transform.parent.gameObject.SetActive(false);
        }

        if (onMenuClick)
        {
            OnDragBegin();
        }
        
        ReadGameState();
    }
    #region Quarter
    public void SelectQuarter_1 ()
    {
        ErrorCourtPanelObject.SetActive(false);
        DataDispatcher.Instance.ResetAllData();

        GameManager.Instance.PERIOD = "1";

        // change image;
        _lastPressedButton.image.sprite = _lastSprite;


        TopQuarterPanelButtons[0].image.sprite = TopQuarterPanelButtons[0].spriteState.pressedSprite;
        _lastPressedButton = TopQuarterPanelButtons[0];
        _lastSprite = TopQuarterPanelButtons[0].spriteState.disabledSprite;
        DataDispatcher.Instance.LoadShortChartData();
    }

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
        DataDispatcher.Instance.LoadShortChartData();
    }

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
        DataDispatcher.Instance.LoadShortChartData();
    }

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
        DataDispatcher.Instance.LoadShortChartData();
    }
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
            if (DataDispatcher.Instance.shotChartData.HasOT == "true")
            {
                ErrorCourtPanelObject.SetActive(false);
                DataDispatcher.Instance.LoadShortChartData();
            }
            else if (DataDispatcher.Instance.shotChartData.HasOT == "false")
            {
                ErrorCourtPanelObject.SetActive(true);
            }
        }
        
        
    }
    #endregion
    public void ClickMenuButton ()
    {
        if (_myUIThread != null)
        {
            isLoading = true;
            _myUIThread = new Thread(GetPastGameScores);
            _myUIThread.Start();
        }
        onMenuClick = true;
        UI_STATE = UIState.RightMenu;

        float panelWidth = RightMenuPanelObject.GetComponent<RectTransform>().sizeDelta.x;
        float moveAmount = RightMenuPanelObject.transform.localPosition.x - (panelWidth);

        RightMenuPanelObject.transform.DOLocalMoveX(moveAmount, 0.25f);
    }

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

    void ReadGameState ()
    {

        switch (GameManager.Instance.GAME_STATE)
        {
            case GameManager.GameState.Pregame:
                ErrorText.text = "No stats are currently available. \nPlease check back when the game starts.";
                _errorPanelCG.alpha = 1f;
                _errorPanelCG.interactable = true;
                _errorPanelCG.blocksRaycasts = true;
                break;
            case GameManager.GameState.Ingame:
            case GameManager.GameState.Postgame:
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
                Instance.ErrorText.text = "Error has occurred. \nPlease check back later.";

                break;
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

    void OnVuMarkFound ()
    {
        GameManager.Instance.SCAN_STATE = GameManager.ScanState.VuMarkScan;

    }

    void OnVuMarkLost ()
    {
        GameManager.Instance.SCAN_STATE = GameManager.ScanState.VuMarkLost;
    }

    private void PostGameIdToUserProfile ()
    {
        _myUIThread = new Thread(PostGameId);
        _myUIThread.Start();
    }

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

            string jsonString = JsonConvert.SerializeObject(userProfile);

            try
            {

                System.Net.WebRequest request = System.Net.WebRequest.Create(GameManager.Instance.VUMARKLIST_URL);
                if (request != null)
                {
                    request.Method = "POST";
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

                            int start = result.IndexOf("{\"Key\":\"vumark_id\",", StringComparison.Ordinal) + "{\"Key\":\"vumark_id\",".Length;
                            int end = result.IndexOf("}}", StringComparison.Ordinal);

                            string memberIdList = result.Substring(start, end - start);
                            
                            if (memberIdList.Contains("\"Values\":{\"Value\":["))
                            {
                                start = memberIdList.IndexOf("\"Value\":[", StringComparison.Ordinal) + "\"Value\":[".Length;
                                end = memberIdList.LastIndexOf("]", StringComparison.Ordinal);
                                string vuMarkId = memberIdList.Substring(start, end - start);

                                string[] ids = vuMarkId.Split(',');

                                foreach (string id in ids)
                                {
                                    string cleanedUpId = id.Replace("\"", string.Empty);
                                    GameManager.Instance.vuMarkIdList.Add(cleanedUpId.Trim());
                                }
                            }
                            else
                            {
                                GameManager.Instance.vuMarkIdList.Add(GameManager.Instance.GAME_ID);
                            }

                        }
                    }
                }

            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());

            }
            finally
            {
                Debug.Log("_myUIThread Complete with vuMarkIdList count: " + GameManager.Instance.vuMarkIdList.Count);
                foreach (string s in GameManager.Instance.vuMarkIdList)
                {
                    Debug.Log(s);
                }
                if (_myUIThread.IsAlive)
                {
                    Debug.Log("Aborting UI Thread");
                    _myUIThread.Abort();
                }
            }
        }
    }
    void GetPastGameScores()
    {
        foreach (string vumarkId in GameManager.Instance.vuMarkIdList)
        {
            try
            {

                Debug.Log("GetpastGameScore for : " + vumarkId);
                XmlDocument myXmlDocument = new XmlDocument();
                myXmlDocument.XmlResolver = null;

                myXmlDocument.Load(GameManager.Instance.GAMESTATE_URL + vumarkId);

                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    GameObject insObj = Instantiate(GameCard) as GameObject;
                    insObj.transform.SetParent(ScrollContent.transform);
                    insObj.transform.localScale = new Vector3(1, 1, 1);
                    insObj.name = vumarkId;

                    string timestamp = myXmlDocument.SelectSingleNode("Boxscore/Timestamp").InnerText;
                    insObj.GetComponent<GameCardView>().GameDateText.text = timestamp.Substring(0, 10);

                    XmlNodeList awayNodeList = myXmlDocument.SelectNodes("Boxscore/AwayTeam");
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

                    insObj.GetComponent<GameCardView>().LoadImage();
                    gameIdList.Add(insObj);
                    insObj.SetActive(true);
                });
            }
            catch (Exception e)
            {
                Debug.Log("Exception");
                isLoading = false;
                Debug.Log("Error: " + e.ToString());
                if (_myUIThread.IsAlive)
                {
                    Debug.Log("Exception: Aborting UI Thread");
                    _myUIThread.Abort();
                }
            }
            _gameCardCount++;
        }

        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            GameObject insObj = Instantiate(BackButton) as GameObject;
            insObj.transform.SetParent(ScrollContent.transform);
            insObj.transform.localScale = new Vector3(1, 1, 1);
            insObj.SetActive(true);
            gameIdList.Add(insObj);
        });
        isLoading = false;
        if (_myUIThread.IsAlive)
        {
            Debug.Log("Aborting UI Thread");
            _myUIThread.Abort();
        }
    }

    public void OnBackClick ()
    {
        foreach (GameObject o in gameIdList)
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

    public void OnClickQuit ()
    {
        GameManager.Instance.GAME_STATE = GameManager.GameState.None;
        GameManager.Instance.GAME_ID = string.Empty;
        GameManager.Instance.lastShotIdGameObject = null;
        GameManager.Instance.vuMarkIdList.Clear();
        GameManager.Instance.currentVuMarkID = string.Empty;
        DataDispatcher.Instance.prizeDictionary.Clear();
        GameManager.Instance.StopRefreshTimer();
        DataDispatcher.Instance.ResetAllData();

        Application.Quit();
    }

    public void ClickViewHighlights ()
    {
        UI_STATE = UIState.VideoMode;
        Instance.isLoading = true;
        if (GameManager.Instance.OnLoadVideoHighlights != null)
        {
            GameManager.Instance.OnLoadVideoHighlights();
        }
    }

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

public class Values
{
    public string Value { get; set; }
}

public class Entry
{
    public string Key { get; set; }
    public string Value { get; set; }
    public Values Values { get; set; }
}
