/*
 * Startup and ad-routing singleton that survives scene loads. Start probes connectivity. When
 * online, it runs each plugin's Initialize coroutine one after another, server data first, and
 * each handler reports back through OnPluginInitializationCompleted, which loads BaseScene once
 * every handler's flag is set. When offline, it loads local game data and opens NextScene
 * directly. The Show methods walk the server-supplied priority list for each ad format and fall
 * through to the next network when one has nothing ready, while lastShown spaces out the level-end
 * interstitials.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class PluginManager : MonoBehaviour
{
    /// <summary>
    /// Read by ServerDataHandler.LoadServerData, which fetches CommonData from this URL and
    /// BaseData from BaseDataURL.
    /// </summary>
    public string CommonDataURL;
    public string BaseDataURL;

    /// <summary>
    /// Assigned in Awake; if several instances exist, the last one to awake is the one other
    /// scripts reach.
    /// </summary>
    public static PluginManager Instance;
    public bool isPotraitGame;
    public string NextScene;

    [HideInInspector]
    public float lastShown;

    [HideInInspector]
    public bool isInternetAvailable;

    void Awake()
    {
        Instance = this;

        // Keeps this object, its running coroutines and the fallback counters below alive across
        // SceneManager.LoadScene calls.
        DontDestroyOnLoad(this);
    }

    #region Update method
    // Update is called once per frame
    void Update()
    {
           // Time.deltaTime is scaled, so the count stops while Time.timeScale is 0.
           lastShown += Time.deltaTime;
    }
    #endregion

    #region Sequential Task Coroutine
    /// <summary>
    /// Each yield waits for one handler's Initialize coroutine to finish before the next one
    /// starts. Reaching the end changes no scene; that happens in OnPluginInitializationCompleted
    /// once the handlers report in.
    /// </summary>
    IEnumerator SequentialTasks()
    {
        // Runs first because the ad lists and delays used later are read from the BaseData loaded
        // here.
        yield return StartCoroutine(ServerDataHandler.Instance.LoadServerData());
        yield return StartCoroutine(CaltaVoAdHandler.Instance.Initialize());
        yield return StartCoroutine(AdmobHandler.Instance.Initialize());
        yield return StartCoroutine(IronSourceHandler.Instance.Initialize());
        yield return StartCoroutine(GooglePlayGamesHandler.Instance.Initialize());
        yield return StartCoroutine(UnityAdsHandler.Instance.Initialize());
        yield return StartCoroutine(VungleAdHandler.Instance.Initialize());
        yield return StartCoroutine(InappPurchaseHandler.Instance.Initialize());
        yield return StartCoroutine(FacebookHandler.Instance.Initialize());
        yield return StartCoroutine(TrackInstallsHandler.Instance.Inititialize());
    }
    #endregion

    #region Start Method
    void Start()
    {
        // The callback runs when the probe finishes; the scene then changes either here on the
        // offline path or later in OnPluginInitializationCompleted on the online path.
        StartCoroutine(CheckInternetConnection((isConnected) =>
        {
            isInternetAvailable = isConnected;
            if (isConnected)
            {
                StartCoroutine(SequentialTasks());
            }
            else
            {
                GameDataHandler.Instance.NoInternetLoadGameData();
                // The offline path opens NextScene, whereas the online path opens BaseScene.
                SceneManager.LoadScene(Instance.NextScene);
            }
        }));
    }
    #endregion

    #region CheckInternetConnection
    /// <summary>
    /// Any request error counts as offline. The result goes through the callback because a
    /// coroutine cannot return a value to its caller.
    /// </summary>
    public IEnumerator CheckInternetConnection(System.Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }
    #endregion

    #region Plugin Initialize Completed
    /// <summary>
    /// Each handler calls this once it finishes initializing. Calls made before every flag is true
    /// do nothing, so only the last handler to report triggers the purchase sync and the BaseScene
    /// load; if some flag never becomes true, this method never changes the scene.
    /// </summary>
    public void OnPluginInitializationCompleted()
    {
        if (AdmobHandler.Instance.isIntialized &&
            CaltaVoAdHandler.Instance.isIntialized &&
            (GooglePlayGamesHandler.Instance.isInitialized) &&
            AdmobHandler.Instance.isIntialized &&
            IronSourceHandler.Instance.isInitialized &&
            UnityAdsHandler.Instance.isIntialized &&
            VungleAdHandler.Instance.isInitialized &&
            InappPurchaseHandler.Instance.isIntialized &&
            FacebookHandler.Instance.isInitialized &&
            TrackInstallsHandler.Instance.isInitialized)
        {
            LoadPurchasedProducts();
            RestorePurchases();
            SceneManager.LoadScene("BaseScene");
        }
    }
    #endregion

    #region Load Purchased Products
    /// <summary>
    /// Merges the store-reported non-consumables into the saved list, skipping any id already
    /// present.
    /// </summary>
    void LoadPurchasedProducts()
    {
        foreach (string productID in InappPurchaseHandler.Instance.PurchasedNonConsumableProducts)
        {
            if (!GameDataHandler.Instance.GameData.PurchasedNonConsumableProducts.Contains(productID))
            {
                GameDataHandler.Instance.GameData.PurchasedNonConsumableProducts.Add(productID);
            }
        }
    }
    #endregion

    #region RestorePurchases
    /// <summary>
    /// Must run after LoadPurchasedProducts so that purchases restored from the store can set the
    /// no-ads flag.
    /// </summary>
    void RestorePurchases()
    {
        if(GameDataHandler.Instance.GameData.PurchasedNonConsumableProducts.Contains("no ads id"))
        {
            GameDataHandler.Instance.GameData.NoadsPurchased = true;
        }
    }
    #endregion

    #region video ads
    /// <summary>
    /// Fallback state for the recursive walk below: each network that cannot show moves the index
    /// on by one and recurses until one shows or the list runs out.
    /// </summary>
    int VideoAdIndex;
    int VideoAdsCount;
    /// <summary>
    /// Tries networks in BaseData.VideoAds order, starting at index. For example, with [VUNGLE,
    /// UNITY, ADMOB] and nothing ready, index 0 fails, index 1 fails, index 2 (ADMOB) always moves
    /// on, and index 3 equals Count, so OnNoAdsFound shows a toast. An entry with no case here,
    /// such as IRONSOURCE, ends the walk without an ad or a toast.
    /// </summary>
    public void ShowVideoAd(string placementID, int index)
    {
        if (Instance.isInternetAvailable)
        {
            VideoAdIndex = index;
            VideoAdsCount = ServerDataHandler.Instance.BaseData.VideoAds.Count;

            if (VideoAdIndex < VideoAdsCount)
            {
                switch (ServerDataHandler.Instance.BaseData.VideoAds[VideoAdIndex])
                {
                    case ADS.VUNGLE:
                        if (VungleAdHandler.Instance.IsAdAvailable(placementID))
                        {
                            VungleAdHandler.Instance.ShowAd(placementID);
                        }
                        else
                        {
                            VideoAdIndex++;
                            ShowVideoAd(placementID, VideoAdIndex);
                        }
                        break;
                    case ADS.UNITY:
                        if (UnityAdsHandler.Instance.IsAdReady())
                        {
                            UnityAdsHandler.Instance.ShowVideoAd();
                        }
                        else
                        {
                            VideoAdIndex++;
                            ShowVideoAd(placementID, VideoAdIndex);
                        }
                        break;
                    case ADS.ADMOB:
                        VideoAdIndex++;
                        ShowVideoAd(placementID, VideoAdIndex);
                        break;
                }
            }
            else
            {
                OnNoAdsFound();
            }
        }
    }
    #endregion

    #region interstial ads
    int InterstialAdIndex;
    int InterstialAdsCount;
    public void ShowInterstialAd(int index)
    {
        // This check is skipped entirely once no-ads is owned; the video and rewarded paths stay
        // available.
        if (Instance.isInternetAvailable && !GameDataHandler.Instance.GameData.NoadsPurchased)
        {
            InterstialAdIndex = index;
            InterstialAdsCount = ServerDataHandler.Instance.BaseData.InterstitialAds.Count;
            // For example, with [VUNGLE, UNITY, ADMOB] where only AdMob has loaded, Vungle's
            // skippable placement is unavailable, Unity is not ready, and index 2 shows AdMob. If
            // none has loaded, the index reaches 3 and the toast appears.
            if (InterstialAdIndex < InterstialAdsCount)
            {
                switch (ServerDataHandler.Instance.BaseData.InterstitialAds[InterstialAdIndex])
                {
                    case ADS.VUNGLE:
                        if (VungleAdHandler.Instance.IsAdAvailable(VungleAdHandler.Instance.SkippableAdPlacementID))
                        {
                            VungleAdHandler.Instance.ShowAd(VungleAdHandler.Instance.SkippableAdPlacementID);
                        }
                        else
                        {
                            InterstialAdIndex++;
                            ShowInterstialAd(InterstialAdIndex);
                        }
                        break;
                    case ADS.UNITY:
                        if (UnityAdsHandler.Instance.IsAdReady())
                        {
                            UnityAdsHandler.Instance.ShowVideoAd();
                        }
                        else
                        {
                            InterstialAdIndex++;
                            ShowInterstialAd(InterstialAdIndex);
                        }
                        break;
                    case ADS.ADMOB:
                        // Shows only an interstitial that is already loaded; RequestInterstitial
                        // is what asks AdmobHandler to load one.
                        if (AdmobHandler.Instance.interstitial.IsLoaded())
                        {
                            AdmobHandler.Instance.ShowInterstialAd();
                            
                        }
                        else
                        {
                            InterstialAdIndex++;
                            ShowInterstialAd(InterstialAdIndex);
                        }
                        break;
                    case ADS.IRONSOURCE:
                        if (IronSourceHandler.Instance.IsInterstitialLoaded())
                        {
                            IronSourceHandler.Instance.ShowInterstitial();
                        }
                        else
                        {
                            InterstialAdIndex++;
                            ShowInterstialAd(InterstialAdIndex);
                        }
                        break;
                }
            }
            else
            {
                OnNoAdsFound();
            }
        }
    }
    #endregion

    #region rewarded video ads
    int RewardedVideoAdIndex;
    int RewardedVideoAdsCount;
    /// <summary>
    /// Kept so that MainThreadOnRewardedFinished can grant the reward for this placement when the
    /// network's finish callback arrives later.
    /// </summary>
    string RewardPlacement;
    public void ShowRewardedVideoAd(int index, string placement)
    {
        if (Instance.isInternetAvailable)
        {
            RewardedVideoAdIndex = index;
            RewardPlacement = placement;
            RewardedVideoAdsCount = ServerDataHandler.Instance.BaseData.RewardVideoAds.Count;
            if (RewardedVideoAdIndex < RewardedVideoAdsCount)
            {
                switch (ServerDataHandler.Instance.BaseData.RewardVideoAds[RewardedVideoAdIndex])
                {
                    case ADS.VUNGLE:
                        if (VungleAdHandler.Instance.IsAdAvailable(VungleAdHandler.Instance.RewardedVideoPlacementID))
                        {
                            // Called just before showing, for every network except AdMob; its body
                            // is empty.
                            OnRewardVideoShowing();
                            VungleAdHandler.Instance.ShowAd(VungleAdHandler.Instance.RewardedVideoPlacementID);
                        }
                        else
                        {
                            RewardedVideoAdIndex++;
                            ShowRewardedVideoAd(RewardedVideoAdIndex, placement);
                        }
                        break;
                    case ADS.UNITY:
                        if (UnityAdsHandler.Instance.IsAdReady(UnityAdsHandler.REWARDED_VIDEO))
                        {
                            OnRewardVideoShowing();
                            UnityAdsHandler.Instance.ShowRewardedVideo(UnityAdsHandler.REWARDED_VIDEO);
                        }
                        else
                        {
                            RewardedVideoAdIndex++;
                            ShowRewardedVideoAd(RewardedVideoAdIndex, placement);
                        }
                        break;
                    case ADS.ADMOB:
                        // Here no readiness check or fallback happens for AdMob; the current index
                        // and placement are passed to AdmobHandler.
                        AdmobHandler.Instance.LoadAndShowRewardVideo(RewardedVideoAdIndex, placement);
                        break;
                    case ADS.IRONSOURCE:
                        if (IronSourceHandler.Instance.IsRewardedVideoAvailable())
                        {
                            OnRewardVideoShowing();
                            IronSourceHandler.Instance.ShowRewardedVideo();
                        }
                        else
                        {
                            RewardedVideoAdIndex++;
                            ShowRewardedVideoAd(RewardedVideoAdIndex, placement);
                        }
                        break;
                }
            }
            else
            {
                OnNoAdsFound();
            }
        }
    }

    #endregion

    #region Request Interstitial Ad
    /// <summary>
    /// Unlike the Show methods, this has no connectivity check and no toast. It preloads only for
    /// ADMOB or IRONSOURCE entries and recurses past the others, so with [VUNGLE, UNITY, ADMOB] it
    /// skips twice and requests AdMob at index 2.
    /// </summary>
    public int RequestInterstitialIndex;
    public void RequestInterstitial(int index = 0)
    {
        if (index < ServerDataHandler.Instance.BaseData.InterstitialAds.Count)
        {
            RequestInterstitialIndex = index;
            switch (ServerDataHandler.Instance.BaseData.InterstitialAds[index])
            {
                case ADS.ADMOB:
                    AdmobHandler.Instance.RequestInterstitial(RequestPage.Game_Page);
                    break;
                case ADS.IRONSOURCE:
                    IronSourceHandler.Instance.RequestInterstitial();
                    break;
                default:
                    RequestInterstitialIndex++;
                    RequestInterstitial(RequestInterstitialIndex);
                    break;
            }
        }
    }
    #endregion

    #region no ads found
    public void OnNoAdsFound()
    {
        // Reached by all three Show walks when their index passes the end of the list.
        CaltaVoLibHandler.Instance.ShowToast("No Ads Found");
    }
    #endregion

    #region create default json

    /// <summary>
    /// Builds sample CommonData and BaseData objects and logs them as JSON through JsonUtility,
    /// which shows the shape that the two server URLs are parsed into.
    /// </summary>
    void CreateDefaultServerJSON()
    {
        var commondata = new CommonData();
        commondata.MenuAd = new MenuAd();
        commondata.MenuAd.excludeMenuAds = new List<string>();
        commondata.MenuAd.excludeMenuAds.Add("com.example.truckdriversimulator");
        commondata.MenuAd.excludeMenuAds.Add("com.example.bikerace2018");
        commondata.MenuAd.excludeMenuAds.Add("com.example.hollywoodgangsters");

        commondata.MenuAd.CaltaVoAd = new Caltavo();
        commondata.MenuAd.CaltaVoAd.Portrait_Link = "https://ads.example/main/ads/shark.jpg";
        commondata.MenuAd.CaltaVoAd.Landscape_Link = "https://ads.example/main/ads/shark.jpg";
        commondata.MenuAd.CaltaVoAd.PackageName = "com.example.bikerace2018";

        commondata.Discount = new Discount();
        commondata.Discount.DisCountText = "Get Special discount of flat 50% off";
        commondata.Discount.isAvailable = true;

        commondata.ExitPage = new ExitPage();
        commondata.ExitPage.Landscape_Link = "https://exit.example/exit.html";
        commondata.ExitPage.Portrait_Link = "https://exit.example/exit.html";

        commondata.MoreGames = "com.example.truckdriversimulator";

        commondata.MiniMoreGames = new MiniMoreGames();
        commondata.MiniMoreGames.folderLocation = "https://ads.example/allicons/";
        commondata.MiniMoreGames.miniGamesPkg = new List<string>();
        commondata.MiniMoreGames.miniGamesPkg.Add("com.example.truckdriversimulator");
        commondata.MiniMoreGames.miniGamesPkg.Add("com.example.bikerace2018");
        commondata.MiniMoreGames.miniGamesPkg.Add("com.example.hollywoodgangsters");

        var basedata = new BaseData();
        basedata.MenuAds = new List<ADS>();
        basedata.MenuAds.Add(ADS.ADMOB);
        basedata.MenuAds.Add(ADS.CALTAVO);


        basedata.VideoAds = new List<ADS>();
        basedata.VideoAds.Add(ADS.VUNGLE);
        basedata.VideoAds.Add(ADS.UNITY);
        basedata.VideoAds.Add(ADS.ADMOB);

        basedata.RewardVideoAds = new List<ADS>();
        basedata.RewardVideoAds.Add(ADS.VUNGLE);
        basedata.RewardVideoAds.Add(ADS.UNITY);
        basedata.RewardVideoAds.Add(ADS.ADMOB);

        basedata.InterstitialAds = new List<ADS>();
        basedata.InterstitialAds.Add(ADS.VUNGLE);
        basedata.InterstitialAds.Add(ADS.UNITY);
        basedata.InterstitialAds.Add(ADS.ADMOB);

        basedata.Promo = new Promo();
        basedata.Promo.isEnabled = true;
        basedata.Promo.PromoCode = "SAMBA123";
        basedata.Promo.PromoCoins = 100;

        basedata.RatePopUp = new RatePopUp();
        basedata.RatePopUp.levelNumbers = new List<int>();
        basedata.RatePopUp.levelNumbers.Add(3);
        basedata.RatePopUp.levelNumbers.Add(7);
        basedata.RatePopUp.levelNumbers.Add(10);
        basedata.RatePopUp.message = "Love Little Ganesha - Running Game &#10;  Please Rate us!";
        basedata.RatePopUp.Coins = 100;

         basedata.SharePopUp = new SharePopUp();
         basedata.SharePopUp.levelNumbers = new List<int>();
         basedata.SharePopUp.levelNumbers.Add(5);
         basedata.SharePopUp.levelNumbers.Add(8);
         basedata.SharePopUp.levelNumbers.Add(9);
         basedata.SharePopUp.message = "Love Little Ganesha - Running Game &#10;  Please Share!";
         basedata.SharePopUp.Coins = 100;

        basedata.Share = new Share();
        basedata.Share.FacebookShare = "http://share.example/littleganesha/fb/";
        basedata.Share.TwitterShare = "http://share.example/littleganesha/tw/";
        basedata.Share.WhatsAppShare = "http://share.example/littleganesha/wa/";

        basedata.AdsDelay = new AdsDelay();
        basedata.AdsDelay.AdToAdDelay = 30;
        basedata.AdsDelay.LevelCompletedDelay = 1f;
        basedata.AdsDelay.LevelFailedDelay = 1f;
        

        Debug.Log(JsonUtility.ToJson(commondata));
        Debug.Log(JsonUtility.ToJson(basedata));


    }

    #endregion

    #region rewarded video callback 
    /// <summary>
    /// Defers the reward through MainThread.Call, because Unity objects and scenes should be
    /// touched only from the main thread.
    /// </summary>
    public void onRewardedVideoFinished()
    {
        MainThread.Call(MainThreadOnRewardedFinished);
    }

    /// <summary>
    /// Grants the reward for the last placement set by ShowRewardedVideoAd; a placement with no
    /// case grants nothing. The Resume and DoubleReward rewards are skipped when their singleton is
    /// absent.
    /// </summary>
    public void MainThreadOnRewardedFinished()
    {
        switch(RewardPlacement)
        {
            case "Resume":
                if (DinoTrex.GameManager.Instance)
                {
                    DinoTrex.GameManager.Instance.OnResumeSuccess();
                }
                break;
            case "ShopPack":
                StaticVariables.Instance.AddCash(1000, false);
                break;
            case "DoubleReward":
                if (DinoTrex.LevelComplete.Instance)
                {
                    DinoTrex.LevelComplete.Instance.RewardSuccess();
                }
                break;
            case "FreeCash":
                StaticVariables.Instance.AddCash(500, false);
                break;
        }
    }
    #endregion 

    #region Ad Promotions

    #region Product Purchased
    /// <summary>
    /// Records non-consumables so no-ads can be restored later. It then fires InAppSuccessEvent
    /// with the index of every catalogue entry whose ProductID matches (a repeated id fires more
    /// than once) and reports the purchase to analytics.
    /// </summary>
    public void OnProductPurchased(Product product)
    {
        if(product.definition.type == ProductType.NonConsumable)
        {
            if (GameDataHandler.Instance.GameData != null && !GameDataHandler.Instance.GameData.PurchasedNonConsumableProducts.Contains(product.definition.id))
            {
                GameDataHandler.Instance.GameData.PurchasedNonConsumableProducts.Add(product.definition.id);
            }
        }

        if (StaticVariables.Instance)
        {
            for (int i = 0; i < InappPurchaseHandler.Instance.InAppProducts.Count; i++)
            {
                if (InappPurchaseHandler.Instance.InAppProducts[i].ProductID == product.definition.id)
                {
                    StaticVariables.Instance.InAppSuccessEvent(i);
                }
            }    
        }

        AnalyticsHandler.Instance.TrackPurchase(product);
    }
    #endregion

    #region moregames
    public void MoreGames(string link = null)
    {
        // The link argument is always replaced by the server value.
        link = ServerDataHandler.Instance.CommonData.MoreGames;
        // A value containing a dot is treated as a package id and opens its store page; any other
        // value is treated as a publisher name and opens a store search.
        if (link.Contains("."))
        {
            Application.OpenURL("market://details?id=" + link);
        }
        else
        {
            Application.OpenURL("market://search?q=pub:" + link);
        }
    }


    #endregion

    #region rateus 
    public void RateUS()
    {
        // Opens the store page for this app's own bundle identifier.
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
    #endregion

    #region Ads 
    /// <summary>
    /// Reuses the level-failed timing, so menu ads get the same delay and spacing.
    /// </summary>
    public void ShowMenuAd()
    {
        StartCoroutine(ShowLevelFailedInterstitialAd());
    }

    public void ShowLevelFail()
    {
        AnalyticsHandler.Instance.SetReachedPage(AnalyticsHandler.Page.Level_Failed);
        StartCoroutine(ShowLevelFailedInterstitialAd());
    }

    /// <summary>
    /// Waits LevelFailedDelay, then shows an ad only if more than AdToAdDelay seconds have passed.
    /// With AdToAdDelay 30, lastShown 12 skips the ad, while 31 resets it to 0 and starts the
    /// interstitial walk at index. The timer resets even when no network ends up showing.
    /// </summary>
    IEnumerator ShowLevelFailedInterstitialAd(int index = 0)
    {
        if (Instance.isInternetAvailable)
        {
            yield return new WaitForSeconds(ServerDataHandler.Instance.BaseData.AdsDelay.LevelFailedDelay);
            if (lastShown > ServerDataHandler.Instance.BaseData.AdsDelay.AdToAdDelay)
            {
                lastShown = 0f;
                ShowInterstialAd(index);
            }
        }
    }

    public void ShowLevelComplete()
    {
        AnalyticsHandler.Instance.SetReachedPage(AnalyticsHandler.Page.Level_Completed);
        StartCoroutine(ShowLevelCompletedInterstitialAd());
    }

    /// <summary>
    /// Works like the level-failed path but waits LevelCompletedDelay; both paths share lastShown,
    /// so an ad after a failure also holds back the next completion ad.
    /// </summary>
    public IEnumerator ShowLevelCompletedInterstitialAd(int index = 0)
    {
        if (Instance.isInternetAvailable)
        {
            yield return new WaitForSeconds(ServerDataHandler.Instance.BaseData.AdsDelay.LevelCompletedDelay);
            if (lastShown > ServerDataHandler.Instance.BaseData.AdsDelay.AdToAdDelay)
            {
                lastShown = 0f;
                ShowInterstialAd(index);
            }
        }
    }


    #endregion

    #region rewarded video
    public void OnRewardVideoShowing()
    {
    }

    #endregion

    #region promocode 
    /// <summary>
    /// Shows a confirmation toast and adds the gift amount as cash.
    /// </summary>
    public void OnPromoCodeSuccess(int gift)
    {
        CaltaVoLibHandler.Instance.ShowToast("Promo Code Applied Successfully..!");
        StaticVariables.Instance.AddCash(gift, false);
    }
    #endregion

    #endregion






}
