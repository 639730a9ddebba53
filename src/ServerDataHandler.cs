/*
 * Holds the two server configuration objects and fetches them as JSON. LoadServerData requests
 * CommonDataURL and then BaseDataURL from PluginManager, replacing each object only when its
 * request succeeds, so a failed fetch keeps whatever was serialized on this component. The
 * serializable classes below are the shapes JsonUtility reads, so their field names must match the
 * JSON keys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CommonData
{
    public MenuAd MenuAd;
    public Discount Discount;
    public ExitPage ExitPage;
    public string MoreGames;
    public MiniMoreGames MiniMoreGames;
}

[System.Serializable]
public class BaseData
{
    public List<ADS> MenuAds;                   // Specify the order in which the MenuAds should be played.
    public List<ADS> VideoAds;                  // Specify the order in which the VideoAds should be played.
    public List<ADS> RewardVideoAds;            // Specify the order in which the RewardVideoAds should be played.
    public List<ADS> InterstitialAds;           // Specify the order in which the InterstitialAds should be played.

    public Promo Promo;             
    public Share Share;
    public RatePopUp RatePopUp;
    public SharePopUp SharePopUp;
    public AdsDelay AdsDelay;
}



public class ServerDataHandler : MonoBehaviour
{
    public CommonData CommonData;
    public BaseData BaseData;

    /// <summary>
    /// Assigned in Awake, so it is available before PluginManager.Start begins SequentialTasks.
    /// </summary>
    public static ServerDataHandler Instance;

    // Start is called before the first frame update
    void Start()
    {
      
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Runs first in PluginManager.SequentialTasks, and it needs PluginManager.Instance to be set
    /// before it starts.
    /// </summary>
    public IEnumerator LoadServerData()
    {
        WWW www = new WWW(PluginManager.Instance.CommonDataURL);
        yield return www;

        if(www.error == null)
        {
            CommonData = JsonUtility.FromJson<CommonData>(www.text);
        }

        www = new WWW(PluginManager.Instance.BaseDataURL);
        yield return www;

        if (www.error == null)
        {
            BaseData = JsonUtility.FromJson<BaseData>(www.text);
        }

        // Waits one more frame before starting the web view and seeding the ad timer.
        yield return null;
        CaltaVoLibHandler.Instance.LoadWebView();
        // Seeding lastShown with AdToAdDelay lets the first level-end interstitial pass the
        // spacing check straight away.
        PluginManager.Instance.lastShown = BaseData.AdsDelay.AdToAdDelay;



    }
}

/// <summary>
/// Network identifiers used in BaseData's priority lists. JsonUtility stores enums by their integer
/// value, so reordering these members changes how existing JSON is read.
/// </summary>
public enum ADS { ADMOB, CALTAVO, VUNGLE, UNITY, IRONSOURCE }

[System.Serializable]
public class MenuAd
{
    public List<string> excludeMenuAds;
    public Caltavo CaltaVoAd;
}

[System.Serializable]
public class Caltavo
{
    public string Portrait_Link;
    public string Landscape_Link;
    public string PackageName;
}

[System.Serializable]
public class Discount
{
    public string DisCountText;
    public bool isAvailable;
}

[System.Serializable]
public class ExitPage
{
    public string Landscape_Link;
    public string Portrait_Link;
}

[System.Serializable]
public class MiniMoreGames
{
    public string folderLocation;
    public List<string> miniGamesPkg;
}

[System.Serializable]
public class Promo
{
    public bool isEnabled;
    public string PromoCode;
    public int PromoCoins;
}

[System.Serializable]
public class Share
{
    public string FacebookShare;
    public string TwitterShare;
    public string WhatsAppShare;
}

[System.Serializable]
public class RatePopUp
{
    public List<int> levelNumbers;
    public string message;
    public int Coins;
}

[System.Serializable]
public class SharePopUp
{
    public List<int> levelNumbers;
    public string message;
    public int Coins;
}

[System.Serializable]
public class AdsDelay
{
    public float AdToAdDelay;           // Seconds between level-end interstitials, compared with PluginManager.lastShown.
    /// <summary>
    /// Seconds to wait after a level ends before the spacing check runs.
    /// </summary>
    public float LevelCompletedDelay;
    public float LevelFailedDelay;
}
