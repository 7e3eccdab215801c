using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the app as the program does and runs its loop until what a test waits for.</summary>
static class World
{
    /// <summary>Runs frames until the condition holds; fails after the time given.</summary>
    public static void Until(Func<bool> condition, float seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end) throw new TimeoutException("waited " + seconds + " s");
            EngineLoop.Run(0.02f);
        }
    }

    public static float Alpha(GameObject go) { return go.GetComponent<CanvasGroup>().alpha; }

    public static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    /// <summary>The AR scene after the two Next presses; a fresh ticket gives a fresh profile.</summary>
    public static void StartAR(bool signedIn = false)
    {
        Scenes.Start(signedIn ? "ticket-" + Guid.NewGuid() : null);
        Until(() => Alpha(GameManager.Instance.InstructionPanel) == 1);
        Scenes.Do("next");
        Scenes.Do("next");
        Until(() => SceneManager.GetActiveScene().buildIndex == 1 && GameManager.Instance.triCodePrimaryTeamColor.Count > 0);
        EngineLoop.Frame();
    }

    /// <summary>The camera sees the marker; waits for the game state to be read.</summary>
    public static void Scan(string marker)
    {
        Scenes.Do("scan " + marker);
        Until(() => !GameManager.Instance.isThreadAlive());
        EngineLoop.Frame();
    }

    /// <summary>Scans a live or finished game and waits for its option buttons.</summary>
    public static void ScanGame(string marker)
    {
        Scan(marker);
        Until(() => UIController.Instance.UI_STATE == UIController.UIState.OptionButtons);
    }

    /// <summary>Presses "Shot chart" and waits for those balls.</summary>
    public static void Shots(params string[] balls)
    {
        Scenes.Do("shots");
        Until(() => balls.All(b => GameObject.Find(b) != null));
    }

    /// <summary>Scans the game, presses "Highlights" and waits for the video to play.</summary>
    public static AVProWrapper PlayHighlights(string marker)
    {
        StartAR();
        ScanGame(marker);
        Scenes.Do("highlights");
        Until(() => VideoPlayerController.Instance.avproWrapper.GetAVProMediaPlayer.Control.IsPlaying());
        return VideoPlayerController.Instance.avproWrapper;
    }

    public static string[] Balls()
    {
        return GameObject.FindObjectsOfType<PlayerCard>().Select(c => c.name).OrderBy(n => n).ToArray();
    }

    /// <summary>A web service on this machine whose replies the test gives.</summary>
    public static HttpListener Listen(out string url)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener service = new HttpListener();
        service.Prefixes.Add(url);
        service.Start();
        return service;
    }

    public static void Reply(HttpListenerContext context, string reply)
    {
        byte[] body = Encoding.UTF8.GetBytes(reply);
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    public static int Count(string analyticsEvent)
    {
        return UnityEngine.Analytics.Analytics.Sent.Count(e => e.StartsWith(analyticsEvent + " {"));
    }
}
