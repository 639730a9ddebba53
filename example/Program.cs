// The start: does the host's part for the game's first scene, as Unity would load it.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public static class FirstScene
{
    /// <summary>
    /// Order matters: Build marks the first six entries (the cash packs) consumable and every later
    /// entry non-consumable, so a new cash pack must go before index 6 or the i &lt; 6 test must
    /// change with it.
    /// </summary>
    public static readonly string[] ProductIDs =
    {
        "cash pack 10000", "cash pack 25000", "cash pack 50000", "cash pack 75000", "cash pack 100000", "cash pack 250000",
        "no ads id", "unlock all levels", "unlock all dinos", "unlock everything", "unlock everything offer"
    };

    /// <summary>The first scene's persistent object, with the inspector values the scene holds.</summary>
    public static GameObject Build(string settingsUrl)
    {
        var go = new GameObject("PluginManager");
        var plugin = go.AddComponent<PluginManager>();
        plugin.NextScene = "BaseScene";
        plugin.CommonDataURL = settingsUrl + "CommonData.json";
        plugin.BaseDataURL = settingsUrl + "BaseData.json";
        go.AddComponent<StaticVariables>();
        go.AddComponent<GameDataHandler>();
        go.AddComponent<ServerDataHandler>();
        go.AddComponent<MainThread>();
        go.AddComponent<CaltaVoLibHandler>();
        go.AddComponent<CaltaVoAdHandler>();
        go.AddComponent<AdmobHandler>().InterstitialAdUnitID = "interstitial";
        // AddComponent returned the new AdmobHandler to set the first field; GetComponent finds
        // that same instance to set the second.
        go.GetComponent<AdmobHandler>().RewardedVideoAdUnitID = "rewarded";
        go.AddComponent<IronSourceHandler>().AppKey = "ironsource";
        go.AddComponent<GooglePlayGamesHandler>();
        go.AddComponent<UnityAdsHandler>().GameID = "unityads";
        var vungle = go.AddComponent<VungleAdHandler>();
        vungle.appID = "vungle";
        vungle.RewardedVideoPlacementID = "REWARDED";
        vungle.SkippableAdPlacementID = "SKIPPABLE";
        var store = go.AddComponent<InappPurchaseHandler>();
        for (int i = 0; i < ProductIDs.Length; i++)
            store.InAppProducts.Add(new InAppProduct { ProductID = ProductIDs[i], ProductType = i < 6 ? ProductType.Consumable : ProductType.NonConsumable });
        go.AddComponent<FacebookHandler>();
        go.AddComponent<TrackInstallsHandler>();
        go.AddComponent<AnalyticsHandler>();
        go.AddComponent<UnityAnalyticsHandler>();
        return go;
    }

    public static string SettingsFolder()
    {
        // Climbs parent folders from the build output until one holds DinoRampage.slnx. If none
        // does, GetDirectoryName reaches null at the drive root and Path.Combine then throws
        // ArgumentNullException.
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "DinoRampage.slnx"))) dir = Path.GetDirectoryName(dir);
        return Path.Combine(dir, "settings");
    }
}

public static class Program
{
    /// <summary>dotnet run --project example [-- --online]: --online serves settings/ on loopback and points HTTP_PROXY at it.</summary>
    public static void Main(string[] args)
    {
        var url = "http://settings.example/";
        if (Array.IndexOf(args, "--online") >= 0)
        {
            var server = new SettingsServer(FirstScene.SettingsFolder());
            server.Start();
            // The proxy is set before Build, so no first-scene component exists yet when it is
            // pointed at the local server.
            Environment.SetEnvironmentVariable("HTTP_PROXY", server.Url);
        }
        FirstScene.Build(url);
        // Steps the engine one frame at a time, at most 3000 frames, and stops early once a scene
        // has become active with a name.
        for (int frame = 0; frame < 3000 && SceneManager.GetActiveScene().name == ""; frame++) EngineHost.RunFrames(1);
        EngineHost.Quit();
        // PluginManager and StaticVariables are read through their static Instance after the loop,
        // so these lines report what the first scene's run left behind.
        Console.WriteLine("path: " + (PluginManager.Instance.isInternetAvailable ? "online" : "offline"));
        Console.WriteLine("scene loaded: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("cash: " + StaticVariables.Instance.GetCoins);
    }
}
