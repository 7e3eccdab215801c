using UnityEngine;
using UnityEngine.UI;

public class WebcamTexture : MonoBehaviour {

    [SerializeField]
    RawImage webcam;
    WebCamTexture cameraFeed;

    void Start () {
        // Uses the default camera. Play starts capture, which the RawImage displays.
        cameraFeed = new WebCamTexture();
        webcam.texture = cameraFeed;
        cameraFeed.Play();
    }
    void Update () {
    }
    void OnDestroy () {
        // Releases the camera when the scene is unloaded.
        cameraFeed.Stop();
    }
}
