/*
 * Keeps one persistent object that holds the endpoint URLs, the session state and the action hooks
 * the UI subscribes to. Awake fills the URLs, sets a certificate check and reads a saved ticket.
 * It then starts coroutines that fetch the user's email and the team colours, and swaps the splash
 * for the instruction panel. VuMarkDetected stores a game id and fetches that game's state on a
 * worker thread. The thread sets GAME_STATE and fires the subscribed actions in a fixed order. A
 * repeating one-second timer reloads shot data on every fifteenth tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// The first instance to wake claims this field, and any later copy destroys its own
    /// GameObject.
    /// </summary>
    public static GameManager Instance = null;
    public string SSO_TICKET = string.Empty;
    public string USERPROFILE_URL;
    public string VUMARKLIST_URL;
    public string GAMESTATE_URL;
    public string SHOTCHART_URL;
    public string TEAM_COLOR;
    public string TEAM_LOGO;
    public string VIDEO_HIGHLIGHTS_URL;
    public string SIDELINE_ADS;
    public string SIDELINEAD1_URL;
    public string SIDELINEAD2_URL;
    public string PRIZEIMAGE_URL;


    public GameObject lastShotIdGameObject;
    public GameObject SplashImageObject;
    public GameObject LoadingImageObject;
    public GameObject InstructionPanel;
    public Sprite[] InstructionScreenImages;
    public Image InstructionImage;
    public Image LoadingImage;

    /// <summary>
    /// Written from the worker thread in GetGameStateXMLResponse and read elsewhere.
    /// </summary>
    public GameState GAME_STATE = GameState.None;
    public ScanState SCAN_STATE = ScanState.None;
    public string GAME_ID;
    public string PERIOD;

    //to capture data of the user who has logged in
    public string useremailid;

    public bool isRefreshTimerOn = false;

    public List<string> vuMarkIdList;

    public string currentVuMarkID; // which vuMArk is being scanning in this session
   

    /// <summary>
    /// These stay null until other code assigns handlers, so each call site checks for null first.
    /// </summary>
    public UnityAction OnLoadShotChart;
    public UnityAction OnLoadVideoHighlights;
    public UnityAction OnStopVideoHighlights;
    public UnityAction OnShowOptionButtons;
    public UnityAction OnShowVuMarkAnimation;
    public UnityAction OnFetchVideoURL;
    public UnityAction OnVuMarkScanPostGameIDToServer;
    public UnityAction OnShowIngameShotChart; // show In Game Shot chart

    //to capture the team colors, and use the to create tracers + to create donuts, and unique tracers.

    public Dictionary<string, string> triCodePrimaryTeamColor;

    //to capture the corresponding nbaID from the gameID so that it can be used to send the request to captureServer
    public Dictionary<string, string> gameIdNbaIdDictionary;

    /// <summary>
    /// Holds the thread of the most recent state fetch; each scan replaces it. isThreadAlive reads
    /// it, so a scan must have started a thread first.
    /// </summary>
    private Thread _myGMThread = null;
    /// <summary>
    /// Counts RefreshShotChart calls, which happen once per second while the timer runs.
    /// </summary>
    private int refreshTimer = 0;
    /// <summary>
    /// Counts Next presses on the instruction screen.
    /// </summary>
    private int instructionIndex = 0;


    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }

        LoadAllURLs();
        // Accepts a server certificate only when no SSL policy error is reported.
        // ServicePointManager is process-wide, so this covers every connection that goes through
        // it.
        ServicePointManager.ServerCertificateValidationCallback = delegate (object sender , X509Certificate certificate , X509Chain chain , SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        };
        vuMarkIdList = new List<string>();
        triCodePrimaryTeamColor = new Dictionary<string, string>();
        gameIdNbaIdDictionary = new Dictionary<string, string>();
        // Defaults to empty when no ticket is saved; the profile is fetched only when a ticket
        // exists.
        SSO_TICKET = PlayerPrefs.GetString("sso_ticket", string.Empty);
        if (SSO_TICKET == string.Empty || SSO_TICKET == null)
        {
        }
        else
        { 
            StartCoroutine(LoadProfileData());
        }
      
        StartCoroutine(LoadTeamColor());
        // The instruction panel replaces the splash after a 0.2-second delay.
        StartCoroutine(LoadInstructionScene(0.2f));
    }
    
    IEnumerator LoadNextSceneAfter(float seconds)
    {
        LoadingImageObject.SetActive(true);
        yield return new WaitForSeconds(seconds);
        // Loads the scene that comes after the current one in build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    IEnumerator LoadInstructionScene(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        ShowInstruction();
    }

    void ShowInstruction()
    {
        // Hides the splash with alpha alone, then shows the panel and lets it take clicks.
        SplashImageObject.GetComponent<CanvasGroup>().alpha = 0f;
        InstructionPanel.GetComponent<CanvasGroup>().alpha = 1f;
        InstructionPanel.GetComponent<CanvasGroup>().interactable = true;
        InstructionPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    void LoadAllURLs()
    {
        USERPROFILE_URL = "https://signon.example/profile2/user/segments/USER?application=APP_ID";
        VUMARKLIST_URL = "https://signon.example/profile2/user/segments/AR_SEGMENT?application=APP_ID";
        GAMESTATE_URL = "http://app.example/v1/game/box/";
        SHOTCHART_URL = "http://app.example/v1/game/shot/";
        TEAM_COLOR = "http://resources.example/shared/xml/teams.xml";
        TEAM_LOGO = "https://logos.example/shared/logos/";
        VIDEO_HIGHLIGHTS_URL = "https://media.example/teamsites/team/media/ar-highlights-";
        SIDELINE_ADS = "http://resources.example/team/Unity/";
        SIDELINEAD1_URL = "http://redirect.example/1/871019";
        SIDELINEAD2_URL = "http://redirect.example/1/871020";
        PRIZEIMAGE_URL = "http://resources.example/team/Unity/prizeicon.png";
    }

    public void GetGameStateFromURL()
    {
        // Each call starts a new thread and overwrites the reference to the earlier one.
        _myGMThread = new Thread(GetGameStateXMLResponse);
        _myGMThread.Start();
    }

    void GetGameStateXMLResponse()
    {
        try
        {
           
            string data;
            XmlDocument gameStateResponse = new XmlDocument();
            // With no resolver, external entities and DTDs in the response are not fetched.
            gameStateResponse.XmlResolver = null;
                // The request address is GAMESTATE_URL with GAME_ID appended.
                gameStateResponse.Load(GAMESTATE_URL + GAME_ID);
                // Reads Boxscore/State. "P" means pregame, "F" postgame and "C" in game. Any other
                // value leaves GAME_STATE unchanged and fires nothing. A missing node makes
                // SelectSingleNode return null, so InnerText throws and the catch block runs.
                data = gameStateResponse.SelectSingleNode(@"Boxscore/State").InnerText;
                if (data == "P")
                {
                    GAME_STATE = GameState.Pregame;
                }
                else if (data == "F")
                {
                    GAME_STATE = GameState.Postgame;

                    if (OnVuMarkScanPostGameIDToServer != null)
                        OnVuMarkScanPostGameIDToServer();
                // Only the postgame branch loads the shot count, and it does so between posting
                // the game id and showing the animation.
                DataDispatcher.Instance.LoadShotCount();

                if (OnShowVuMarkAnimation != null)
                        OnShowVuMarkAnimation();

                }
                else if (data == "C")
                {
                    GAME_STATE = GameState.Ingame;

                    if (OnVuMarkScanPostGameIDToServer != null)
                        OnVuMarkScanPostGameIDToServer();

                    if (OnShowVuMarkAnimation != null)
                        OnShowVuMarkAnimation();
                }
        }
        catch
        {
            // Any exception in the fetch, the parse or the handlers clears the session: state,
            // game id, marker ids, current marker and prizes.
            Debug.Log("Game State XML Response Error");
            Instance.GAME_STATE = GameState.None;
            Instance.GAME_ID = string.Empty;
            Instance.lastShotIdGameObject = null;
            // Locks on the list object itself while clearing it from this worker thread.
            lock (Instance.vuMarkIdList) Instance.vuMarkIdList.Clear();
            Instance.currentVuMarkID = string.Empty;

            DataDispatcher.Instance.prizeDictionary.Clear();

        // The reset is queued to run on Unity's main thread instead of this worker.
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                DataDispatcher.Instance.ResetAllData();
            });

        }
        finally
        {
            Debug.Log("_myGMThread is complete with game state: " + GAME_STATE);
            // Only the thread that the field still holds ends itself here; a later scan's thread
            // is left to finish.
            if (_myGMThread == Thread.CurrentThread)
            {
                Debug.Log("Stopping GM Thread");
                _myGMThread.Abort();
            }
        }

    }

    /// <summary>
    /// GAME_ID must be set before the thread starts, because the thread builds its URL from it.
    /// PERIOD goes back to "1" on every scan.
    /// </summary>
    public void VuMarkDetected(string gameID)
    {

        GAME_ID = gameID;
        PERIOD = "1";
        UIController.Instance.UI_STATE = UIController.UIState.VuMarkAnimate;
        GetGameStateFromURL();
    }

    public bool isThreadAlive()
    {
        return _myGMThread.IsAlive;
    }

    IEnumerator LoadProfileData()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        // Sends the stored ticket in a custom header and asks that the response not be cached.
        headers.Add("Cache-Control", "no-cache");
        headers.Add("X-TellaLia-Ticket", SSO_TICKET);
        WWW profileWebServiceResult = new WWW(USERPROFILE_URL, null, headers);
        yield return profileWebServiceResult;

        // On an error nothing changes, and useremailid keeps its previous value.
        if (String.IsNullOrEmpty(profileWebServiceResult.error))
        {
            // The first entry whose key is "email" supplies the address, and the loop stops there.
            UserProfile objUserProfile = Newtonsoft.Json.JsonConvert.DeserializeObject<UserProfile>(profileWebServiceResult.text);
            //to loop through object of UserProfile Class to match the key and get the value 
            foreach (Entry entry in objUserProfile.Entry)
             {
                if (entry.Key == "email")
                {
                    useremailid = entry.Value;
                    break;
                }
             }

      }
}

    IEnumerator LoadTeamColor()
        {
        WWW TeamColorWebServiceResult = new WWW(TEAM_COLOR);
        yield return TeamColorWebServiceResult;
        if (String.IsNullOrEmpty(TeamColorWebServiceResult.error))
        {
            XmlDocument TeamColorXML = new XmlDocument();
            TeamColorXML.XmlResolver = null;
            // The team XML is parsed without resolving external entities.
            TeamColorXML.LoadXml(TeamColorWebServiceResult.text);
            foreach (XmlElement node in TeamColorXML.SelectNodes(@"Teams/Division/Team"))
            {
                // Maps each team's TriCode attribute to its PrimaryColor. A repeated TriCode makes
                // Add throw, which ends the coroutine and leaves later teams unread.
                triCodePrimaryTeamColor.Add(node.GetAttribute("TriCode"), node.GetAttribute("PrimaryColor"));
            }
        }
    }

    void RefreshShotChart()
    {
        // The first tick, one second after start, has a timer of 0 and refreshes. Later refreshes
        // come at ticks 15, 30 and so on, about every 15 seconds.
        if (refreshTimer % 15 == 0)
        {
            Debug.Log("Refreshing shot data! " + Instance.GAME_STATE + " , " + Instance.PERIOD + " , timer:  " + refreshTimer);
            DataDispatcher.Instance.ResetAllData();
            DataDispatcher.Instance.LoadShotChartData();
        }
        refreshTimer++;
    }

    public void ClickNext()
    {
        instructionIndex++;

        // The first Next shows the second instruction image; the second loads the next scene in
        // the build order, and later presses do nothing.
        if (instructionIndex == 1)
        {
            // Shows the second instruction image.
            InstructionImage.sprite = InstructionScreenImages[1];
        }
        else if (instructionIndex == 2)
        {
            StartCoroutine(LoadNextSceneAfter(0.2f));
        }
    }

    public void StartRefreshTimer()
    {
        isRefreshTimerOn = true;
        // The first call comes after one second and then repeats every second until cancelled.
        InvokeRepeating("RefreshShotChart", 1, 1);
    }

    public void StopRefreshTimer()
    {
        // Reset so that the next StartRefreshTimer refreshes on its first tick.
        ResetRefreshTimer();
        isRefreshTimerOn = false;
        CancelInvoke("RefreshShotChart");
    }

    public void ResetRefreshTimer()
    {
        refreshTimer = 0;
    }

    public enum GameState
    {
        None,
        Error,
        Pregame,
        Ingame,
        Postgame
    }

    public enum ScanState
    {
        None,
        VuMarkScan,
        VuMarkLost
    }
}
