/*
 * Runs one xunit fact per app feature against the engine stubs: each test starts the app through
 * the World helpers, acts with Scenes.Do, Scenes.Tap and engine frames, then reads back alphas,
 * sprite and texture names, GameManager fields, opened URLs and Analytics.Sent. Until is used
 * where a result follows loads or fades, and a plain assertion where the effect is expected at
 * once or after a frame.
 */
using System.Linq;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static World;

/// <summary>One test for each job the app offers, run as the program runs it.</summary>
public class JobTests
{
    /// <summary>
    /// The first next must swap the sprite to instruction2 and the second must show the loading
    /// image; after build index 1 loads, the GameManager must be the same object as before, so it
    /// outlives the scene change rather than being replaced.
    /// </summary>
    [Fact]
    public void Onboarding_ShowsTheInstructionsThenLoadsTheARSceneKeepingGameManager()
    {
        Scenes.Start(null);
        GameManager gm = GameManager.Instance;
        Until(() => Alpha(gm.InstructionPanel) == 1);
        Assert.Equal(0, Alpha(gm.SplashImageObject));
        Scenes.Do("next");
        Assert.Equal("instruction2", gm.InstructionImage.sprite.name);
        Scenes.Do("next");
        Assert.True(gm.LoadingImageObject.activeSelf);
        Until(() => SceneManager.GetActiveScene().buildIndex == 1);
        Assert.True(gm == GameManager.Instance);
        Assert.NotNull(GameObject.Find("VuMarkTarget"));
    }

    [Fact]
    public void CameraPreview_PlaysTheCameraOnItsRawImage()
    {
        Scenes.Start(null);
        EngineLoop.Frame();
        // Assert.IsType fails on null or another texture type, so one frame must be enough for a
        // playing WebCamTexture to be on the preview.
        WebCamTexture camera = Assert.IsType<WebCamTexture>(GameObject.Find("CameraPreview").GetComponent<RawImage>().texture);
        Assert.True(camera.isPlaying);
    }

    [Fact]
    public void TeamColours_AreLoadedAndShownOnThePlayersCard()
    {
        StartAR();
        Assert.Equal("#2E8B57", GameManager.Instance.triCodePrimaryTeamColor["LKS"]);
        ScanGame("03");
        Shots("s0302");
        Scenes.Tap("s0302");
        Until(() => Text("FirstName") == "Dario");
        // Color32 to Color divides by 255: 0x2E, 0x8B, 0x57 give about 0.180, 0.545, 0.341, which
        // is #2E8B57, expected on both the card's top bar and the ball's bubble.
        Assert.Equal((Color)new Color32(0x2E, 0x8B, 0x57, 255), GameObject.Find("TeamTopColor").GetComponent<Image>().color);
        Assert.Equal((Color)new Color32(0x2E, 0x8B, 0x57, 255), GameObject.Find("s0302").GetComponent<PlayerCard>().PlayerBubbleBGColor.color);
    }

    [Fact]
    public void Profile_KeepsTheEmailOnlyWithAStoredTicket()
    {
        // A start with ticket-profile must yield the profile's email; a later start with no
        // argument must leave useremailid null after a second, so the email comes only with a
        // stored ticket.
        Scenes.Start("ticket-profile");
        Until(() => GameManager.Instance.useremailid == "fan@example.com");
        Scenes.Start(null);
        EngineLoop.Run(1);
        Assert.Null(GameManager.Instance.useremailid);
    }

    [Fact]
    public void Scan_ShowsTheAugmentationAndTheOptionsOfAFinishedGame_AndLosingHidesIt()
    {
        StartAR();
        GameObject target = GameObject.Find("VuMarkTarget");
        ScanGame("03");
        // The true argument takes in inactive children too, so every renderer and collider under
        // the target must be enabled.
        Assert.All(target.GetComponentsInChildren<Renderer>(true), r => Assert.True(r.enabled));
        Assert.All(target.GetComponentsInChildren<Collider>(true), c => Assert.True(c.enabled));
        Assert.Contains("ShowBlinking", target.GetComponent<Animator>().triggers);
        Assert.Equal(GameManager.ScanState.VuMarkScan, GameManager.Instance.SCAN_STATE);
        Assert.Equal("15603", GameManager.Instance.GAME_ID);
        Until(() => Alpha(UIController.Instance.OptionButtonCanvas) == 1);

        Scenes.Do("lose");
        // One frame after losing the marker, renderers are off, the state is VuMarkLost,
        // onboarding is back and options are hidden, with no wait for fades.
        EngineLoop.Frame();
        Assert.All(target.GetComponentsInChildren<Renderer>(true), r => Assert.False(r.enabled));
        Assert.Equal(GameManager.ScanState.VuMarkLost, GameManager.Instance.SCAN_STATE);
        Assert.Equal(1, Alpha(UIController.Instance.OnboardingPanel));
        Assert.Equal(0, Alpha(UIController.Instance.OptionButtonCanvas));
    }

    [Fact]
    public void SaveToProfile_PostsEachScannedGameAndKeepsTheIdsOfTheReply()
    {
        StartAR(signedIn: true);
        ScanGame("03");
        Until(() => GameManager.Instance.vuMarkIdList.Contains("15603"));
        Scenes.Do("lose");
        ScanGame("04");
        Until(() => GameManager.Instance.vuMarkIdList.Count == 2);
        Assert.Equal(new[] { "15603", "15604" }, GameManager.Instance.vuMarkIdList);
    }

    [Fact]
    public void ShotChart_RevealsTheCourtAdsAndTheQuartersShotsDrawingTheirArcs()
    {
        StartAR();
        ScanGame("03");
        Shots("s0301", "s0302", "s0303");
        Assert.Equal(new[] { "s0301", "s0302", "s0303" }, Balls());
        // Each arc has 50 points, so index 49 below is the last; s0302's arc must end with z
        // between 40 and 42.
        Until(() => GameObject.FindObjectsOfType<LineRenderer>().All(l => l.positionCount == 50));
        Vector3 end = GameObject.Find("s0302").GetComponent<LineRenderer>().GetPosition(49);
        Assert.InRange(end.z, 40f, 42f);
        Material court = GameObject.Find("Court").GetComponent<MeshRenderer>().material;
        Until(() => GameObject.Find("Stanchion1") != null && GameObject.Find("SidelineAd2").GetComponent<MeshRenderer>().material.mainTexture != null);
        Assert.Equal(0, court.GetFloat("_Cutoff"));
        Assert.Equal("court", court.mainTexture.name);
        Assert.EndsWith("/sidelinead2.jpg", GameObject.Find("SidelineAd2").GetComponent<MeshRenderer>().material.mainTexture.name);
        Scenes.Do("quarter 2");
        EngineLoop.Run(1);
        // A quarter change must not resend the marker event: the counts of MARKER_DATA and 15603
        // stay at 1, and that event records game 15603 as Postgame.
        Assert.Equal(1, Count("MARKER_DATA"));
        Assert.Equal(1, Count("15603"));
        Assert.Contains("MARKER_DATA {15603: Postgame}", UnityEngine.Analytics.Analytics.Sent);
    }

    [Fact]
    public void Quarters_ShowThatQuartersShotsAndOvertimeOrTheErrorCourt()
    {
        StartAR();
        ScanGame("03");
        Shots("s0301");
        Scenes.Do("quarter 2");
        // Quarter 2 swaps the balls for s0304 and s0305, sets its button to the pressed sprite and
        // Quarter 1's back to plain; overtime then shows s0310 to s0312 and gives Quarter 2's
        // button its disabled sprite.
        Until(() => Balls().SequenceEqual(new[] { "s0304", "s0305" }));
        Assert.Equal("quarter2_pressed", GameObject.Find("Quarter2").GetComponent<Image>().sprite.name);
        Assert.Equal("quarter1", GameObject.Find("Quarter1").GetComponent<Image>().sprite.name);
        Scenes.Do("quarter ot");
        Until(() => Balls().SequenceEqual(new[] { "s0310", "s0311", "s0312" }));
        Assert.Equal("quarter2_disabled", GameObject.Find("Quarter2").GetComponent<Image>().sprite.name);
        Assert.Null(GameObject.Find("ErrorCourtPanel"));

        Scenes.Do("lose");
        ScanGame("04");
        Shots("s0401");
        Scenes.Do("quarter ot");
        EngineLoop.Run(0.5f);
        Assert.NotNull(GameObject.Find("ErrorCourtPanel"));
        Assert.Empty(Balls());
    }

    [Fact]
    public void PlayerCard_TappingABallFadesInItsPlayerAndCloseFadesItOut()
    {
        StartAR();
        ScanGame("03");
        Shots("s0301");
        Scenes.Tap("s0301");
        // Tapping s0301 fades in both the shared player card and the ball's own info canvas; the
        // expected Play text keeps its leading space, and the last event counts the tap for game
        // 15603.
        Until(() => Alpha(UIController.Instance.PlayerCardObject) == 1);
        Assert.Equal(new[] { "Milo", "Vance", "23", "HARBORVIEW", " Vance Jump Shot: Made", "Clock : 10:42" },
            new[] { "FirstName", "LastName", "Number", "TeamName", "Play", "Clock" }.Select(Text));
        Assert.EndsWith("/players/p101.png", GameObject.Find("PlayerImage").GetComponent<RawImage>().texture.name);
        GameObject info = GameObject.Find("s0301").GetComponent<PlayerCard>().PlayerInfoCanvas;
        Until(() => Alpha(info) == 1);
        Assert.Equal("SHOTS_DATA {shotsTappedPerGame: 15603}", UnityEngine.Analytics.Analytics.Sent.Last());

        Scenes.Do("close");
        Until(() => Alpha(UIController.Instance.PlayerCardObject) == 0 && Alpha(info) == 0);
        Assert.Null(GameManager.Instance.lastShotIdGameObject);
    }

    [Fact]
    public void Prize_ShowsThePrizeButtonOnItsShotAndOpensThePrizeLink()
    {
        StartAR();
        ScanGame("03");
        Shots("s0301");
        Scenes.Tap("s0301");
        GameObject prize = GameObject.Find("s0301").GetComponent<PlayerCard>().PrizeButton;
        // Waits for the button to be active and textured; it carries the prize code as its name,
        // and the prize action opens exactly one link.
        Until(() => prize.activeSelf && prize.GetComponent<RawImage>().texture != null);
        Assert.Equal("PZ-1001", prize.name);
        Assert.EndsWith("/prizeicon.png", prize.GetComponent<RawImage>().texture.name);
        Scenes.Do("prize");
        Assert.Equal(new[] { "http://redirect.prizelink.example/1/871021" }, Application.OpenedURLs);
    }

    [Fact]
    public void SidelineAds_OpenTheirLinks()
    {
        StartAR();
        ScanGame("03");
        Shots("s0301");
        Until(() => GameObject.Find("SidelineAd1") != null);
        Scenes.Tap("SidelineAd1");
        EngineLoop.Frame();
        Scenes.Tap("SidelineAd2");
        EngineLoop.Frame();
        Assert.Equal(new[] { "http://redirect.example/1/871019", "http://redirect.example/1/871020" }, Application.OpenedURLs);
    }

    [Fact]
    public void Highlights_PlayTheGamesVideoPauseWithTheMarkerAndStopBackAtTheOptions()
    {
        MediaPlayer player = PlayHighlights("03").GetAVProMediaPlayer;
        Assert.Equal("https://media.example/teamsites/team/media/ar-highlights-0029900003.mp4", player.VideoPath);
        Assert.Equal(0, GameObject.Find("Court").GetComponent<MeshRenderer>().material.GetFloat("_Cutoff"));

        player.Control.Seek(5000);
        // Losing the marker pauses playback, and scanning 03 again resumes it at the same 5000 ms,
        // so the position is neither reset nor advanced by the pause.
        Scenes.Do("lose");
        Assert.False(player.Control.IsPlaying());
        Scenes.Do("scan 03");
        Assert.True(player.Control.IsPlaying());
        Assert.Equal(5000, player.Control.GetCurrentTimeMs());

        // Options stops the video, removes VideoScreen and fades _Cutoff back to 1 from the 0 it
        // had during playback; a later video player error still sets the fixed error text.
        Scenes.Do("options");
        Assert.False(player.Control.IsPlaying());
        Assert.Null(GameObject.Find("VideoScreen"));
        Until(() => GameObject.Find("Court").GetComponent<MeshRenderer>().material.GetFloat("_Cutoff") == 1);

        VideoPlayerController.Instance.UnityVideoPlayer.RaiseError("decoder failed");
        Assert.Equal("Video cannot be played.Please try again later.", Text("VideoErrorText"));
    }

    [Fact]
    public void VideoWrapper_PlaysPausesStopsChangesSpeedReversesAndReportsCompletion()
    {
        AVProWrapper wrapper = PlayHighlights("03");
        MediaPlayer player = wrapper.GetAVProMediaPlayer;
        int completed = 0;
        wrapper.VideoComplete += () => completed++;

        player.DurationMs = 600000;
        wrapper.Stop();
        Assert.False(player.Control.IsPlaying());
        Assert.Equal(0, player.Control.GetCurrentTimeMs());
        wrapper.Play();
        wrapper.SetSpeed(4);
        EngineLoop.Run(0.5f);
        // At speed 4, half a second from the 0 that Stop set should reach about 2000 ms; the 1500
        // to 3000 range allows for frame timing.
        Assert.InRange(player.Control.GetCurrentTimeMs(), 1500, 3000);
        wrapper.Pause();
        Assert.False(player.Control.IsPlaying());

        wrapper.FrameReverse();
        Until(() => player.Control.GetCurrentTimeMs() == 0);
        Assert.False(player.Control.IsPlaying());
        wrapper.StopReverse();
        Assert.True(player.Control.IsPlaying());

        player.Control.Seek(599500);
        wrapper.Play();
        EngineLoop.Run(2);
        Assert.Equal(0, completed);
        // From 599500 of the 600000 ms, completion must not be reported within the first 2 seconds
        // of frames, then must reach exactly one, with 3 passed as Until's second argument.
        Until(() => completed == 1, 3);
    }

    [Fact]
    public void PastGamesMenu_ListsACardPerSavedGameAndBackRemovesThem()
    {
        StartAR(signedIn: true);
        ScanGame("03");
        Until(() => GameManager.Instance.vuMarkIdList.Contains("15603"));
        Scenes.Do("menu");
        Until(() => GameObject.Find("BackButton(Clone)") != null && GameObject.Find("HomeLogo").GetComponent<RawImage>().texture != null);
        // The menu adds a card named by each saved id under ScrollContent, holding the stored
        // game's date, teams and scores, and slides the right menu panel to x = -400.
        Until(() => UIController.Instance.RightMenuPanelObject.transform.localPosition.x == -400);
        GameObject card = GameObject.Find("15603");
        Assert.Equal(UIController.Instance.ScrollContent.transform, card.transform.parent);
        Assert.Equal(new[] { "2026-11-03", "Lakeshore", "108", "Harborview", "112" },
            new[] { "Date", "AwayTeam", "AwayScore", "HomeTeam", "HomeScore" }.Select(Text));
        Assert.EndsWith("/nba_hbg_light.png", GameObject.Find("HomeLogo").GetComponent<RawImage>().texture.name);
        Until(() => GameObject.Find("AwayLogo").GetComponent<RawImage>().texture != null);
        Assert.EndsWith("/nba_lks_light.png", GameObject.Find("AwayLogo").GetComponent<RawImage>().texture.name);

        Scenes.Do("back");
        EngineLoop.Frame();
        // Unity's == reports a destroyed object as null, so back must destroy the card within one
        // frame while the panel slides back to 0.
        Assert.True(card == null);
        Assert.Null(GameObject.Find("BackButton(Clone)"));
        Until(() => UIController.Instance.RightMenuPanelObject.transform.localPosition.x == 0);
    }

    [Fact]
    public void Quit_ClearsTheGameStopsTheRefreshResetsTheDataAndQuits()
    {
        StartAR();
        ScanGame("02");
        Shots("s0201");
        Assert.True(GameManager.Instance.isRefreshTimerOn);
        Scenes.Do("quit");
        EngineLoop.Frame();
        Assert.True(EngineLoop.HasQuit);
        Assert.Equal(GameManager.GameState.None, GameManager.Instance.GAME_STATE);
        Assert.Equal("", GameManager.Instance.GAME_ID);
        Assert.False(GameManager.Instance.isRefreshTimerOn);
        Assert.Empty(DataDispatcher.Instance.shotIdShotDictionary);
        Assert.Empty(Balls());
        AppControllerBinding.quitUnity("app");
    }

    [Fact]
    public void Analytics_SendsDwellTimePerForegroundStretchAndShares()
    {
        StartAR();
        EngineLoop.Run(1);
        Scenes.Do("pause");
        // The value is the third space-separated token without its brace: "DWELL_TIME {AR: 1.02}"
        // splits into DWELL_TIME, {AR: and 1.02}, giving 1.02; a second of frames before pausing
        // gives at least 1.
        float first = float.Parse(UnityEngine.Analytics.Analytics.Sent.Last().Split(' ')[2].TrimEnd('}'));
        Assert.StartsWith("DWELL_TIME {AR: ", UnityEngine.Analytics.Analytics.Sent.Last());
        Assert.True(first >= 1);
        Scenes.Do("resume");
        Scenes.Do("quit");
        EngineLoop.Frame();
        float second = float.Parse(UnityEngine.Analytics.Analytics.Sent.Last().Split(' ')[2].TrimEnd('}'));
        // Quitting right after resume sends under 0.5, so each foreground stretch is timed from
        // its own resume.
        Assert.True(second < 0.5f);

        ShareData share = new ShareData();
        share.ShareDataDict["channel"] = "sms";
        Object.FindObjectsOfType<AnalyticsHandler>()[0].SubmitShare(share);
        Assert.Equal("SHARE {channel: sms}", UnityEngine.Analytics.Analytics.Sent.Last());
    }
}
