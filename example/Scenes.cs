// The host's part, as the engine would do it from the scenes: builds scene 0 (onboarding) and
// scene 1 (the AR scene) in code with every inspector field wired, runs the frame loop, and turns
// the fan's commands into button presses, screen touches and the camera's marker sightings.
// The tests use it too.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Image = UnityEngine.UI.Image;
using TrackableBehaviour = Vuforia.TrackableBehaviour;
using TrackerManager = Vuforia.TrackerManager;
using VuMarkManager = Vuforia.VuMarkManager;

/// <summary>
/// The world lives in the engine stub's static state and in PlayerPrefs, so Start must run before
/// Do, and each Start discards whatever the previous run built.
/// </summary>
public static class Scenes
{
    /// <summary>Starts the app afresh: scene 0 is loaded in the first frame.</summary>
    public static void Start(string ticket)
    {
        // Reset also clears PlayerPrefs, so the ticket is stored only after it; stored before, it
        // would be wiped.
        EngineLoop.Reset();
        if (ticket != null) PlayerPrefs.SetString("sso_ticket", ticket);
        // The order of adding is the build order: Onboarding is index 0 and AR is index 1, the
        // indexes LoadScene takes.
        SceneManager.AddScene("Onboarding", BuildOnboarding);
        SceneManager.AddScene("AR", BuildAR);
        SceneManager.LoadScene(0);
        // LoadScene only records the index, so this frame ends by building scene 0 and waking its
        // scripts, and their Start comes in the host's next frame.
        EngineLoop.Frame();
    }

    /// <summary>Carries out one command line; gives how long the loop should run after it: about a
    /// second, S seconds for "wait S".</summary>
    public static float Do(string line)
    {
        // With a count of 2 the line splits at the first space only, so "quarter ot" gives command
        // "quarter" and argument "ot", and any later spaces stay in the argument.
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        // Most commands then run the loop for one second, so fades, coroutines and invokes started
        // by the command get frames to run.
        float seconds = 1;
        switch (words[0])
        {
            case "next": Press("NextButton"); break;
            case "scan": Marker().CameraSees(arg); break;
            case "lose": Marker().CameraLoses(); break;
            case "shots": Press("ShotChartButton"); break;
            case "highlights": Press("HighlightsButton"); break;
            case "options": Press("BackToOptionsButton"); break;
            // The argument is upper-cased to match the button names made in BuildAR: "quarter ot"
            // presses QuarterOT and "quarter 2" presses Quarter2.
            case "quarter": Press("Quarter" + arg.ToUpperInvariant()); break;
            case "tap": Tap(arg); break;
            case "prize": PressPrize(); break;
            case "close": Press("CloseButton"); break;
            case "menu": Press("MenuButton"); break;
            // BuildAR names its back button plain BackButton, so this finds only a copy made by
            // Instantiate, whose name ends in "(Clone)".
            case "back": Press("BackButton(Clone)"); break;
            case "escape": Input.HoldKey(KeyCode.Escape); break;
            // Going to the background sends OnApplicationPause(true) and then
            // OnApplicationFocus(false) to every active script; coming back sends focus first,
            // then the unpause.
            case "pause": EngineLoop.SendToAll("OnApplicationPause", true); EngineLoop.SendToAll("OnApplicationFocus", false); break;
            case "resume": EngineLoop.SendToAll("OnApplicationFocus", true); EngineLoop.SendToAll("OnApplicationPause", false); break;
            // Parsed with the invariant culture, so "0.5" means half a second whatever the
            // machine's locale; text that is not a number throws FormatException, which is not
            // caught here.
            case "wait": seconds = float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture); break;
            case "show": Console.Write(Show()); seconds = 0; break;
            // When QuitButton is active, the UI's own quit handler runs through it; otherwise the
            // engine is asked to quit directly.
            case "quit": if (GameObject.Find("QuitButton") != null) Press("QuitButton"); else Application.Quit(); break;
            // A result of 0 still runs one frame, because EngineLoop.Run checks the time only
            // after its first frame.
            case "": seconds = 0; break;
            default: Console.WriteLine("unknown command: " + line); seconds = 0; break;
        }
        return seconds;
    }

    static VuMarkManager Marker() { return TrackerManager.Instance.GetStateManager().GetVuMarkManager(); }

    /// <summary>Calls what the button of that name is wired to.</summary>
    public static void Press(string name)
    {
        // Find skips inactive objects but not invisible ones, so a button on a panel faded to
        // alpha 0 is still found. onClick.Invoke then calls the listeners directly, without
        // looking at the button's interactable flag or its CanvasGroup.
        GameObject button = GameObject.Find(name);
        if (button == null) Console.WriteLine("no " + name + " on screen");
        else button.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>Presses the screen over the object of that name for one frame.</summary>
    public static void Tap(string name)
    {
        // The screen point comes through Camera.main, which is the camera BuildAR tags MainCamera;
        // BuildOnboarding makes no camera.
        GameObject target = GameObject.Find(name);
        if (target == null) Console.WriteLine("no " + name + " on screen");
        else Input.Press(Camera.main.WorldToScreenPoint(target.transform.position));
    }

    static void PressPrize()
    {
        // Each cloned ball carries its own PrizeButton under the same name, so GameObject.Find
        // would give only the first; going through the ball GameManager last recorded picks that
        // ball's own button.
        GameObject ball = GameManager.Instance.lastShotIdGameObject;
        GameObject prize = ball == null ? null : ball.GetComponent<PlayerCard>().PrizeButton;
        // The button can exist yet be hidden on its own or through an inactive PlayerInfo panel or
        // ball, and activeInHierarchy covers all of these.
        if (prize == null || !prize.activeInHierarchy) Console.WriteLine("no prize button on screen");
        else prize.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>Every active object with what it shows.</summary>
    public static string Show()
    {
        StringBuilder text = new StringBuilder();
        // Every live root is listed, objects kept across scene loads included, in the order they
        // were made.
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) Show(root, 0, text);
        return text.ToString();
    }

    static void Show(GameObject go, int depth, StringBuilder text)
    {
        // activeSelf is enough here because the recursion stops at an inactive parent, so a hidden
        // object's whole subtree is left out.
        if (!go.activeSelf) return;
        text.Append(new string(' ', depth * 2)).Append(go.name);
        if (go.tag != "Untagged") text.Append(" [" + go.tag + "]");
        // Plain transforms print their world position; UI objects print their local position, and
        // only when its x or y is not zero.
        if (!(go.transform is RectTransform)) text.Append(" at " + go.transform.position);
        else if (go.transform.localPosition.x != 0 || go.transform.localPosition.y != 0) text.Append(" at " + go.transform.localPosition);
        foreach (Component c in go.GetComponents<Component>())
        {
            // Line breaks in a Text are written as a backslash and n, so each object stays on one
            // output line.
            if (c is Text t) text.Append(" text=\"" + t.text.Replace("\n", "\\n") + "\"");
            if (c is Image i) text.Append(" sprite=" + (i.sprite == null ? "none" : i.sprite.name) + " color=" + Hex(i.color));
            if (c is RawImage r) text.Append(" texture=" + (r.texture == null ? "none" : r.texture.name) + " alpha=" + r.color.a.ToString("0.00"));
            if (c is CanvasGroup g) text.Append(" alpha=" + g.alpha.ToString("0.00"));
            // A MeshRenderer matches both this test and the next, so the court prints renderer=
            // followed by its texture and _Cutoff value.
            if (c is Renderer m) text.Append(" renderer=" + (m.enabled ? "on" : "off"));
            if (c is MeshRenderer e && e.material.mainTexture != null) text.Append(" texture=" + e.material.mainTexture.name + " cutoff=" + e.material.GetFloat("_Cutoff").ToString("0.00"));
            if (c is SpriteRenderer s) text.Append(" sprite=" + s.sprite.name + " alpha=" + s.color.a.ToString("0.00"));
            if (c is Collider k) text.Append(" collider=" + (k.enabled ? "on" : "off"));
            if (c is LineRenderer l) text.Append(" line=" + l.positionCount + (l.positionCount > 0 ? " to " + l.GetPosition(l.positionCount - 1) : ""));
            // The project's WebcamTexture script and the engine's WebCamTexture differ only in
            // letter case. The camera state is read from the sibling RawImage's texture, and only
            // when that texture is a WebCamTexture.
            if (c is WebcamTexture && go.GetComponent<RawImage>().texture is WebCamTexture w) text.Append(" camera=" + (w.isPlaying ? "playing" : "stopped"));
        }
        text.AppendLine();
        for (int n = 0; n < go.transform.childCount; n++) Show(go.transform.GetChild(n).gameObject, depth + 1, text);
    }

    static string Hex(Color c)
    {
        // Each channel is scaled to 0–255 and rounded by adding 0.5 before the cast. A red of 1
        // gives 255.5, cut to 255 (FF), and 0.5 gives 128 (80), so Color(1, 0.5, 0, 1) prints
        // #FF8000FF.
        Color32 b = new Color32((byte)(c.r * 255 + 0.5f), (byte)(c.g * 255 + 0.5f), (byte)(c.b * 255 + 0.5f), (byte)(c.a * 255 + 0.5f));
        return "#" + b.r.ToString("X2") + b.g.ToString("X2") + b.b.ToString("X2") + b.a.ToString("X2");
    }

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject MakeUI(string name, GameObject parent, params Type[] components)
    {
        // Putting RectTransform among the types gives the object a RectTransform instead of a
        // Transform, as UI objects have; Show then prints its local rather than its world
        // position.
        return Make(name, parent, components.Concat(new[] { typeof(RectTransform) }).ToArray());
    }

    static Text MakeText(string name, GameObject parent, string text = "")
    {
        Text t = MakeUI(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    static Texture2D MakeTexture(string name) { return new Texture2D(1, 1) { name = name }; }

    static Sprite MakeSprite(string name) { return Sprite.Create(MakeTexture(name), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); }

    static Button MakeButton(string name, GameObject parent, UnityAction onClick)
    {
        Button b = MakeUI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        // Sprites are named from the button name in lower case, with _pressed and _disabled added
        // for the other states, so Show reports sprite=nextbutton for NextButton.
        b.image = b.GetComponent<Image>();
        b.image.sprite = MakeSprite(name.ToLowerInvariant());
        b.spriteState = new SpriteState { pressedSprite = MakeSprite(name.ToLowerInvariant() + "_pressed"), disabledSprite = MakeSprite(name.ToLowerInvariant() + "_disabled") };
        b.onClick.AddListener(onClick);
        return b;
    }

    static CanvasGroup MakePanel(string name, GameObject parent, float alpha)
    {
        CanvasGroup g = MakeUI(name, parent, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        g.alpha = alpha;
        // A panel made at alpha 0 starts neither interactable nor blocking raycasts, yet Press
        // still reaches its buttons because it invokes onClick directly.
        g.interactable = g.blocksRaycasts = alpha > 0;
        return g;
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    static void Wire(object target, string field, object value)
    {
        // Only non-public instance fields are searched, so a public, misspelled or renamed field
        // makes GetField return null and SetValue throw NullReferenceException while the scene is
        // being built.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Scene builders run inside the engine's Build, which holds back Awake until they return, so
    /// every field wired after Make is set before any script wakes.
    /// </summary>
    static void BuildOnboarding()
    {
        // Scripts wake in the order their objects were made, so GameManager wakes before the
        // camera preview.
        GameManager gm = Make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        GameObject canvas = MakeUI("Canvas", null);
        gm.SplashImageObject = MakeUI("SplashImage", canvas, typeof(Image), typeof(CanvasGroup));
        gm.SplashImageObject.GetComponent<Image>().sprite = MakeSprite("splash");
        gm.InstructionPanel = MakePanel("InstructionPanel", canvas, 0).gameObject;
        gm.InstructionScreenImages = new[] { MakeSprite("instruction1"), MakeSprite("instruction2") };
        gm.InstructionImage = MakeUI("InstructionImage", gm.InstructionPanel, typeof(Image)).GetComponent<Image>();
        gm.InstructionImage.sprite = gm.InstructionScreenImages[0];
        MakeButton("NextButton", gm.InstructionPanel, gm.ClickNext);
        gm.LoadingImageObject = MakeUI("LoadingImage", canvas, typeof(Image));
        gm.LoadingImage = gm.LoadingImageObject.GetComponent<Image>();
        gm.LoadingImage.sprite = MakeSprite("loading");
        gm.LoadingImageObject.SetActive(false);
        GameObject preview = MakeUI("CameraPreview", canvas, typeof(RawImage), typeof(WebcamTexture));
        Wire(preview.GetComponent<WebcamTexture>(), "webcam", preview.GetComponent<RawImage>());
    }

    static void BuildAR()
    {
        // Tagged MainCamera so that Camera.main, which Tap uses, finds it.
        Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Make("UnityMainThreadDispatcher", null, typeof(UnityMainThreadDispatcher));

        // The VuMark target with its augmentation: marker picture, court, hoop, ads, stanchions,
        // the shot-ball template and the video screen.
        GameObject target = Make("VuMarkTarget", null, typeof(TrackableBehaviour), typeof(DefaultTrackableEventHandler), typeof(VuMarkEventHandler), typeof(Animator));
        SpriteRenderer marker = Make("VuMarkTexture", target, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        marker.sprite = MakeSprite("vumark");
        GameObject court = Make("Court", target, typeof(MeshRenderer));
        court.GetComponent<MeshRenderer>().material.mainTexture = MakeTexture("court_outline");
        court.GetComponent<MeshRenderer>().material.SetFloat("_Cutoff", 1);
        GameObject hoop = Make("Hoop", court);
        // The hoop sits under the court at local (0, 3, 42); with the stub's transforms its world
        // position is the court's plus that offset. It becomes point2 of every placed ball's
        // curve.
        hoop.transform.localPosition = new Vector3(0, 3, 42);
        MeshRenderer[] ads = new MeshRenderer[2], stanchions = new MeshRenderer[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject ad = Make("SidelineAd" + (i + 1), target, typeof(MeshRenderer), typeof(SphereCollider));
            // Each ad gets its own tag, sideline1 or sideline2, and a sphere collider of radius 3
            // at x -30 or 30, z 20; the stanchions stand at x -6 or 6, z 44, close to the hoop's z
            // of 42.
            ad.tag = "sideline" + (i + 1);
            ad.transform.localPosition = new Vector3(i == 0 ? -30 : 30, 0, 20);
            ad.GetComponent<SphereCollider>().radius = 3;
            ads[i] = ad.GetComponent<MeshRenderer>();
            stanchions[i] = Make("Stanchion" + (i + 1), target, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            stanchions[i].transform.localPosition = new Vector3(i == 0 ? -6 : 6, 0, 44);
        }

        GameObject canvas = MakeUI("Canvas", null);
        // This ball is the template DataDispatcher copies for each shot; it is switched off below,
        // so only the copies appear and run.
        GameObject ball = Make("ShotBall", court, typeof(MeshRenderer), typeof(SphereCollider), typeof(LineRenderer), typeof(BezierCurve), typeof(PlayerCard));
        ball.tag = "BasketBall";
        ball.GetComponent<SphereCollider>().radius = 1.5f;
        ball.GetComponent<BezierCurve>().lineRenderer = ball.GetComponent<LineRenderer>();
        PlayerCard card = ball.GetComponent<PlayerCard>();
        // PlayerInfo is a child of the ball, so each copy gets its own panel and PrizeButton, and
        // the copy's card fields point at them.
        card.PlayerInfoCanvas = MakePanel("PlayerInfo", ball, 0).gameObject;
        card.PlayerBubbleBGColor = MakeUI("Bubble", card.PlayerInfoCanvas, typeof(Image)).GetComponent<Image>();
        card.PlayerBubbleNumberText = MakeText("BubbleNumber", card.PlayerInfoCanvas);
        card.PrizeButton = MakeUI("PrizeButton", card.PlayerInfoCanvas, typeof(RawImage), typeof(Button));
        // The PlayerCard panel sits on the canvas outside the ball, so the card fields of every
        // copy keep pointing at this one shared panel and its texts.
        GameObject playerCard = MakePanel("PlayerCard", canvas, 0).gameObject;
        card.PlayerUIImage = MakeUI("PlayerImage", playerCard, typeof(RawImage)).GetComponent<RawImage>();
        card.PlayerFirstName = MakeText("FirstName", playerCard);
        card.PlayerLastName = MakeText("LastName", playerCard);
        card.PlayerNumber = MakeText("Number", playerCard);
        card.PlayerTeamName = MakeText("TeamName", playerCard);
        card.TeamTopColor = MakeUI("TeamTopColor", playerCard, typeof(Image)).GetComponent<Image>();
        card.TeamBottomColor = MakeUI("TeamBottomColor", playerCard, typeof(Image)).GetComponent<Image>();
        card.PlayDescriptionText = MakeText("Play", playerCard);
        card.PlayClockText = MakeText("Clock", playerCard);
        ball.SetActive(false);

        GameObject screen = Make("VideoScreen", target, typeof(MeshRenderer));
        GameObject avPro = Make("AVProVideo", screen, typeof(MediaPlayer), typeof(AVProWrapper));
        Wire(avPro.GetComponent<AVProWrapper>(), "avProMediaPlayer", avPro.GetComponent<MediaPlayer>());
        GameObject enginePlayer = Make("VideoPlayer", screen, typeof(VideoPlayer));
        target.GetComponent<VuMarkEventHandler>().VideoPreFab = screen;

        AnalyticsHandler analytics = Make("AnalyticsHandler", null, typeof(AnalyticsHandler)).GetComponent<AnalyticsHandler>();
        VuMarkHandler vuMarkHandler = Make("VuMarkHandler", null, typeof(VuMarkHandler)).GetComponent<VuMarkHandler>();
        vuMarkHandler.BasketBallCourtMesh = court.GetComponent<MeshRenderer>();
        vuMarkHandler.MainCourtTexture = MakeTexture("court");
        vuMarkHandler.VuMarkTexture = marker;
        vuMarkHandler.VideoPlayerObject = screen;
        vuMarkHandler.SideLineAds = ads;
        vuMarkHandler.Stanchions = stanchions;
        vuMarkHandler.analyticsHandler = analytics;

        DataDispatcher data = Make("DataDispatcher", null, typeof(DataDispatcher)).GetComponent<DataDispatcher>();
        data.ShotBallTemplate = ball;
        data.CourtParent = court.transform;
        data.Hoop = hoop.transform;

        VideoPlayerController video = Make("VideoPlayerController", null, typeof(VideoPlayerController)).GetComponent<VideoPlayerController>();
        video.avproWrapper = avPro.GetComponent<AVProWrapper>();
        video.AVProObject = avPro;
        video.UnityPlayerObject = enginePlayer;
        video.UnityVideoPlayer = enginePlayer.GetComponent<VideoPlayer>();
        video.ErrorText = MakeText("VideoErrorText", canvas);

        // The screen UI.
        UIController ui = canvas.AddComponent<UIController>();
        ui.defaultTrackableEventHandler = target.GetComponent<DefaultTrackableEventHandler>();
        ui.PlayerCardObject = playerCard;
        MakeButton("CloseButton", playerCard, ui.ClosePlayerCard);
        // Only the onboarding panel starts at alpha 1; the top, option-button and error panels
        // start at 0, so they are hidden and not interactive.
        ui.OnboardingPanel = MakePanel("OnboardingPanel", canvas, 1).gameObject;
        MakeText("OnboardingText", ui.OnboardingPanel, "Point the camera at a game marker.");
        ui.TopPanel = MakePanel("TopPanel", canvas, 0).gameObject;
        // Indexes 0 to 3 are quarters 1 to 4, and index 4 is overtime.
        ui.TopQuarterPanelButtons = new[]
        {
            MakeButton("Quarter1", ui.TopPanel, ui.SelectQuarter_1), MakeButton("Quarter2", ui.TopPanel, ui.SelectQuarter_2),
            MakeButton("Quarter3", ui.TopPanel, ui.SelectQuarter_3), MakeButton("Quarter4", ui.TopPanel, ui.SelectQuarter_4),
            MakeButton("QuarterOT", ui.TopPanel, ui.Select_OT),
        };
        MakeButton("MenuButton", ui.TopPanel, ui.ClickMenuButton);
        MakeButton("BackToOptionsButton", ui.TopPanel, ui.BackToOptions);
        MakeButton("QuitButton", ui.TopPanel, ui.OnClickQuit);
        ui.OptionButtonCanvas = MakePanel("OptionButtons", canvas, 0).gameObject;
        MakeButton("ShotChartButton", ui.OptionButtonCanvas, ui.ClickLoadShotChart);
        MakeButton("HighlightsButton", ui.OptionButtonCanvas, ui.ClickViewHighlights);
        ui.ErrorPanel = MakePanel("ErrorPanel", canvas, 0).gameObject;
        ui.ErrorText = MakeText("ErrorText", ui.ErrorPanel);
        ui.ErrorCourtPanelObject = MakeText("ErrorCourtPanel", canvas, "No overtime in this game.").gameObject;
        ui.LoadingImage = MakeUI("LoadingImage", MakeUI("Loading", canvas), typeof(Image));
        ui.RightMenuPanelObject = MakeUI("RightMenu", canvas);
        ((RectTransform)ui.RightMenuPanelObject.transform).sizeDelta = new Vector2(400, 1920);
        ui.ScrollView = MakeUI("ScrollView", ui.RightMenuPanelObject, typeof(ScrollRect));
        ui.ScrollContent = MakeUI("ScrollContent", ui.ScrollView);
        ui.ScrollView.GetComponent<ScrollRect>().content = (RectTransform)ui.ScrollContent.transform;
        ui.GameCard = MakeUI("GameCard", ui.RightMenuPanelObject, typeof(GameCardView));
        ((RectTransform)ui.GameCard.transform).sizeDelta = new Vector2(400, 200);
        GameCardView gameCard = ui.GameCard.GetComponent<GameCardView>();
        gameCard.GameDateText = MakeText("Date", ui.GameCard);
        gameCard.AwayTeamText = MakeText("AwayTeam", ui.GameCard);
        gameCard.AwayScore = MakeText("AwayScore", ui.GameCard);
        gameCard.AwayTeamLogo = MakeUI("AwayLogo", ui.GameCard, typeof(RawImage)).GetComponent<RawImage>();
        gameCard.HomeTeamText = MakeText("HomeTeam", ui.GameCard);
        gameCard.HomeScore = MakeText("HomeScore", ui.GameCard);
        gameCard.HomeTeamLogo = MakeUI("HomeLogo", ui.GameCard, typeof(RawImage)).GetComponent<RawImage>();
        // The game card is hidden at start, so Find and Show skip it until it is switched on.
        ui.GameCard.SetActive(false);
        ui.BackButton = MakeButton("BackButton", ui.RightMenuPanelObject, ui.OnBackClick).gameObject;
        ui.BackButton.SetActive(false);
    }
}
