using UnityEngine;
using UnityEngine.UI;

public class WebcamTexture : MonoBehaviour {

    [SerializeField]
    RawImage webcam;

    void Start () {
        // Uses the default camera. Play starts capture, which the RawImage displays.
        WebCamTexture cameraFeed = new WebCamTexture();
        webcam.texture = cameraFeed;
        cameraFeed.Play();
    }
    void Update () {
    }
}
