using UnityEngine;
using Vuforia;
using UnityEngine.Video;
using UnityEngine.UI;
using System.Xml;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// Single scene-wide instance reached through Instance; it plays the game's highlight video through
/// the AVPro wrapper.
/// </summary>
public class VideoPlayerController : MonoBehaviour
{

    public static VideoPlayerController Instance = null;
    public AVProWrapper avproWrapper;
    public GameObject AVProObject;
    public GameObject UnityPlayerObject;
    public VideoPlayer UnityVideoPlayer;
    public bool isLoading;

    public Text ErrorText;


    void Awake()
    {
        //Check if instance already exists
        if (Instance == null)

            //if not, set instance to this
            Instance = this;

        //If instance already exists and it's not this:
        else
            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a VideoPlayerController.
            DestroyObject(gameObject);

        UnityVideoPlayer.errorReceived += OnErrorReceived;

        // Both players start hidden. PlayVideo only ever activates the AVPro object.
        UnityPlayerObject.SetActive(false);
        AVProObject.SetActive(false);

    }

    public void PlayVideo()
    {

        // The loading flag is cleared before the lookup, so it is false even when the lookup
        // fails.
        UIController.Instance.isLoading = false;

        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the document's DTD and external entities are not fetched while
            // loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(GameManager.Instance.GAMESTATE_URL + GameManager.Instance.GAME_ID);
            // The response must contain a Boxscore/NBAId element. If it is missing,
            // SelectSingleNode returns null and the catch below handles it.
            string nbaID = xmlDoc.SelectSingleNode("Boxscore/NBAId").InnerText;

            AVProObject.SetActive(true);
            // The clip name is the looked-up id plus ".mp4". For example, id "42" gives
            // VIDEO_HIGHLIGHTS_URL + "42.mp4".
            avproWrapper.SetVideoURL(GameManager.Instance.VIDEO_HIGHLIGHTS_URL + nbaID + ".mp4", true);
            avproWrapper.Play();
        }
        catch
        {
            // Any failure only logs, so no video starts and the AVPro object stays as it was.
            Debug.Log("Error obtaining NBA game ID");
        }
    }

    void OnErrorReceived(VideoPlayer source, string message)
    {
        ErrorText.text = "Video cannot be played.Please try again later.";
    }

    public void StopVideo()
    {
        if (avproWrapper != null)
        {
            avproWrapper.Stop();
        }
    }
    public void PauseVideo()
    {
        avproWrapper.Pause();
    }
}
