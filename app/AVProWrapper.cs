using System.Collections;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Wraps an AVPro MediaPlayer and raises VideoComplete two seconds after the remaining playback
/// time has elapsed.
/// </summary>
public class AVProWrapper : MonoBehaviour {

    [SerializeField]
    MediaPlayer avProMediaPlayer;
    public bool IsReversing;
    public UnityAction VideoComplete;
    bool init;
    float videoDuration;

    public MediaPlayer GetAVProMediaPlayer {
        get {
            return avProMediaPlayer;
        }
    }

    void Update () {
        if (avProMediaPlayer.Control.IsBuffering()) {
            Debug.Log("Buffering....");
        }
    }

    /// Play our video.
    public void Play () {
        init = true;
        avProMediaPlayer.Play();
        // Clears any earlier completion timer and load wait, so only one VideoComplete is
        // scheduled, measured from the resumed position.
        CancelInvoke();
        StopAllCoroutines();
        StartCoroutine(WaitForVideoToLoad());
    }

    /// Pause our video.
    public void Pause () {
        init = false;
        avProMediaPlayer.Pause();
        // Cancelling the timer stops a paused video from reporting completion. Play schedules it
        // again.
        CancelInvoke();
    }

    public void Stop () {
        init = false;
        avProMediaPlayer.Control.Stop();
        avProMediaPlayer.Control.Seek(0f);
        // A stopped video reports no completion either.
        CancelInvoke();
    }

    /// Load a new video file into AVPro
    public void SetVideoURL (string videoUrl, bool autoPlay) {
        avProMediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videoUrl, autoPlay);
        CancelInvoke();
        StopAllCoroutines();
        StartCoroutine(WaitForVideoToLoad());
    }

    void DelayedDuration () {
        // Check seektime of video and Play Status of video to set up invoke duration
        // Doing this makes sure that we are resetting the invoke everytime .play is called
        float duration = ((avProMediaPlayer.Info.GetDurationMs() - avProMediaPlayer.Control.GetCurrentTimeMs()) / 1000f) / avProMediaPlayer.Control.GetPlaybackRate() + 2;
        Debug.Log("<color=green>Calling video complete in </color>" + duration);
        Invoke("OnVideoComplete", duration);
    }

    IEnumerator WaitForVideoToLoad () {
        Debug.Log("<color=green> Is Playing? </color>" + avProMediaPlayer.Control.IsPlaying());
        // Polls every half second. The completion timer is only set once the player reports
        // playing.
        while (!avProMediaPlayer.Control.IsPlaying()) {
            Debug.Log("Waiting for video to load...");
            yield return new WaitForSeconds(.5f);
        }
        DelayedDuration();
    }

    public void SetSpeed (float playbackSpeed) {
        avProMediaPlayer.Control.SetPlaybackRate(playbackSpeed);
        // A pending completion timer is measured again at the new rate.
        if (IsInvoking("OnVideoComplete")) {
            CancelInvoke();
            DelayedDuration();
        }
    }

    // For reversal, avpro must be paused
    public void FrameReverse () {
        StartCoroutine(DoReverse());
    }

    IEnumerator DoReverse () {
        // The step in seconds is 150 divided by the duration in seconds, e.g. 0.25 s for a 600 s
        // video.
        float interval = 150f / (avProMediaPlayer.Info.GetDurationMs() / 1000f);
        if (!IsReversing) {
            avProMediaPlayer.Control.Pause();
            float currentTime = avProMediaPlayer.Control.GetCurrentTimeMs() / 1000f;
            // Steps backward until the reported time reaches zero, then stays paused.
            while (currentTime > 0) {
                avProMediaPlayer.Control.Seek((currentTime - interval) * 1000);
                yield return new WaitForSeconds(.2f); // Give the seek time to finish
                currentTime = avProMediaPlayer.Control.GetCurrentTimeMs() / 1000f;
            }
            avProMediaPlayer.Control.Pause();
        }
    }

    public void StopReverse () {
        // Ends the reverse loop and any load wait before resuming, which schedules completion
        // again.
        StopAllCoroutines();
        Play();
    }

    void OnVideoComplete () {
        if (VideoComplete != null) {
            VideoComplete();
        }
    }
}
