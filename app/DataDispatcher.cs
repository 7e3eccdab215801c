/*
 * Downloads the current game's shot chart, indexes its players and shots by id, and puts a ball on
 * the court for each shot of the current period, with the ball's curve aimed at the hoop. Start
 * hooks LoadShotChartData to GameManager's OnLoadShotChart event. The download coroutine parses
 * the chart and passes the away team, then the home team, to AddTeam, which fills the dictionaries
 * and calls PlaceShot. LoadShotCount fetches the same chart on its own and keeps only the prizes,
 * and ResetAllData clears what the coroutine built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Holds the game's shot chart by id and places the current period's shots on the court as balls
/// that draw their arc to the hoop.
/// </summary>
public class DataDispatcher : MonoBehaviour
{

    public static DataDispatcher Instance = null;

    public GameObject ShotBallTemplate;
    public Transform CourtParent;
    public Transform Hoop;

    public ShotChart shotChartData;
    public Dictionary<string, Shot> shotIdShotDictionary = new Dictionary<string, Shot>();
    public Dictionary<string, string> shotIdPlayerIdDictionary = new Dictionary<string, string>();
    public Dictionary<string, Player> playerIdPlayerDictionary = new Dictionary<string, Player>();
    public Dictionary<string, string> prizeDictionary = new Dictionary<string, string>();

    private List<GameObject> _shotBalls = new List<GameObject>();

    void Awake()
    {
        // The first DataDispatcher to wake becomes Instance, and any later one destroys its whole
        // game object.
        if (Instance == null)
            Instance = this;
        else
            Destroy(this.gameObject);
    }

    void Start()
    {
        GameManager.Instance.OnLoadShotChart += LoadShotChartData;
    }

    public void LoadShotChartData()
    {
        StartCoroutine(GetShotChartFromURL(GameManager.Instance.SHOTCHART_URL + GameManager.Instance.GAME_ID));
    }

    IEnumerator GetShotChartFromURL(string url)
    {
        WWW www = new WWW(url);
        // The coroutine resumes once the request has finished; on an error nothing is parsed, and
        // the dictionaries and balls stay as they were.
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            shotChartData = JsonConvert.DeserializeObject<ShotChart>(www.text);
            AddTeam(shotChartData.awayTeam.Name, shotChartData.awayTeam.TriCode, shotChartData.awayTeam.Players, shotChartData.awayTeam.Shots);
            AddTeam(shotChartData.homeTeam.Name, shotChartData.homeTeam.TriCode, shotChartData.homeTeam.Players, shotChartData.homeTeam.Shots);
        }
    }

    void AddTeam(string teamName, string triCode, List<Player> players, List<Shot> shots)
    {
        foreach (Player player in players)
        {
            player.TeamName = teamName;
            player.TeamColor = GameManager.Instance.triCodePrimaryTeamColor[triCode];
            playerIdPlayerDictionary[player.Id] = player;
        }

        foreach (Shot shot in shots)
        {
            shotIdShotDictionary[shot.Id] = shot;
            shotIdPlayerIdDictionary[shot.Id] = shot.PlayerId;
            // Every shot is indexed, but only one whose Period equals GameManager's PERIOD gets a
            // ball in this load.
            if (shot.Period == GameManager.Instance.PERIOD)
            {
                PlaceShot(shot);
            }
        }
    }

    void PlaceShot(Shot shot)
    {
        GameObject ball = Instantiate(ShotBallTemplate) as GameObject;
        ball.transform.SetParent(CourtParent);
        // The shot's X and Y become local x and z under the court, on the plane y 0; X 10, Y 5
        // gives local (10, 0, 5).
        ball.transform.localPosition = new Vector3(shot.X, 0, shot.Y);
        ball.name = shot.Id;
        BezierCurve curve = ball.GetComponent<BezierCurve>();
        curve.point2 = Hoop;
        curve.startAnimation = true;
        ball.SetActive(true);
        _shotBalls.Add(ball);
    }

    /// <summary>
    /// Runs on the game-state worker thread, so it downloads with a blocking call and touches no
    /// engine object.
    /// </summary>
    public void LoadShotCount()
    {
        using (WebClient client = new WebClient())
        {
            // DownloadString blocks this thread until the text arrives and throws on a failed
            // request, and nothing here catches it.
            ShotChart chart = JsonConvert.DeserializeObject<ShotChart>(client.DownloadString(GameManager.Instance.SHOTCHART_URL + GameManager.Instance.GAME_ID));
            List<Shot> shots = new List<Shot>(chart.awayTeam.Shots);
            shots.AddRange(chart.homeTeam.Shots);
            foreach (Shot shot in shots)
            {
                if (!string.IsNullOrEmpty(shot.Prize))
                {
                    prizeDictionary[shot.Id] = shot.Prize;
                }
            }
        }
    }

    /// <summary>
    /// Stops a download still under way, removes the balls and forgets the shots and players.
    /// prizeDictionary is left to the callers.
    /// </summary>
    public void ResetAllData()
    {
        // Ends a pending GetShotChartFromURL, so a download started before the reset cannot add
        // shots or balls after it.
        StopAllCoroutines();
        foreach (GameObject ball in _shotBalls)
        {
            Destroy(ball);
        }
        _shotBalls.Clear();
        shotIdShotDictionary.Clear();
        shotIdPlayerIdDictionary.Clear();
        playerIdPlayerDictionary.Clear();
    }
}
