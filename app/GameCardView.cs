/*
 * Fetches the home and away team logos for a game card and shows them in two RawImages; LoadImage
 * starts one download coroutine per team, and the two run independently.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class GameCardView : MonoBehaviour
{

    public Text HomeTeamText;
    public Text AwayTeamText;
    public Text HomeScore;
    public Text AwayScore;
    public Text GameDateText;
    public string HomeTricode;
    public string AwayTricode;
    public RawImage HomeTeamLogo;
    public RawImage AwayTeamLogo;

    public void LoadImage()
    {
        // HomeTricode and AwayTricode must be set first; each is lowercased into the file name, so
        // "LAL" becomes nba_lal_light.png.
        StartCoroutine(GetHomeImageFromURL("https://resources.teamlogos.example/nba/shared/logos/nba_" + HomeTricode.ToLower() + "_light.png"));
        StartCoroutine(GetAwayImageFromURL("https://resources.teamlogos.example/nba/shared/logos/nba_" + AwayTricode.ToLower() + "_light.png"));
    }


    public IEnumerator GetHomeImageFromURL(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        Texture _texture = www.texture;
        // Clamp stops the logo's edge pixels from repeating across the opposite border when
        // sampled.
        _texture.wrapMode = TextureWrapMode.Clamp;
        HomeTeamLogo.texture = _texture;
    }
    public IEnumerator GetAwayImageFromURL(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        Texture _texture = www.texture;
        _texture.wrapMode = TextureWrapMode.Clamp;
        AwayTeamLogo.texture = _texture;
    }
}
