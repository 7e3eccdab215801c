/*
 * Runs the app's rules end to end through World's helpers: each test starts the AR scene, scans a
 * marker, sends scene commands with Scenes.Do or Scenes.Tap, advances frames, and then asserts on
 * the UIController and GameManager singletons. The tests share those singletons, so they run one
 * at a time. Some tests start a local HttpListener and hold its requests with GetContext. They
 * then answer with Reply in a chosen order, which decides which server response the app sees
 * first.
 */
using System.Net;
using System.Reflection;
using System.Threading;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class PlayerCardRules
{
    [Fact]
    public void NamesSplitIntoTheFirstTwoWords_PlayKeepsAllWithoutBracket_NoPrizeNoButton()
    {
        // The card is read only after its CanvasGroup alpha reaches 1, which means it is fully
        // shown.
        StartAR();
        ScanGame("03");
        Shots("s0303");
        Scenes.Tap("s0303");
        Until(() => Alpha(UIController.Instance.PlayerCardObject) == 1);
        Assert.Equal("Quill", Text("FirstName"));
        // A one-word name leaves the last-name field empty.
        Assert.Equal("", Text("LastName"));
        Assert.False(GameObject.Find("s0303").GetComponent<PlayerCard>().PrizeButton.activeSelf);

        // The card must fade to alpha 0 before the quarter changes, so the next tap opens a new
        // card.
        Scenes.Do("close");
        Until(() => Alpha(UIController.Instance.PlayerCardObject) == 0);
        Scenes.Do("quarter 2");
        Until(() => GameObject.Find("s0305") != null);
        Scenes.Tap("s0305");
        // Waiting on the first-name text, not on alpha, ensures the asserts below read the second
        // card rather than the first.
        Until(() => Text("FirstName") == "Tomas");
        Assert.Equal("de", Text("LastName"));
        // The last name keeps only the second word, while the play line keeps the whole name.
        Assert.Equal("Tomas de Winter Dunk: Made", Text("Play"));
    }

    /// <summary>
    /// Application.OpenedURLs collects URLs across both taps, so the single Empty check at the end
    /// covers both the card case and the menu case.
    /// </summary>
    [Fact]
    public void TapsOnAdsOpenNothingWhileTheCardOrTheMenuIsOpen()
    {
        StartAR();
        ScanGame("03");
        Shots("s0301");
        Until(() => GameObject.Find("SidelineAd1") != null);
        Scenes.Tap("s0301");
        Until(() => UIController.Instance.isPlayerCardOn);
        Scenes.Tap("SidelineAd1");
        // One frame gives the tap's handler a chance to run while the card is still open.
        EngineLoop.Frame();
        Scenes.Do("close");
        Until(() => !UIController.Instance.isPlayerCardOn);
        Scenes.Do("menu");
        Scenes.Tap("SidelineAd2");
        EngineLoop.Frame();
        Assert.Empty(Application.OpenedURLs);
    }
}

public class ProfileReplyRules
{
    /// <summary>The profile service answers with the reply given.</summary>
    static void PostWithReply(string reply)
    {
        // Listen returns a service on a free loopback port, and the using block disposes it after
        // the reply has been handled.
        string url;
        using (HttpListener service = Listen(out url))
        {
            bool answered = false;
            // GetContext blocks until the app posts, so the reply is sent from a separate thread
            // while the main thread drives frames; answered is set only after Reply returns.
            new Thread(() =>
            {
                Reply(service.GetContext(), reply);
                answered = true;
            }).Start();
            StartAR(signedIn: true);
            GameManager.Instance.VUMARKLIST_URL = url;
            GameManager.Instance.GAME_ID = "15603";
            GameManager.Instance.OnVuMarkScanPostGameIDToServer();
            Until(() => answered);
            // Waiting 300 ms after the reply gives the app time to process it before the listener
            // closes and the caller asserts.
            Thread.Sleep(300);
        }
    }

    [Fact]
    public void AReplyWithoutValuesKeepsThePostedGame()
    {
        // The entry carries Value instead of Values, so the only id in the list should be the
        // posted one.
        PostWithReply("{\"Entry\":[{\"Key\":\"vumark_id\",\"Value\":{\"Id\":\"9\"}}]}");
        Assert.Equal(new[] { "15603" }, GameManager.Instance.vuMarkIdList);
    }

    [Fact]
    public void AReplyWhoseCutFailsAddsNothing()
    {
        // The reply is two JSON values joined by a comma, and the expected result is an empty
        // list, without even the posted id.
        PostWithReply("{\"Status\":{\"Code\":{}}},{\"Key\":\"vumark_id\",\"Values\":{\"Value\":[\"1\"]}}");
        Assert.Empty(GameManager.Instance.vuMarkIdList);
    }
}

public class GameStateRules
{
    [Fact]
    public void APreGameShowsItsMessageAndNoOptions()
    {
        StartAR();
        Scan("01");
        EngineLoop.Run(1.5f);
        Assert.Equal("No stats are currently available. \nPlease check back when the game starts.", Text("ErrorText"));
        Assert.Equal(1, Alpha(UIController.Instance.ErrorPanel));
        Assert.Equal(UIController.UIState.VuMarkAnimate, UIController.Instance.UI_STATE);
    }

    [Fact]
    public void AGameTheServerDoesNotKnowResetsToTheOnboardingPanel()
    {
        StartAR();
        ScanGame("03");
        // The marker is lost before each new scan, as the scene expects.
        Scenes.Do("lose");
        Scan("99");
        EngineLoop.Frame();
        Assert.Equal(GameManager.GameState.None, GameManager.Instance.GAME_STATE);
        Assert.Equal("", GameManager.Instance.GAME_ID);
        // The reset is checked on both panels: onboarding is shown, and the option buttons are
        // hidden.
        Assert.Equal(1, Alpha(UIController.Instance.OnboardingPanel));
        Assert.Equal(0, Alpha(UIController.Instance.OptionButtonCanvas));
    }

    [Fact]
    public void AStateOtherThanPCFChangesNothing()
    {
        StartAR();
        ScanGame("03");
        Scenes.Do("lose");
        Scan("05");
        EngineLoop.Run(1.5f);
        Assert.Equal(GameManager.GameState.Postgame, GameManager.Instance.GAME_STATE);
        // Here the marker appears as the last two digits of GAME_ID: marker 05 gives 15605, and 03
        // gives 15603.
        Assert.Equal("15605", GameManager.Instance.GAME_ID);
        Assert.Equal(UIController.UIState.VuMarkAnimate, UIController.Instance.UI_STATE);
    }

    [Fact]
    public void ALiveGameReloadsOnTicksZeroAndFifteenOnly()
    {
        StartAR();
        ScanGame("02");
        Shots("s0201");
        // The timer is stopped so that every tick comes only from the reflected call below.
        GameManager.Instance.StopRefreshTimer();
        MethodInfo tick = typeof(GameManager).GetMethod("RefreshShotChart", BindingFlags.Instance | BindingFlags.NonPublic);
        // i runs from 0 to 15, so there are 16 ticks. Only i = 0 and i = 15 satisfy i % 15 == 0,
        // so only those ticks destroy the ball.
        for (int i = 0; i <= 15; i++)
        {
            GameObject ball = GameObject.Find("s0201");
            tick.Invoke(GameManager.Instance, null);
            EngineLoop.Frame();
            // The ball is captured before the tick, and Unity's == null reports true for a
            // destroyed object after the frame.
            Assert.Equal(i % 15 == 0, ball == null);
            // The next tick starts only after the ball is back, so each iteration sees a fresh
            // ball.
            Until(() => GameObject.Find("s0201") != null);
        }
    }

    [Fact]
    public void TheSameMarkerAgainKeepsTheGame()
    {
        StartAR();
        ScanGame("03");
        Shots("s0301");
        GameObject ball = GameObject.Find("s0301");
        Scenes.Do("lose");
        Scenes.Do("scan 03");
        EngineLoop.Run(0.5f);
        // The same marker again must not rebuild the chart, so the ball found before the scan
        // still exists.
        Assert.True(ball != null);
        Assert.Equal(GameManager.GameState.Postgame, GameManager.Instance.GAME_STATE);
    }

    [Fact]
    public void AMarkerSeenWhileTheLastGameLoadsIsTheGameThatLoads()
    {
        StartAR();
        string url;
        using (HttpListener boxScores = Listen(out url))
        {
            GameManager.Instance.GAMESTATE_URL = url;
            Scenes.Do("scan 01");
            // GetContext holds the first scan's request unanswered until the second scan has made
            // its own.
            HttpListenerContext first = boxScores.GetContext();
            Scenes.Do("lose");
            Scenes.Do("scan 03");
            HttpListenerContext second = boxScores.GetContext();
            // The first reply arrives 500 ms before the second. The expected final state comes
            // from the second reply, so the late first reply must not decide it.
            Reply(first, "<Boxscore><State>P</State></Boxscore>");
            Thread.Sleep(500);
            Reply(second, "<Boxscore><State>F</State></Boxscore>");
            Until(() => UIController.Instance.UI_STATE == UIController.UIState.OptionButtons);
        }
        Assert.Equal(GameManager.GameState.Postgame, GameManager.Instance.GAME_STATE);
        Assert.Equal("15603", GameManager.Instance.GAME_ID);
    }

    [Fact]
    public void OvertimeInALiveGameShowsNothing()
    {
        StartAR();
        ScanGame("02");
        Shots("s0201");
        Scenes.Do("quarter ot");
        EngineLoop.Run(1);
        Assert.Empty(Balls());
        // Overtime in a live game clears the balls without showing the court error panel.
        Assert.Null(GameObject.Find("ErrorCourtPanel"));
    }
}

public class MenuRules
{
    [Fact]
    public void BeforeAnyScanTheMenuSlidesInEmptyAndEscapeSlidesItOut()
    {
        StartAR(signedIn: true);
        Scenes.Do("menu");
        // An x of -400 marks the menu slid in, and 0 marks it slid out.
        Until(() => UIController.Instance.RightMenuPanelObject.transform.localPosition.x == -400);
        Assert.Equal(0, UIController.Instance.ScrollContent.transform.childCount);
        Scenes.Do("escape");
        EngineLoop.Frame();
        Assert.Equal(UIController.UIState.None, UIController.Instance.UI_STATE);
        Until(() => UIController.Instance.RightMenuPanelObject.transform.localPosition.x == 0);
    }

    [Fact]
    public void ARepeatedPostAddsNoIdTwice_AndAGameThatFailsToLoadIsSkipped()
    {
        StartAR(signedIn: true);
        ScanGame("03");
        Until(() => GameManager.Instance.vuMarkIdList.Contains("15603"));
        GameManager.Instance.GAME_ID = "15699";
        GameManager.Instance.OnVuMarkScanPostGameIDToServer();
        Until(() => GameManager.Instance.vuMarkIdList.Contains("15699"));
        // Exact equality checks both the order and that 15603 was not added a second time.
        Assert.Equal(new[] { "15603", "15699" }, GameManager.Instance.vuMarkIdList);
        Scenes.Do("menu");
        Until(() => GameObject.Find("BackButton(Clone)") != null && GameObject.Find("15603") != null);
        // 15699 is in the id list, but because its game fails to load it gets no menu entry.
        Assert.Null(GameObject.Find("15699"));
    }

    [Fact]
    public void AMenuOpenedWhileAPostRunsListsItsGames()
    {
        StartAR(signedIn: true);
        ScanGame("03");
        Until(() => GameManager.Instance.vuMarkIdList.Contains("15603"));
        string url;
        using (HttpListener service = Listen(out url))
        {
            GameManager.Instance.VUMARKLIST_URL = url;
            GameManager.Instance.GAMESTATE_URL = url;
            GameManager.Instance.OnVuMarkScanPostGameIDToServer();
            HttpListenerContext post = service.GetContext();
            // The menu opens while the post is still unanswered, and its box-score request is held
            // as well. The post is answered first, and the box score 500 ms later.
            Scenes.Do("menu");
            HttpListenerContext boxScore = service.GetContext();
            Reply(post, "{\"Entry\":[{\"Key\":\"vumark_id\",\"Values\":{\"Value\":[\"15603\",\"15604\"]}}]}");
            Thread.Sleep(500);
            Reply(boxScore, "<Boxscore><Timestamp>2026-11-03T19:30:00</Timestamp><AwayTeam Name=\"Lakeshore\" Score=\"108\" TriCode=\"LKS\"/><HomeTeam Name=\"Harborview\" Score=\"112\" TriCode=\"HBG\"/></Boxscore>");
            Until(() => GameObject.Find("BackButton(Clone)") != null && GameObject.Find("15603") != null);
        }
    }

    /// <summary>
    /// With one game the upper limit is one card height, 200. A y of 1000 clamps to 200, and a y of
    /// -50 clamps to -6.
    /// </summary>
    [Fact]
    public void TheScrollIsClampedBetweenMinusSixAndACardHeightPerGame()
    {
        StartAR(signedIn: true);
        ScanGame("03");
        Until(() => GameManager.Instance.vuMarkIdList.Count == 1);
        Scenes.Do("menu");
        Until(() => GameObject.Find("BackButton(Clone)") != null);
        Transform content = UIController.Instance.ScrollContent.transform;
        content.localPosition = new Vector2(0, 1000);
        EngineLoop.Frame();
        Assert.Equal(200, content.localPosition.y);
        content.localPosition = new Vector2(0, -50);
        EngineLoop.Frame();
        Assert.Equal(-6, content.localPosition.y);
    }
}

public class VideoRules
{
    [Fact]
    public void PausingStoppingOrOpeningAnotherVideoCancelsTheCompletion_ASpeedChangeMovesIt()
    {
        // Each round plays from 100 ms before the end and then cancels. Running 2.5 s would pass
        // the end, so completed must stay 0.
        AVProWrapper wrapper = PlayHighlights("03");
        MediaPlayer player = wrapper.GetAVProMediaPlayer;
        int completed = 0;
        wrapper.VideoComplete += () => completed++;
        player.Control.Seek(player.DurationMs - 100);
        wrapper.Play();
        wrapper.Pause();
        EngineLoop.Run(2.5f);
        Assert.Equal(0, completed);

        player.Control.Seek(player.DurationMs - 100);
        wrapper.Play();
        wrapper.Stop();
        EngineLoop.Run(2.5f);
        Assert.Equal(0, completed);

        player.Control.Seek(player.DurationMs - 100);
        wrapper.Play();
        wrapper.SetVideoURL("https://media.example/teamsites/team/media/ar-highlights-0029900004.mp4", true);
        EngineLoop.Run(2.5f);
        Assert.Equal(0, completed);

        // Starting 4000 ms before the end at speed 4 needs about 1 s of play time, which fits in
        // 3.5 s, so completion fires exactly once.
        player.Control.Seek(player.DurationMs - 4000);
        wrapper.Play();
        wrapper.SetSpeed(4);
        EngineLoop.Run(3.5f);
        Assert.Equal(1, completed);
    }
}

public class ShotChartRules
{
    [Fact]
    public void AnArcDrawsAllItsPointsAtAnyDrawSpeed()
    {
        StartAR();
        // The draw speed is set on the template before the scan, so the balls drawn afterwards use
        // it.
        DataDispatcher.Instance.ShotBallTemplate.GetComponent<BezierCurve>().drawSpeed = 3;
        ScanGame("03");
        Shots("s0301");
        LineRenderer line = GameObject.Find("s0301").GetComponent<LineRenderer>();
        Until(() => line.positionCount == 50);
        // Index 0 is skipped; every later point of the 50 must lie above y = 0.
        for (int i = 1; i < 50; i++) Assert.True(line.GetPosition(i).y > 0);
    }
}
