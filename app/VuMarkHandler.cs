/*
 * Connects Vuforia VuMark detection to the game's GameManager and drives the court visuals,
 * highlight video, sideline ads and analytics calls. Start registers the Vuforia detected and lost
 * callbacks, subscribes to GameManager and UIController events, and hides the video, ad and
 * stanchion objects. Detecting a VuMark whose ID differs from the stored one resets the game data
 * and reports the new prefixed ID. Detecting the same ID again only resumes the video. The shot
 * chart and highlight reveals fade the court material's _Cutoff to 0 before switching content, and
 * the first-detection flags keep each reveal from repeating.
 */
using UnityEngine;
using Vuforia;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections.Generic;

public class VuMarkHandler : MonoBehaviour
{
    //
    // VuMark Calls
    //

	private VuMarkManager mVuMarkManager;

    /// <summary>
    /// Set once the shot chart reveal has started. It is cleared when a different VuMark is
    /// detected, so the reveal runs again for the new marker.
    /// </summary>
    public bool isFirstShotChartDetection = false;
    /// <summary>
    /// Once true, later highlight requests skip the fade and show the player right away.
    /// </summary>
    public bool isFirstVideoHighLightDetection = false;
	public UnityAction<string> VuMarkDetectedID = null;
    public MeshRenderer BasketBallCourtMesh;
    public Texture MainCourtTexture;
    public SpriteRenderer VuMarkTexture;
    public GameObject VideoPlayerObject;
    /// <summary>
    /// Both arrays are indexed at 0 and 1 throughout, so each needs at least two elements.
    /// </summary>
    public MeshRenderer[] SideLineAds;
    public MeshRenderer[] Stanchions;

    public AnalyticsHandler analyticsHandler;


void Start()
{
    // Kept in a field so OnDestroy can unregister the same callbacks.
    mVuMarkManager = TrackerManager.Instance.GetStateManager().GetVuMarkManager();

    // Register callbacks
    mVuMarkManager.RegisterVuMarkDetectedCallback(OnVuMarkDetected);

    mVuMarkManager.RegisterVuMarkLostCallback(OnVuMarkLost);

    GameManager.Instance.OnLoadShotChart += CheckForShotAnimation;
    GameManager.Instance.OnShowVuMarkAnimation += ShowVuMarkAnimation;
    GameManager.Instance.OnLoadVideoHighlights += PlayVideoHighlights;
    GameManager.Instance.OnStopVideoHighlights += StopVideoHighlights;
    UIController.Instance.OnSubmitShotsData += SubmitShotData;

    // These stay hidden until a shot chart or highlight reveal turns them on.
    VideoPlayerObject.SetActive(false);
    SideLineAds[0].gameObject.SetActive(false);
    SideLineAds[1].gameObject.SetActive(false);
    Stanchions[0].gameObject.SetActive(false);
    Stanchions[1].gameObject.SetActive(false);
}


void OnDestroy()
{
    // Stops Vuforia from calling into this component after it is destroyed.
    mVuMarkManager.UnregisterVuMarkDetectedCallback(OnVuMarkDetected);
    mVuMarkManager.UnregisterVuMarkLostCallback(OnVuMarkLost);
}


    void Update() {
        // CheckForShotAnimation is polled every in-game frame. Its own flag limits the reveal to
        // once per marker.
        if(GameManager.Instance.GAME_STATE == GameManager.GameState.Ingame ) {
            CheckForShotAnimation();
        }
    }

    public void OnVuMarkDetected(VuMarkTarget target)
    {
        if(GameManager.Instance != null)
        {
            // A fixed "156" prefix goes before the instance ID. A numeric ID of 42, for example,
            // becomes "15642".
            string vumarkID = "156" + GetVuMarkString(target);

            // currentVuMarkID is stored without the prefix, so the prefix is added here too.
            // Seeing the marker that was just lost again resumes playback and skips the reset.
            if(vumarkID == "156" + GameManager.Instance.currentVuMarkID)
            {
                if(VideoPlayerObject.activeSelf)
                {
                    VideoPlayerController.Instance.avproWrapper.Play();
                     
                }
                return;
            }
            
            if(VideoPlayerObject.activeSelf)
            {
                VideoPlayerObject.SetActive(false);
            }
            
            // Clearing this flag lets the shot chart reveal run again for the new marker.
            isFirstShotChartDetection = false;
            GameManager.Instance.StopRefreshTimer();
            DataDispatcher.Instance.ResetAllData();
            // Locks the shared list while it is cleared.
            lock (GameManager.Instance.vuMarkIdList) GameManager.Instance.vuMarkIdList.Clear();
            GameManager.Instance.VuMarkDetected(vumarkID);

            // The player was deactivated above, so this branch runs only if one of the calls in
            // between turned it back on.
            if(VideoPlayerObject.activeSelf)
            {
                VideoPlayerController.Instance.PlayVideo();
            }
        }
    }

    public void OnVuMarkLost(VuMarkTarget target)
{
    Debug.Log("Lost VuMark: " + GetVuMarkString(target));

    // The ID is not stored during Pregame, so a marker seen again in that state is handled as a
    // new detection.
    if (GameManager.Instance.GAME_STATE != GameManager.GameState.Pregame)
    {
        GameManager.Instance.currentVuMarkID = GetVuMarkString(target);
    }

    // Pause video on lost (if playing)
    if (VideoPlayerObject.activeSelf)
    {
        // Paused rather than stopped, so seeing the same marker again can resume it through Play.
        VideoPlayerController.Instance.PauseVideo();
    }
}

    /// <summary>
    /// Runs when the _Cutoff fade in CheckForShotAnimation completes.
    /// </summary>
    void SwitchTexture() {
        BasketBallCourtMesh.material.mainTexture = MainCourtTexture;

        //fetch ad images
        StartCoroutine(GetAd1ImageFromURL(GameManager.Instance.SIDELINE_ADS + "sidelinead1.jpg"));
        // SIDELINE_ADS is used as a base URL with fixed file names appended. The ads are shown
        // before the downloads finish, and each texture is swapped in when its coroutine
        // completes.
        StartCoroutine(GetAd2ImageFromURL(GameManager.Instance.SIDELINE_ADS + "sidelinead2.jpg"));

        SideLineAds[0].gameObject.SetActive(true);
        SideLineAds[1].gameObject.SetActive(true);
        Stanchions[0].gameObject.SetActive(true);
        Stanchions[1].gameObject.SetActive(true);
    }

    void ShowVideoTexture() {
        BasketBallCourtMesh.material.mainTexture = MainCourtTexture;
        VideoPlayerObject.SetActive(true);
        VideoPlayerController.Instance.PlayVideo();
    }

    /// <summary>
    /// Fades the sprite to transparent over 0.5 s, twice, for about 1 s in total. Then it raises
    /// OnShowOptionButtons, if anything is subscribed.
    /// </summary>
    void ShowVuMarkAnimation() {
        //Blinking animation
        VuMarkTexture.DOFade(0f, 0.5f)
            .SetLoops(2)
            .SetEase(Ease.InOutSine)
            .OnComplete(()=> {
                if(GameManager.Instance.OnShowOptionButtons != null) {
                    GameManager.Instance.OnShowOptionButtons();
                }
            });
    }

    string GetVuMarkDataType(VuMarkTarget vumark)
    {
        switch (vumark.InstanceId.DataType)
        {
            case InstanceIdType.BYTES: return "Bytes";
            case InstanceIdType.STRING: return "String";
            case InstanceIdType.NUMERIC: return "Numeric";
            default: break;
        }
        return string.Empty;
    }

    /// <summary>
    /// Bytes IDs are returned as hex. An unhandled type gives an empty string, which leaves only
    /// the "156" prefix in OnVuMarkDetected.
    /// </summary>
    string GetVuMarkString(VuMarkTarget vumark)
    {
        switch (vumark.InstanceId.DataType)
        {
            case InstanceIdType.BYTES: return vumark.InstanceId.HexStringValue;
            case InstanceIdType.STRING: return vumark.InstanceId.StringValue;
            case InstanceIdType.NUMERIC: return vumark.InstanceId.NumericValue.ToString();
            default: break;
        }
        return string.Empty;
    }

    /// <summary>
    /// Copies the instance image into an RGBA32 texture without mipmaps, uploads it with Apply, and
    /// wraps it in a sprite that covers the whole texture with a centred pivot.
    /// </summary>
    Sprite GetVuMarkImage(VuMarkTarget vumark)
    {
        Vuforia.Image vuMarkImage = vumark.InstanceImage;
        if (vuMarkImage == null)
        {
            Debug.Log( "VuMark Instance Image is null.");
            return null;
        }

        Texture2D vuMarkTexture = new Texture2D(vuMarkImage.Width, vuMarkImage.Height, TextureFormat.RGBA32, false);
        vuMarkTexture.wrapMode = TextureWrapMode.Clamp;
        vuMarkImage.CopyToTexture(vuMarkTexture);
        vuMarkTexture.Apply();

        Rect rec = new Rect(0, 0, vuMarkTexture.width, vuMarkTexture.height);

        Sprite vuMarkSprite = Sprite.Create(vuMarkTexture, rec, new Vector2(0.5f, 0.5f));

        return vuMarkSprite;
    }

    void CheckForShotAnimation() {

        // Analytics are submitted once per reveal, because the flag is set in the same step.
        if(!GameManager.Instance.isThreadAlive() && (!isFirstShotChartDetection)) {
            BasketBallCourtMesh.material.DOFloat(0f, "_Cutoff", 2f).OnComplete(SwitchTexture);

            analyticsHandler.SubmitMarkerData(GameManager.Instance.GAME_ID, GameManager.Instance.GAME_STATE);
            analyticsHandler.SubmitGameIdData(GameManager.Instance.GAME_ID);
            isFirstShotChartDetection = true;
        }
    }

    /// <summary>
    /// The first request fades the court and then shows the video. Later requests show the player
    /// directly.
    /// </summary>
    void PlayVideoHighlights() {
        if(!isFirstVideoHighLightDetection) {
            BasketBallCourtMesh.material.DOFloat(0f, "_Cutoff", 2f).OnComplete(ShowVideoTexture);
            isFirstVideoHighLightDetection = true;
        } else {
            VideoPlayerObject.SetActive(true);
            VideoPlayerController.Instance.PlayVideo();
        }
        
    }

    void StopVideoHighlights() {
        if(VideoPlayerController.Instance != null) {
            VideoPlayerController.Instance.StopVideo();
        }
        // The court fades back in over 2 s, while the player is hidden at once.
        BasketBallCourtMesh.material.DOFloat(1f, "_Cutoff", 2f);
        VideoPlayerObject.SetActive(false);
    }

     IEnumerator GetAd1ImageFromURL(string url) {
        WWW www = new WWW(url);
        // Yielding a WWW suspends the coroutine until the download finishes. Clamp stops the image
        // from repeating at its edges.
        yield return www;
        Texture _texture = www.texture;

        _texture.wrapMode = TextureWrapMode.Clamp;

        SideLineAds[0].material.mainTexture = _texture;
     }

     IEnumerator GetAd2ImageFromURL(string url) {
        WWW www = new WWW(url);
        yield return www;
        Texture _texture = www.texture;

        _texture.wrapMode = TextureWrapMode.Clamp;

        SideLineAds[1].material.mainTexture = _texture;
     }

     /// <summary>
     /// Forwards the game ID raised by UIController to the analytics handler.
     /// </summary>
     void SubmitShotData(string gameID) {
        analyticsHandler.SubmitShotTapped(gameID);
     }
}
