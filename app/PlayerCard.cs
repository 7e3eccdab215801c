/*
 * Fills a 3D player card with the player, the play and an optional prize for a given shot ID,
 * reading the lookup dictionaries held by DataDispatcher. LoadPlayerData fades out the card last
 * shown through GameManager and records this one as current. It then starts coroutines that
 * download the player photo and prize image, and fades this card's info canvas in. Update turns
 * that canvas around the vertical axis once it is nearly opaque.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class PlayerCard : MonoBehaviour
{

    public bool isAnimate;
    [Header("Player UI Card")]
    public Text PlayDescriptionText;
    public Text PlayClockText;
    public RawImage PlayerUIImage;
    public Text PlayerFirstName;
    public Text PlayerLastName;
    public Text PlayerNumber;
    public Text PlayerTeamName;
    public Image TeamBottomColor;
    public Image TeamTopColor;
    public Image PlayerBubbleBGColor;
    public Text PlayerBubbleNumberText;
    public GameObject PlayerInfoCanvas;
    public GameObject PrizeButton;

    public float rotateSpeed = 50f;

    private Player _cardPlayer;
    private Texture2D _texture;
    private CanvasGroup _playerInfoCanvasCG;

    /// <summary>
    /// Start subscribes GoToPrizeURL, and the prize button's click listener invokes this with the
    /// prize value for the shot.
    /// </summary>
    private UnityEngine.Events.UnityAction<string> OpenPrizeURL;

    // Use this for initialization
    void Start()
    {
        // PlayerInfoCanvas must carry a CanvasGroup; Update and other cards' LoadPlayerData read
        // this field, so Start has to run before either.
        _playerInfoCanvasCG = PlayerInfoCanvas.GetComponent<CanvasGroup>();

        OpenPrizeURL += GoToPrizeURL;

        PrizeButton.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (_playerInfoCanvasCG.alpha >= 0.9f)
        {
            // Spins at rotateSpeed degrees per second, and only while the canvas is nearly faded
            // in. A card fading out stops turning.
            PlayerInfoCanvas.transform.Rotate(Vector3.up * Time.deltaTime * rotateSpeed);
        }
    }

    public IEnumerator GetImageFromURL(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        _texture = www.texture;
        _texture.wrapMode = TextureWrapMode.Clamp;
        PlayerUIImage.texture = _texture;
    }

    public void LoadPlayerData(string shotID)
    {
        PrizeButton.SetActive(false);

        // Drops the button to 30% opacity in 0.1 s so it starts dim whether or not a prize is
        // found.
        PrizeButton.GetComponent<RawImage>().DOFade(0.3f, 0.1f);


        if (DataDispatcher.Instance.prizeDictionary.Count > 0 && DataDispatcher.Instance.prizeDictionary.ContainsKey(shotID))
        {
            PrizeButton.name = DataDispatcher.Instance.prizeDictionary[shotID];
            StartCoroutine(GetPrizeImageFromURL(GameManager.Instance.PRIZEIMAGE_URL,PrizeButton));
            // Fades to full opacity over 1 s and repeats 15 times, so the button pulses for about
            // 15 s.
            PrizeButton.GetComponent<RawImage>().DOFade(1f, 1f).SetEase(Ease.InOutCirc).SetLoops(15);
            PrizeButton.GetComponent<Button>().onClick.AddListener(delegate{
                if (OpenPrizeURL != null)
                {
                    OpenPrizeURL(DataDispatcher.Instance.prizeDictionary[shotID]);
                }
            });

            PrizeButton.SetActive(true);
        }

        // The previous current card must exist and have run Start; its canvas fades out over 0.3 s
        // before this card takes its place.
        GameManager.Instance.lastShotIdGameObject.GetComponent<PlayerCard>().isAnimate = false;
        GameManager.Instance.lastShotIdGameObject.GetComponent<PlayerCard>()._playerInfoCanvasCG.DOFade(0f, 0.3f);
        isAnimate = true;
        GameManager.Instance.lastShotIdGameObject = this.gameObject;

        // Each lookup throws KeyNotFoundException if shotID or its player ID is absent.
        string playerID= DataDispatcher.Instance.shotIdPlayerIdDictionary[shotID];
        _cardPlayer = DataDispatcher.Instance.playerIdPlayerDictionary[playerID];

        StartCoroutine(GetImageFromURL(_cardPlayer.ImageURl));
        string[] nameSplits = _cardPlayer.Name.Split(' ');
        PlayerFirstName.text = nameSplits[0];
        // Only the first two space-separated words are used: "A B C" gives A and B, and a one-word
        // name leaves the last name empty.
        PlayerLastName.text = nameSplits.Length > 1 ? nameSplits[1] : string.Empty;
        PlayerNumber.text = _cardPlayer.Number;
        PlayerTeamName.text = _cardPlayer.TeamName.ToUpper();
        TeamBottomColor.color= HexToColor(_cardPlayer.TeamColor);
        TeamTopColor.color = HexToColor(_cardPlayer.TeamColor);
        PlayerBubbleBGColor.color = HexToColor(_cardPlayer.TeamColor);
        PlayerBubbleNumberText.text = _cardPlayer.Number;

        string tempDescription= DataDispatcher.Instance.shotIdShotDictionary[shotID].Description;

        // Keeps the text after the last ']'; with none, LastIndexOf gives -1, so the whole
        // description is kept, e.g. "[X 10-8] Jump shot" gives " Jump shot".
        PlayDescriptionText.text = tempDescription.Substring(tempDescription.LastIndexOf("]")+1);
        PlayClockText.text = "Clock : " + DataDispatcher.Instance.shotIdShotDictionary[shotID].Clock;

        _playerInfoCanvasCG.DOFade(1f, 1f);
    }

    private Color HexToColor(string hex)
    {
        // Drops the first character and reads three two-digit hex pairs at full alpha, so
        // "#1D428A" gives r 29, g 66, b 138.
        string trimmedHex = hex.Substring(1, hex.Length - 1);

        byte a = 255;
        byte r = byte.Parse(trimmedHex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(trimmedHex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(trimmedHex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

        return new Color32(r, g, b, a);
    }
    private void GoToPrizeURL(string id)
    {
        Application.OpenURL("http://redirect.prizelink.example/1/871021");
    }

    public IEnumerator GetPrizeImageFromURL(string url, GameObject g)
    {
        WWW www = new WWW(url);
        yield return www;
        _texture = www.texture;
        _texture.wrapMode = TextureWrapMode.Clamp;
        g.GetComponent<RawImage>().texture = _texture;
    }

}
