/*
 * Forwards app events to Unity Analytics as custom events and times how long the app is in use.
 * Start attaches the private handlers to the public delegates, so other code reports an event by
 * invoking a delegate; SubmitOnQuit gets no handler here and is only invoked on quit. Update adds
 * frame time to a dwell counter, which is reported on pause and on quit and reset to zero whenever
 * focus returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class AnalyticsHandler : MonoBehaviour {

    public UnityAction<ShareData> SubmitShare;
    public UnityAction SubmitOnQuit;
    public UnityAction<string, GameManager.GameState> SubmitMarkerData;
    public UnityAction<string> SubmitGameIdData;
    public UnityAction<string> SubmitShotTapped;
    float dwellTime = 0;
    bool countDwellTime;

    void Start () {
        SubmitShare += OnSubmitShare;
        SubmitMarkerData += OnSubmitMarkerData;
        SubmitGameIdData += OnSubmitGameIdData;
        SubmitShotTapped += OnSubmitShotsTapped;
        countDwellTime = true;
    }

    void Update () {
        if (countDwellTime) {
            dwellTime += Time.deltaTime;
        }
    }

    void OnApplicationPause(bool paused) {
        if (paused) {
            SubmitDwellTime();
        }
    }
    void OnApplicationFocus(bool focus) {
        if (focus) {
            StartDwellTime();
        }
    }
    void OnApplicationQuit () {
        SubmitDwellTime();
        if (SubmitOnQuit != null) {
            SubmitOnQuit();
        }
    }

    void SubmitDwellTime () {
        string scene = SceneManager.GetActiveScene().name;
        // The active scene's name is the key and the accumulated seconds are the value, so each
        // event carries a single entry.
        Analytics.CustomEvent("DWELL_TIME", new Dictionary<string, object> {
            { scene, dwellTime }
        });
    }

    void StartDwellTime () {
        countDwellTime = true;
        dwellTime = 0;
    }

    void OnSubmitShare (ShareData shareData) {
        Analytics.CustomEvent("SHARE", shareData.ShareDataDict);
    }

    void OnSubmitMarkerData (string gameID, GameManager.GameState gameMode) {
        Analytics.CustomEvent("MARKER_DATA", new Dictionary<string, object>{
            { gameID, gameMode }
        });
    }

    void OnSubmitGameIdData (string gameID) {
        // The game ID itself becomes the event name, sent with no parameters.
        Analytics.CustomEvent(gameID);
    }

    void OnSubmitShotsTapped (string gameID) {
        // The fixed key carries the gameID string that was passed in.
        Analytics.CustomEvent("SHOTS_DATA", new Dictionary<string, object> { 
            {"shotsTappedPerGame", gameID}
        });
    }
}

public class ShareData {
    public Dictionary<string, object> ShareDataDict = new Dictionary<string, object>();
}
