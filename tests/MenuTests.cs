/*
 * Checks the menu side of the game: scene routing through Loading, level selection, the store and
 * shop purchases, the welcome and daily bonuses, dino selection and menu music. The constructor
 * registers a builder for each scene that creates its objects by hand under an inactive root and
 * fills every field the components read. Each load appends the scene name to loaded, which Go
 * clears and returns to show the exact route a click took. Purchases succeed only for products
 * approved first, and GoOnline gives every product a known price before starting online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DinoTrex;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Menu screens, level selection, store, shop, daily bonus, dino selection and their routing.</summary>
public class MenuTests : WorldTest
{
    /// <summary>
    /// Scene names loaded since the last Go, in load order, appended by the loader that Scene
    /// registers.
    /// </summary>
    readonly List<string> loaded = new List<string>();
    /// <summary>
    /// These components belong to the most recently built scene and are overwritten on each
    /// rebuild, so tests read them only after the matching Open or Go.
    /// </summary>
    MenuPageHandler levels;
    StorePage store;
    ShopPage shop;
    DailyBonusPage daily;
    DinoSelectionHandler picker;
    SoundManager sound;
    AudioSource buttonSound;
    GameManager game;

    /// <summary>
    /// Every gameplay scene (city, Egypt, sea) gets the same content: sound plus a GameManager on
    /// an inactive object, whose buttons the routing tests call.
    /// </summary>
    public MenuTests()
    {
        Scene(SceneNames.Loading, root => Add<LoadingHandler>(root));
        Scene(SceneNames.Menu, BuildMenu);
        Scene(SceneNames.DinoSelection, BuildDinoSelection);
        foreach (var name in new[] { SceneNames.CityLevels, SceneNames.EgyptLevels, SceneNames.SeaLevels })
            Scene(name, root => { BuildSound(root); game = Add<GameManager>(root, false); });
    }

    /// <summary>
    /// Read on every use, so it always follows GameDataHandler's current instance.
    /// </summary>
    static GameData Data => GameDataHandler.Instance.GameData;

    [Fact]
    public void ScenesRouteThroughTheLoadingScene()
    {
        StartGame(online: false);
        var sv = StaticVariables.Instance;
        // Each tuple is level, scene and prefab index. Level 10 is a city level with prefab 3,
        // level 2 an Egypt level with prefab 0, and level 21 a sea level with prefab 6. Level 23,
        // past the last level, returns Menu and keeps index 6.
        foreach (var (level, scene, index) in new[] { (10, "City_set", 3), (2, "Egypt_set_Baked", 0), (21, "SeaSet", 6), (23, "Menu", 6) })
        {
            sv.SelectedLevel = level;
            Assert.Equal(scene, sv.ReturnGamePlayScene);
            Assert.Equal(index, sv.LevelPrefabIndex);
        }
        sv.SelectedLevel = 10;
        Open(SceneNames.DinoSelection);
        // Every route passes through Loading first, so the list holds both names in order.
        Assert.Equal(new[] { "Loading", "Menu" }, Go(picker.GoToHome));
        Open(SceneNames.DinoSelection);
        Assert.Equal(new[] { "Loading", "City_set" }, Go(picker.SelectDino));
        // Retry from a paused state must set timeScale back to 1 as it reloads.
        Time.timeScale = 0f;
        Assert.Equal(new[] { "Loading", "City_set" }, Go(game.Retry));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new[] { "Loading", "Menu" }, Go(game.Home));
        // The tutorial-complete button leads to Menu even from a sea level.
        Open(SceneNames.SeaLevels);
        Assert.Equal(new[] { "Loading", "Menu" }, Go(game.TutorialCompleteButtonClick));
    }

    /// <summary>
    /// With UnlockedLevel 4, buttons for levels 1 to 4 are interactable and levels 5 to 22 are not.
    /// Button index 4 is level 5.
    /// </summary>
    [Fact]
    public void UnlockedLevelsCanBePickedAndLockedOnesCannot()
    {
        StartGame(online: false);
        Data.UnlockedLevel = 4;
        Open(SceneNames.Menu);
        Assert.Equal(Enumerable.Range(1, 22).Select(l => l <= 4), levels.LevelButtons.Select(b => b.interactable));
        // Neither the locked button nor a direct OnLevelSelect(5) loads a scene, and SelectedLevel
        // reads 3 afterwards, not 5.
        Assert.Empty(Go(() => EngineHost.Click(levels.LevelButtons[4])));
        Assert.Empty(Go(() => levels.OnLevelSelect(5)));
        Assert.Equal(3, StaticVariables.Instance.SelectedLevel);
        // Button index 3 is level 4: it stores 4 and routes through Loading to DinoSelection.
        Assert.Equal(new[] { "Loading", "DinoSelection" }, Go(() => EngineHost.Click(levels.LevelButtons[3])));
        Assert.Equal(4, StaticVariables.Instance.SelectedLevel);
    }

    /// <summary>
    /// GoOnline prices product i at "$i.99", so the four store products at indexes 6 to 9 show
    /// $6.99 to $9.99.
    /// </summary>
    [Fact]
    public void StorePageShowsPricesAndGreysOutWhatIsOwned()
    {
        GoOnline();
        Open(SceneNames.Menu);
        store.gameObject.SetActive(true);
        Assert.Equal(new[] { "$6.99", "$7.99", "$8.99", "$9.99" },
            new[] { store.NoAdsText, store.UnlockAllLevels, store.UnlockAllDinos, store.UnlockAllDinosAndLevels }.Select(t => t.text));
        // Six flags, 1 for usable: no-ads, all levels, all dinos, both, the level-selection unlock
        // button, and the menu's unlock-dinos object.
        Assert.Equal("111111", StoreButtons());
        store.gameObject.SetActive(false);
        Buy(store.BuyProduct, 6);
        Assert.True(Data.NoadsPurchased);
        Assert.Equal("111111", StoreButtons()); // a hidden page is not called
        store.gameObject.SetActive(true);
        // Reopened, the page refreshes. Before the levels purchase exactly one level button is
        // usable.
        Assert.Single(levels.LevelButtons, b => b.interactable);
        Buy(store.BuyProduct, 7);
        // After product 7 unlocks all levels the flags read 001101. No-ads is owned, the levels
        // buy and level-selection button are greyed, and dinos, the combined pack and the menu
        // dino object remain. Every level button becomes usable.
        Assert.Equal("001101", StoreButtons());
        Assert.All(levels.LevelButtons, b => Assert.True(b.interactable));
        Buy(store.BuyProduct, 8);
        // Product 8 unlocks all dinos, and with levels already owned every flag drops to 0,
        // including the combined pack.
        Assert.Equal("000000", StoreButtons());
    }

    [Fact]
    public void ShopPageShowsPricesSellsCashAndPaysForAVideo()
    {
        GoOnline();
        Open(SceneNames.Menu);
        shop.gameObject.SetActive(true);
        Assert.Equal(Enumerable.Range(0, 6).Select(i => "$" + i + ".99"), shop.PriceTexts.Select(t => t.text));
        // Product 1 brings coins from 0 to 25000. Product 0 is not approved, so three frames later
        // the coins are unchanged.
        Buy(shop.BuyProduct, 1);
        Assert.Equal(25000, StaticVariables.Instance.GetCoins);
        shop.BuyProduct(0); // not approved: the store answers unpaid
        EngineHost.RunFrames(3);
        Assert.Equal(25000, StaticVariables.Instance.GetCoins);
        // The video reward adds 1000: 25000 + 1000 = 26000.
        shop.WatchVideofor1000();
        EngineHost.RunFrames(5);
        Assert.Equal(26000, StaticVariables.Instance.GetCoins);
    }

    [Fact]
    public void WelcomeBonusThenOneDailyClaimADay()
    {
        StartGame(online: false);
        Open(SceneNames.Menu);
        // The welcome page opens about 5 s after the menu (hidden at 4.9, shown at 5.1) and pays
        // 1000. Slot 0 is then the only claimable day and pays 500, so 1000 + 500 = 1500.
        EngineHost.RunSeconds(4.9f);
        Assert.False(daily.WelcomeBonusPage.gameObject.activeSelf);
        EngineHost.RunSeconds(0.2f);
        Assert.True(daily.WelcomeBonusPage.gameObject.activeSelf);
        daily.WelcomeBonusClick();
        Assert.Equal(1000, StaticVariables.Instance.GetCoins);
        Assert.Equal(new[] { "DAY 1", "DAY 2", "DAY 3", "DAY 4", "DAY 5", "DAY 6", "DAY 7+" }, daily.DayText.Select(t => t.text));
        Assert.Equal(new[] { "500", "1000", "1500", "2000", "2500", "3000", "3500" }, daily.DailyBonusPriceText.Select(t => t.text));
        Assert.Equal("1000000", Claimable());
        daily.ClaimButtonClick(0);
        Assert.Equal(1500, StaticVariables.Instance.GetCoins);
        Assert.False(daily.gameObject.activeSelf);
        // Claiming closes the page and stamps DailyBonusTime with the current time as a parseable
        // string.
        Assert.InRange((DateTime.Now - DateTime.Parse(Data.DailyBonusTime)).TotalSeconds, 0, 5);

        // With the stamp moved back a day, the next menu load opens the page with slot 1
        // claimable, its button still scaling in. The welcome page does not return, and slot 1
        // adds 1000 for 2500.
        Data.DailyBonusTime = DateTime.Now.AddDays(-1).ToString();
        Open(SceneNames.Menu);
        Assert.True(daily.gameObject.activeSelf);
        Assert.True(daily.ClaimButtons[1].transform.localScale.x < 0.5f); // scaling in
        Assert.Equal("0100000", Claimable());
        EngineHost.RunSeconds(5.1f);
        Assert.False(daily.WelcomeBonusPage.gameObject.activeSelf);
        Assert.Equal(1f, daily.ClaimButtons[1].transform.localScale.x, 3);
        daily.ClaimButtonClick(1);
        Assert.Equal(2500, StaticVariables.Instance.GetCoins);
    }

    [Fact]
    public void DinoSelectionShowsBuysSharesAndSelects()
    {
        // Dino 3 is preselected with 30000 cash. The board shows name, attack 30, life 300, speed
        // 3, details, cost 10000 and cash, and only Buy shows because dino 3 is not owned.
        GoOnline();
        Data.CashPref = 30000;
        Data.LastSelectedDinosaur = 3;
        StaticVariables.Instance.SelectedLevel = 10;
        Open(SceneNames.DinoSelection);
        Assert.Equal(new[] { "Dino 3", "30", "300", "3", "About dino 3", "10000", "30000" }, Board());
        Assert.Equal("Buy", Shown());
        // Within 4 s the camera settles on view index 2, dino 3's view, to within 0.1 units and 1
        // degree.
        EngineHost.RunSeconds(4f);
        Assert.True(Vector3.Distance(picker.CameraTransform.position, picker.DinoCamPositions[2].position) < 0.1f);
        Assert.True(Quaternion.Angle(picker.CameraTransform.rotation, picker.DinoCamPositions[2].rotation) < 1f);
        // Buying pays the cost, 30000 - 10000 = 20000, and turns Buy into Select.
        picker.Buy();
        Assert.Equal("20000", picker.CashText.text);
        Assert.Equal("Select", Shown());
        // Dino 2 is unlocked by sharing. Moving to it plays the picker's swoosh, and sharing sets
        // DinoUnlockSystem[1] to 1 and reports the share achievement at 100.
        picker.PrevDino();
        Assert.Equal("Share", Shown());
        Assert.True(Swoosh.isPlaying);
        picker.FShareClick();
        EngineHost.RunFrames(5);
        Assert.Equal("Select", Shown());
        Assert.Equal(1, Data.DinoUnlockSystem[1]);
        Assert.Equal(100, PlayGamesPlatform.Instance.AchievementProgress["YOUR_ACHIEVEMENT_ID_SHARE"]);
        // FreeCash adds 500: 20000 + 500 = 20500.
        picker.FreeCash();
        EngineHost.RunFrames(5);
        Assert.Equal("20500", picker.CashText.text);
        // Selecting saves dino 2 as both the selected and last selected dinosaur and routes to
        // level 10's city scene.
        Assert.Equal(new[] { "Loading", "City_set" }, Go(picker.SelectDino));
        Assert.Equal(2, StaticVariables.Instance.SelectedDino);
        Assert.Equal(2, Data.LastSelectedDinosaur);
    }

    [Fact]
    public void MenuAndSelectionPlayTheirMusicAndButtonsTheirSound()
    {
        StartGame(online: false);
        Open(SceneNames.Menu);
        // Menu and selection each put their own clip on the shared BGSource, while the button
        // sound has a separate source.
        Assert.Same(sound.MenuBG, sound.BGSource.clip);
        Assert.True(sound.BGSource.isPlaying);
        Assert.False(buttonSound.isPlaying);
        SoundManager.Instance.PlayButtonSound();
        Assert.True(buttonSound.isPlaying);
        Open(SceneNames.DinoSelection);
        Assert.Same(sound.SelectionBG, sound.BGSource.clip);
        Assert.True(sound.BGSource.isPlaying);
    }

    [Fact] // store page's Awake path: offline, a returning owner's page keeps its authored labels and is greyed from the start
    public void OfflineStorePageOfAnOwnerKeepsItsLabelsAndGreysAll()
    {
        StartGame(online: false);
        Data.NoadsPurchased = true;
        // Both unlocks are made before the menu opens, so offline the page starts greyed and keeps
        // its authored "BUY" labels.
        StaticVariables.Instance.UnlockAllLevels();
        StaticVariables.Instance.UnlockAllDinos();
        Open(SceneNames.Menu);
        store.gameObject.SetActive(true);
        Assert.Equal("BUY", store.UnlockAllDinosAndLevels.text);
        Assert.Equal("000000", StoreButtons());
        Assert.All(levels.LevelButtons, b => Assert.True(b.interactable));
    }

    [Fact] // daily bonus: the same day the page stays closed; from day 6 on slot 5 repeats
    public void DailyBonusStaysClosedTheSameDayAndRepeatsSlotFive()
    {
        StartGame(online: false);
        // WelcomeBonusPopup 1 skips the welcome page. A claim two hours earlier at day count 2
        // keeps the daily page closed and the count unchanged.
        Data.WelcomeBonusPopup = 1;
        Data.DailyBonusDayCount = 2;
        Data.DailyBonusTime = DateTime.Now.AddHours(-2).ToString();
        Open(SceneNames.Menu);
        EngineHost.RunSeconds(5.1f);
        Assert.False(daily.gameObject.activeSelf);
        Assert.Equal(2, Data.DailyBonusDayCount);

        // Day count 5 a day later offers slot 5, worth 3000. Claiming it raises the count to 6,
        // and three days later slot 5 is offered again.
        Data.DailyBonusDayCount = 5;
        Data.DailyBonusTime = DateTime.Now.AddDays(-1).ToString();
        Open(SceneNames.Menu);
        Assert.Equal("0000010", Claimable());
        daily.ClaimButtonClick(5);
        Assert.Equal(3000, StaticVariables.Instance.GetCoins);
        Data.DailyBonusTime = DateTime.Now.AddDays(-3).ToString();
        Open(SceneNames.Menu);
        Assert.Equal("0000010", Claimable());
        Assert.Equal(6, Data.DailyBonusDayCount);
    }

    [Fact] // dino selection: Next/Prev stay within 1-9, too little cash opens the shop page
    public void DinoPickerStaysInRangeAndSendsThePoorToTheShop()
    {
        StartGame(online: false);
        Open(SceneNames.DinoSelection);
        Assert.Equal("Select", Shown());
        // Prev at dino 1 stays on dino 1 and plays no swoosh. Nine Nexts stop at dino 9, even
        // though the details list holds ten entries.
        picker.PrevDino();
        Assert.Equal("Dino 1", picker.DinoNameText.text);
        Assert.False(Swoosh.isPlaying);
        for (int i = 0; i < 9; i++) picker.NextDino();
        Assert.Equal("Dino 9", picker.DinoNameText.text);
        // With no cash, Buy opens the picker's shop page and the dino stays for sale.
        picker.Buy();
        Assert.True(picker.ShopPage.gameObject.activeSelf);
        Buy(picker.ShopPage.gameObject.AddComponent<ShopPage>().BuyProduct, 1); // offline the store never started: nothing is bought
        Assert.Equal(0, StaticVariables.Instance.GetCoins);
        Assert.Equal("Buy", Shown());
    }

    // ---- helpers and the scenes as they hold their objects

    void GoOnline()
    {
        // Product i gets the label "$i.99" and the amount i + 0.99 in USD before the store starts,
        // so price texts are predictable.
        for (int i = 0; i < FirstScene.ProductIDs.Length; i++)
            UnityPurchasing.SetPrice(FirstScene.ProductIDs[i], "$" + i + ".99", i + .99m, "USD");
        StartGame(online: true);
    }

    /// <summary>
    /// The registered loader records the name and builds under an inactive root, so the components'
    /// Awake and OnEnable wait until every field is set. Only then is the root activated.
    /// </summary>
    void Scene(string name, Action<Transform> build) => EngineHost.RegisterScene(name, () =>
    {
        loaded.Add(name);
        var root = new GameObject(name);
        root.SetActive(false);
        build(root.transform);
        root.SetActive(true);
    });

    static void Open(string scene)
    {
        EngineHost.OpenScene(scene);
        // One frame lets the opened scene's start-up code run before the test reads it.
        EngineHost.RunFrames(1);
    }

    /// <summary>
    /// Returns the scenes a click loaded, in order. Three frames are enough here for Loading to
    /// pass on to the target scene.
    /// </summary>
    string[] Go(Action click)
    {
        loaded.Clear();
        click();
        EngineHost.RunFrames(3);
        return loaded.ToArray();
    }

    static void Buy(Action<int> buy, int index)
    {
        // The store completes only products approved beforehand, so each purchase is approved,
        // made and given three frames to finish.
        UnityPurchasing.ApprovePurchase(FirstScene.ProductIDs[index]);
        buy(index);
        EngineHost.RunFrames(3);
    }

    /// <summary>
    /// The sixth digit comes from an object's active state, not from a button's interactable flag.
    /// </summary>
    string StoreButtons() => string.Concat(new[] { store.NoAdsButtom, store.UnlockAllLevelsButton, store.UnlockAllDinosButton,
        store.UnllockAllLevelsAndDinosButton, store.UnlockAllLevelsButtonInLevelSelection }.Select(b => b.interactable ? 1 : 0))
        + (store.UnlockAllDinosButtonInMenu.activeSelf ? 1 : 0);

    /// <summary>
    /// One digit per day slot, seven in all, 1 where the claim button is interactable.
    /// </summary>
    string Claimable() => string.Concat(daily.ClaimButtons.Select(b => b.interactable ? 1 : 0));

    /// <summary>
    /// Board order: name, attack, life, speed, details, cost, cash.
    /// </summary>
    string[] Board() => new[] { picker.DinoNameText, picker.AttackText, picker.LifeText, picker.SpeedText, picker.DinoDetails,
        picker.DinoCostText, picker.CashText }.Select(t => t.text).ToArray();

    /// <summary>
    /// Joins the names of the active action objects, which Obj named Select, Buy, Share and Video.
    /// </summary>
    string Shown() => string.Join(",", new[] { picker.SelectButton, picker.BuyButton, picker.ShareButton, picker.WatchVideoButton }
        .Where(g => g.activeSelf).Select(g => g.name));

    /// <summary>
    /// The only AudioSource on the picker's object, the one added in BuildDinoSelection.
    /// </summary>
    AudioSource Swoosh => picker.GetComponent<AudioSource>();

    void BuildMenu(Transform root)
    {
        // Builds the menu: sound, 22 level buttons, inactive store and shop pages labelled "BUY",
        // the daily page with seven slots, and the inactive welcome page.
        BuildSound(root);
        var page = levels = Add<MenuPageHandler>(root);
        // The lambda parameter level is fresh for each button, so button index i selects level i +
        // 1.
        levels.LevelButtons = Enumerable.Range(1, 22).Select(level =>
        {
            var button = Add<Button>(page.transform);
            button.onClick.AddListener(() => page.OnLevelSelect(level));
            return button;
        }).ToArray();
        store = Add<StorePage>(root, false);
        store.NoAdsText = Label(store.transform, "BUY");
        store.UnlockAllLevels = Label(store.transform, "BUY");
        store.UnlockAllDinos = Label(store.transform, "BUY");
        store.UnlockAllDinosAndLevels = Label(store.transform, "BUY");
        store.NoAdsButtom = Add<Button>(store.transform);
        store.UnlockAllLevelsButton = Add<Button>(store.transform);
        store.UnlockAllDinosButton = Add<Button>(store.transform);
        store.UnllockAllLevelsAndDinosButton = Add<Button>(store.transform);
        // This button sits on the level page, not the store, so store purchases must reach it
        // there.
        store.UnlockAllLevelsButtonInLevelSelection = Add<Button>(page.transform);
        store.UnlockAllDinosButtonInMenu = Obj(root, "UnlockAllDinos");
        shop = Add<ShopPage>(root, false);
        shop.PriceTexts = Enumerable.Range(0, 6).Select(_ => Label(shop.transform, "BUY")).ToArray();
        // DailyBonusPage shares its object with a PageAnimation.
        daily = Add<PageAnimation>(root).gameObject.AddComponent<DailyBonusPage>();
        daily.DailyBonusPriceText = Enumerable.Range(0, 7).Select(_ => Label(daily.transform, "")).ToArray();
        daily.DayText = Enumerable.Range(0, 7).Select(_ => Label(daily.transform, "")).ToArray();
        daily.ClaimButtons = Enumerable.Range(0, 7).Select(_ => Add<Button>(daily.transform)).ToArray();
        daily.WelcomeBonusPage = Add<PageAnimation>(root, false);
    }

    void BuildDinoSelection(Transform root)
    {
        BuildSound(root);
        picker = Add<DinoSelectionHandler>(root);
        picker.ShopPage = Add<PageAnimation>(root, false);
        picker.CameraTransform = Obj(root, "Camera").transform;
        // Nine views, 10 units apart on x and 20 degrees apart in yaw, so settling on the wrong
        // view cannot pass the 0.1-unit and 1-degree check.
        picker.DinoCamPositions = Enumerable.Range(0, 9).Select(i =>
        {
            var view = Obj(root, "View" + i).transform;
            view.position = new Vector3(10 * i, 2, -5);
            view.rotation = Quaternion.Euler(10, 20 * i, 0);
            return view;
        }).ToArray();
        picker.SelectButton = Obj(root, "Select");
        picker.BuyButton = Obj(root, "Buy");
        picker.ShareButton = Obj(root, "Share");
        picker.WatchVideoButton = Obj(root, "Video");
        picker.DinoCostText = Label(root, "");
        picker.DinoNameText = Label(root, "");
        picker.AttackText = Label(root, "");
        picker.LifeText = Label(root, "");
        picker.SpeedText = Label(root, "");
        picker.DinoDetails = Label(root, "");
        picker.CashText = Label(root, "");
        EngineHost.SetField(picker, "audioSource", Source(picker.gameObject, 1));
        var details = ScriptableObject.CreateInstance<DinosaurDetailsObject>();
        // Ten entries with stats scaled from the 1-based number: attack 10 x i, life 100 x i,
        // speed i.
        for (int i = 1; i <= 10; i++)
            details.dinosaurDetails.Add(new DinosuarDetails { DinoName = "Dino " + i, AttackValue = 10 * i, LifeSpanValue = 100 * i, SpeedValue = i, DinoDetails = "About dino " + i });
        EngineHost.SetField(picker, "dinosaurDetailsHolder", details);
    }

    void BuildSound(Transform root)
    {
        sound = Add<SoundManager>(root);
        // Music and ambience clips last 60 s so they keep playing through a test. The complete and
        // fail sounds last 2 s and the button sound 1 s.
        sound.MenuBG = AudioClip.Create("menu", 44100 * 60, 1, 44100, false);
        sound.SelectionBG = AudioClip.Create("selection", 44100 * 60, 1, 44100, false);
        sound.BGSource = Source(sound.gameObject, 60);
        sound.LevelComplete = Source(sound.gameObject, 2);
        sound.LevelFail = Source(sound.gameObject, 2);
        EngineHost.SetField(sound, "ButtonSource", buttonSound = Source(sound.gameObject, 1));
        foreach (var ambience in new[] { "CityThemeAmbience", "EgyptThemeAmbience", "SeaThemeAmbience" })
            EngineHost.SetField(sound, ambience, Source(sound.gameObject, 60));
        EngineHost.SetField(sound, "DesertThemeMusic", AudioClip.Create("desert", 44100 * 60, 1, 44100, false));
    }

    static AudioSource Source(GameObject owner, int seconds)
    {
        var source = owner.AddComponent<AudioSource>();
        // Mono at 44100 samples per second, so the clip holds 44100 x seconds samples.
        source.clip = AudioClip.Create("clip", 44100 * seconds, 1, 44100, false);
        return source;
    }

    static GameObject Obj(Transform parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Names the object after the component type, so Find and Shown can rely on those names.
    /// </summary>
    static T Add<T>(Transform parent, bool active = true) where T : Component => Obj(parent, typeof(T).Name, active).AddComponent<T>();

    static Text Label(Transform parent, string text)
    {
        var label = Add<Text>(parent);
        label.text = text;
        return label;
    }
}
