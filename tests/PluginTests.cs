/*
 * Drives the game's plugin manager through a simulated engine host: each test starts the game
 * online or offline with StartGame, steers the fake ad networks, store and analytics through their
 * static switches (HasFill, GiveReceipt, ApprovePurchase, SetPrice), then asserts on coins,
 * toasts, saved data and scene state. Switches that initialisation must see are set before
 * StartGame. Ad callbacks, purchases and level-end delays finish over later frames, so the tests
 * advance EngineHost before asserting. The builders at the end create inactive objects, fill their
 * inspector fields and only then activate them.
 */
using System.IO;
using System.Linq;
using DinoTrex;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Start-up, settings and the plugin handlers (the offline start is in StartTests).</summary>
public class PluginTests : WorldTest
{
    /// <summary>
    /// These are expression-bodied, so each read fetches the current singleton; after Restart they
    /// point at the new start's instances, not the old ones.
    /// </summary>
    static PluginManager Plugin => PluginManager.Instance;
    static GameData Data => GameDataHandler.Instance.GameData;
    static int Cash => StaticVariables.Instance.GetCoins;

    [Fact]
    public void OnlineStartLoadsSettingsInitialisesEveryPluginAndRestoresNoAds()
    {
        // The receipt exists before start, so store initialisation already reports no-ads as
        // owned; the test expects it restored into the saved list and the NoadsPurchased flag.
        UnityPurchasing.GiveReceipt("no ads id", "receipt");
        StartGame(online: true);
        Assert.True(Plugin.isInternetAvailable);
        Assert.Equal("com.example.othergame", ServerDataHandler.Instance.CommonData.MoreGames);
        Assert.Equal("http://share.example/fb/", ServerDataHandler.Instance.BaseData.Share.FacebookShare);
        Assert.True(CaltaVoAdHandler.Instance.isIntialized && AdmobHandler.Instance.isIntialized && IronSourceHandler.Instance.isInitialized
            && GooglePlayGamesHandler.Instance.isInitialized && UnityAdsHandler.Instance.isIntialized && VungleAdHandler.Instance.isInitialized
            && InappPurchaseHandler.Instance.isIntialized && FacebookHandler.Instance.isInitialized && TrackInstallsHandler.Instance.isInitialized);
        Assert.Equal(new[] { "no ads id" }, Data.PurchasedNonConsumableProducts);
        Assert.True(Data.NoadsPurchased);
        Assert.Equal("BaseScene", SceneManager.GetActiveScene().name);
        Assert.InRange(Plugin.lastShown, 30f, 32f);
        Assert.Equal("http://exit.example/exit_landscape.html", CaltaVoLib.WebViewUrl);
    }

    [Fact]
    public void VideoAndInterstitialAdsPassOverNetworksWithoutAnAdAndToastWhenNoneHasOne()
    {
        // Vungle has no ad for the whole test, so every walk over the ad lists must move past it.
        Vungle.HasFill = false;
        StartGame(online: true);
        Plugin.ShowVideoAd(VungleAdHandler.Instance.RewardedVideoPlacementID, 0); // Vungle has none: Unity plays
        Assert.Null(CaltaVoLib.LastToast);

        Plugin.RequestInterstitial(); // VUNGLE, UNITY passed over: AdMob preloads, not ironSource
        // Two frames let the AdMob preload finish before IsLoaded is checked.
        EngineHost.RunFrames(2);
        Assert.True(AdmobHandler.Instance.interstitial.IsLoaded());
        Assert.False(IronSource.Agent.isInterstitialReady());

        // With Unity also empty, the first interstitial call uses the preloaded AdMob ad and no
        // toast appears; nothing is left for the second call, which toasts.
        Advertisement.HasFill = false;
        Plugin.ShowInterstialAd(0);
        Assert.False(AdmobHandler.Instance.interstitial.IsLoaded());
        Assert.Null(CaltaVoLib.LastToast);

        Plugin.ShowInterstialAd(0);
        Assert.Equal("No Ads Found", CaltaVoLib.LastToast);
    }

    // An ADMOB video entry has no plain video and passes on to the next network.
    [Fact]
    public void AVideoWalkPassesOverAnAdmobEntry()
    {
        Advertisement.HasFill = false;
        StartGame(online: true);
        // ADMOB sits between an empty UNITY and VUNGLE, so the plain-video walk must skip it to
        // reach VUNGLE; the second call finds Vungle's placement used and toasts.
        ServerDataHandler.Instance.BaseData.VideoAds = new() { ADS.UNITY, ADS.ADMOB, ADS.VUNGLE };
        var placement = VungleAdHandler.Instance.RewardedVideoPlacementID;
        Plugin.ShowVideoAd(placement, 0);
        Assert.False(Vungle.isAdvertAvailable(placement)); // played
        Assert.Null(CaltaVoLib.LastToast);
        Plugin.ShowVideoAd(placement, 0);
        Assert.Equal("No Ads Found", CaltaVoLib.LastToast);
    }

    [Fact]
    public void ShopVideoPlaysAdmobWhenTheOthersHaveNoAdAndGrants1000()
    {
        Vungle.HasFill = false;
        Advertisement.HasFill = false;
        IronSource.HasFill = false;
        // Every network except AdMob is empty, so only AdMob can grant the shop reward.
        StartGame(online: true);
        BuildShop().WatchVideofor1000();
        // The reward arrives in a later frame, so the cash is checked only after five frames.
        EngineHost.RunFrames(5);
        Assert.Equal(1000, Cash);
        Assert.Equal("1000 Cash Added Successfully...!", CaltaVoLib.LastToast);
    }

    [Fact]
    public void LevelEndWaitsTheDelayAndShowsAnInterstitialOnlyAfterTheGap()
    {
        Vungle.HasFill = false;
        Advertisement.HasFill = false;
        StartGame(online: true);
        // The preload gives the level-end interstitial an AdMob ad to show.
        Plugin.RequestInterstitial();
        EngineHost.RunFrames(2);

        Plugin.ShowLevelComplete();
        // At 0.9 s the level-end delay has not passed and the ad is still loaded; by 1.1 s it has
        // been shown and lastShown has restarted below one second.
        EngineHost.RunSeconds(0.9f);
        Assert.True(AdmobHandler.Instance.interstitial.IsLoaded());
        EngineHost.RunSeconds(0.2f);
        Assert.False(AdmobHandler.Instance.interstitial.IsLoaded());
        Assert.True(Plugin.lastShown < 1f);

        Plugin.RequestInterstitial();
        EngineHost.RunFrames(2);
        Plugin.ShowLevelFail(); // inside AdToAdDelay: no ad
        EngineHost.RunSeconds(1.2f);
        Assert.True(AdmobHandler.Instance.interstitial.IsLoaded());
        // Both level ends are logged, even though only the first one showed an ad.
        Assert.Equal(new[] { "Level_Completed", "Level_Failed" }, Analytics.Events.Select(e => e.name).Where(n => n.StartsWith("Level")));
    }

    [Fact]
    public void PurchasesGrantOnlyWhenPaidAndNoAdsStopsInterstitials()
    {
        // The price is set before start, so the shop shows the store's price string in its first
        // price text.
        UnityPurchasing.SetPrice("cash pack 10000", "$0.99", 0.99m, "USD");
        StartGame(online: true);
        var shop = BuildShop();
        var store = BuildStore();
        Assert.Equal("$0.99", shop.PriceTexts[0].text);

        shop.BuyProduct(0); // unpaid
        EngineHost.RunFrames(3);
        Assert.Equal(0, Cash);
        // Once approved, the same buy completes, grants 10000 and logs a transaction event with
        // the product id and the amount.
        UnityPurchasing.ApprovePurchase("cash pack 10000");
        shop.BuyProduct(0);
        EngineHost.RunFrames(3);
        Assert.Equal(10000, Cash);
        Assert.Contains(Analytics.Events, e => e.name == "transaction" && (string)e.data["productId"] == "cash pack 10000" && (decimal)e.data["amount"] == 0.99m);

        // Buying index 6 twice checks that no-ads is saved once and that the store disables its
        // button.
        Buy(store, 6);
        Buy(store, 6);
        Assert.True(Data.NoadsPurchased);
        Assert.Equal(new[] { "no ads id" }, Data.PurchasedNonConsumableProducts);
        Assert.False(store.NoAdsButtom.interactable);
        // With no-ads owned, the interstitial call shows nothing, so Vungle's skippable placement
        // stays available.
        Plugin.ShowInterstialAd(0);
        Assert.True(VungleAdHandler.Instance.IsAdAvailable(VungleAdHandler.Instance.SkippableAdPlacementID));
    }

    [Fact]
    public void WalletChangesAreAnnouncedSavedOnPauseAndQuitAndReadBackAtTheNextStart()
    {
        StartGame(online: false);
        int updates = 0;
        // The counter is called for every cashUpdate raised, for adds and deducts alike, so three
        // changes give 3.
        StaticVariables.CashUpdate counter = () => updates++;
        StaticVariables.cashUpdate += counter;
        StaticVariables.Instance.AddCash(100);
        // The toast is read after the first add; AddCash with true and DeductCash leave it
        // unchanged.
        string toast = CaltaVoLib.LastToast;
        StaticVariables.Instance.AddCash(50, true);
        StaticVariables.Instance.DeductCash(30);
        StaticVariables.cashUpdate -= counter;
        Assert.Equal("100 Cash Added Successfully...!", toast);
        Assert.Equal(toast, CaltaVoLib.LastToast);
        Assert.Equal(3, updates);

        // Pausing saves the wallet (100 + 50 − 30 = 120) and pauses Vungle; unpausing resumes it.
        EngineHost.Pause(true);
        Assert.True(Vungle.IsPaused);
        Assert.Equal(120, Saved().CashPref);
        EngineHost.Pause(false);
        Assert.False(Vungle.IsPaused);

        // The restart reads 120 back; deducting 20 and quitting then saves 100.
        Restart(online: false);
        Assert.Equal(120, Cash);
        StaticVariables.Instance.DeductCash(20);
        EngineHost.Quit();
        Assert.Equal(100, Saved().CashPref);
    }

    [Fact]
    public void MoreGamesAndRateUsOpenTheStoreAndPromoCodeAddsItsGift()
    {
        StartGame(online: true);
        // With the package name from start, MoreGames opens its details page; with a studio name
        // it opens a publisher search.
        Plugin.MoreGames();
        Assert.Equal("market://details?id=com.example.othergame", Application.LastOpenedURL);
        ServerDataHandler.Instance.CommonData.MoreGames = "Example Studio";
        Plugin.MoreGames();
        Assert.Equal("market://search?q=pub:Example Studio", Application.LastOpenedURL);
        Plugin.RateUS();
        Assert.Equal("market://details?id=" + Application.identifier, Application.LastOpenedURL);

        Plugin.OnPromoCodeSuccess(100); // its toast, then the cash toast (the device keeps the last)
        Assert.Equal("100 Cash Added Successfully...!", CaltaVoLib.LastToast);
        Assert.Equal(100, Cash);
    }

    // The store's receipts merge into the saved list once, a saved no-ads is kept, the install is sent once.
    [Fact]
    public void RestartKeepsPurchasesWithoutDuplicatesAndTracksTheInstallOnce()
    {
        Directory.CreateDirectory(SaveFolder);
        // The save already lists a product that the store also holds a receipt for.
        File.WriteAllText(SavePath, JsonUtility.ToJson(new GameData { PurchasedNonConsumableProducts = { "unlock all levels" } }));
        UnityPurchasing.GiveReceipt("unlock all levels", "r1");
        UnityPurchasing.GiveReceipt("no ads id", "r2");
        StartGame(online: true);
        // The product that was already saved is not added twice; the new one is appended after it.
        Assert.Equal(new[] { "unlock all levels", "no ads id" }, Data.PurchasedNonConsumableProducts);
        Assert.Single(Analytics.Events, e => e.name == "Install");
        // Quit writes the merged data to the save that the restart reads.
        EngineHost.Quit();

        Restart(online: true); // the store holds no receipt now
        Assert.True(Data.NoadsPurchased);
        Assert.Equal("BaseScene", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain(Analytics.Events, e => e.name == "Install");
    }

    // Offline, no ad, reward or toast; the preload finds an empty list.
    [Fact]
    public void OfflineNoAdRuns()
    {
        StartGame(online: false);
        Plugin.ShowVideoAd("REWARDED", 0);
        Plugin.ShowInterstialAd(0);
        Plugin.ShowRewardedVideoAd(0, "FreeCash");
        Plugin.RequestInterstitial();
        Plugin.ShowLevelComplete();
        // Two seconds outlast the level-end delay, so any ad, reward or toast would have appeared
        // by now.
        EngineHost.RunSeconds(2);
        Assert.Null(CaltaVoLib.LastToast);
        Assert.Equal(0, Cash);
    }

    // An AdMob entry with no ad goes on to the next network; with no network left, a toast and no reward.
    [Fact]
    public void RewardedVideoFallsPastAdmobWithoutAnAdAndToastsWhenNoneHasOne()
    {
        Vungle.HasFill = false;
        Advertisement.HasFill = false;
        // With AdMob also empty, only ironSource can serve the rewarded video.
        GoogleMobileAds.Api.MobileAds.HasFill = false;
        StartGame(online: true);
        Plugin.ShowRewardedVideoAd(0, "FreeCash"); // ironSource, after AdMob fails to load
        EngineHost.RunFrames(6);
        Assert.Equal(500, Cash);
        Assert.Equal("500 Cash Added Successfully...!", CaltaVoLib.LastToast);

        // With ironSource empty too, no network is left: the test expects a toast and the cash to
        // stay at 500.
        IronSource.HasFill = false;
        Plugin.ShowRewardedVideoAd(0, "FreeCash");
        EngineHost.RunFrames(6);
        Assert.Equal("No Ads Found", CaltaVoLib.LastToast);
        Assert.Equal(500, Cash);
    }

    // The grant goes by placement; Resume and DoubleReward need their page, an unknown placement grants nothing.
    [Fact]
    public void RewardsGoByPlacement()
    {
        StartGame(online: true);
        // None of these three placements grants cash: two have no page present and the third is
        // unknown.
        Reward("Resume");
        Reward("DoubleReward");
        Reward("Unknown");
        Assert.Equal(0, Cash);

        var complete = NewObject<LevelComplete>(c => c.RewardText = NewObject<Text>());
        // From a score of 300, completing the level and taking the double reward leaves 600 in the
        // wallet.
        StaticVariables.Instance.Score = 300;
        complete.OnLevelComplete();
        complete.DoubleRewardClick();
        EngineHost.RunFrames(4);
        Assert.Equal(600, Cash);

        // The resume reward grants no cash; it hides the resume page, enables gameplay and
        // restarts the timer at 50 s for a 100 s level.
        var game = BuildResumeScene();
        game.ShowResumePage();
        game.WatchVideoToResume();
        EngineHost.RunFrames(4);
        Assert.False(game._UIHandler.ResumePageCanvas.gameObject.activeSelf);
        Assert.True(game._UIHandler.GameplayCanvas.enabled);
        Assert.True(LevelTimeManager.Instance.StartTimer);
        Assert.Equal(50f, LevelTimeManager.Instance.TargetTime);
        Assert.Equal(600, Cash);
    }

    // Purchases grant by their index in InAppProducts: 7 all levels, 8 all dinos, 9 and 10 both.
    [Fact]
    public void UnlockPurchasesGrantByIndex()
    {
        StartGame(online: true);
        var store = BuildStore();
        // Index 7 unlocks all 22 levels and turns help off, but leaves the dinos locked.
        Buy(store, 7);
        Assert.Equal(22, Data.UnlockedLevel);
        Assert.False(StaticVariables.Instance.IsHelpAvailable);
        Assert.False(GameDataHandler.Instance.CheckAllDinosUnlocked);
        Buy(store, 8);
        Assert.True(GameDataHandler.Instance.CheckAllDinosUnlocked);
        foreach (int both in new[] { 9, 10 })
        {
            // Fresh data before each combined product proves that it alone unlocks both and is the
            // only product saved.
            GameDataHandler.Instance.GameData = new GameData();
            Buy(store, both);
            Assert.True(GameDataHandler.Instance.CheckAllDinosUnlocked);
            Assert.Equal(22, Data.UnlockedLevel);
            Assert.Equal(new[] { FirstScene.ProductIDs[both] }, Data.PurchasedNonConsumableProducts);
        }
        Assert.Equal(0, Cash);
    }

    // ---- builders

    string SavePath => Path.Combine(SaveFolder, "GameData.json");

    /// <summary>
    /// Reads back the save written on pause or quit; File.ReadAllText throws if the file is
    /// missing.
    /// </summary>
    GameData Saved() => JsonUtility.FromJson<GameData>(File.ReadAllText(SavePath));

    void Restart(bool online)
    {
        EngineHost.Reset();
        // persistentDataPath is set again after Reset, so the new start reads the same test save
        // folder.
        Application.persistentDataPath = SaveFolder;
        StartGame(online);
    }

    static void Reward(string placement)
    {
        Plugin.ShowRewardedVideoAd(0, placement);
        // Four frames let the ad play and its reward callback run before the test checks the
        // result.
        EngineHost.RunFrames(4);
    }

    static void Buy(StorePage store, int index)
    {
        // The product is approved first so the buy succeeds; the id comes from
        // FirstScene.ProductIDs at the same index the store buys.
        UnityPurchasing.ApprovePurchase(FirstScene.ProductIDs[index]);
        store.BuyProduct(index);
        EngineHost.RunFrames(3);
    }

    /// <summary>A component on a new object, its inspector fields set before it wakes.</summary>
    static T NewObject<T>(System.Action<T> set = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // The object stays inactive while its fields are set, because Unity runs Awake and
        // OnEnable only on activation, and those must see the fields.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// The shop gets six price texts; only the first is checked.
    /// </summary>
    static ShopPage BuildShop() =>
        NewObject<ShopPage>(s => s.PriceTexts = Enumerable.Range(0, 6).Select(i => NewObject<Text>()).ToArray());

    /// <summary>The menu's store page, with the level-selection buttons and the menu's unlock-dinos button it updates.</summary>
    static StorePage BuildStore()
    {
        // The menu handler with 22 level buttons is created first, since the store updates it when
        // levels unlock.
        NewObject<MenuPageHandler>(m => m.LevelButtons = Enumerable.Range(0, 22).Select(i => NewObject<Button>()).ToArray());
        return NewObject<StorePage>(s =>
        {
            s.NoAdsText = NewObject<Text>();
            s.UnlockAllLevels = NewObject<Text>();
            s.UnlockAllDinos = NewObject<Text>();
            s.UnlockAllDinosAndLevels = NewObject<Text>();
            s.NoAdsButtom = NewObject<Button>();
            s.UnlockAllLevelsButton = NewObject<Button>();
            s.UnlockAllDinosButton = NewObject<Button>();
            s.UnllockAllLevelsAndDinosButton = NewObject<Button>();
            s.UnlockAllLevelsButtonInLevelSelection = NewObject<Button>();
            // The menu's unlock-dinos entry is a bare GameObject rather than a Button.
            s.UnlockAllDinosButtonInMenu = new GameObject("UnlockDinosInMenu");
        });
    }

    /// <summary>
    /// What OnResumeSuccess touches in a gameplay scene at level 1 (100 s). The GameManager is
    /// disabled so that its Start (dino and level set-up, long done when a resume is offered) does not run.
    /// </summary>
    static GameManager BuildResumeScene()
    {
        StaticVariables.Instance.SelectedLevel = 1;
        NewObject<LevelManager>(l => l.LevelDetail = new[] { new LevelDetails { LevelTime = 100 } });
        NewObject<LevelTimeManager>(t => t.TimerText = NewObject<Text>());
        var ui = NewObject<UIHandler>(u =>
        {
            u.GameplayCanvas = NewObject<Canvas>();
            u.ResumePageCanvas = NewObject<PageAnimation>();
            // The resume page starts hidden, so ShowResumePage has to activate it.
            u.ResumePageCanvas.gameObject.SetActive(false);
        });
        return NewObject<GameManager>(g =>
        {
            g._UIHandler = ui;
            // SoundImage is set by name through EngineHost.SetField rather than assigned directly.
            EngineHost.SetField(g, "SoundImage", NewObject<Image>());
            g.enabled = false;
        });
    }
}
