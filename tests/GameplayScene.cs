// What a gameplay scene holds (managers, HUD, pages, cameras, help, pools, dinos, enemies and the levels' data), built as
// the scene would be, on top of the persistent first scene; Play loads a level the way the menu does.
using DinoTrex;
using DinoTrex.AI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static DinoTrex.LevelManager;

/// <summary>
/// The test files import it with using static. Build puts the scene together in code for all three
/// level scene names, and the prefab and object helpers give the tests their enemies, cars, people
/// and buildings.
/// </summary>
public static class GameplayScene
{
    /// <summary>
    /// Values for SelectedDino, counted from 1. In the tests SmallDino gives the first Dinos entry
    /// (40 health, no gun) and BigDino the dino with every permission.
    /// </summary>
    public const int SmallDino = 1, GunDino = 2, BigDino = 3;

    /// <summary>Selects the level and dino, loads the level's scene through the Loading scene and runs its first frame.</summary>
    public static void Play(int level, int dino = BigDino, bool tutorial = false)
    {
        GameDataHandler.Instance.GameData.HelpValue = tutorial ? 0 : 1;
        // A static field, so it is reset here; otherwise a value left by an earlier test would
        // carry into this one.
        StaticVariables.HelpCount = 0;
        StaticVariables.Instance.SelectedLevel = level;
        StaticVariables.Instance.SelectedDino = dino;
        // Each registration ties a scene name to a callback that fills the scene. All three level
        // scenes share Build, which reads the active scene's name to pick its content.
        EngineHost.RegisterScene(SceneNames.Loading, () => new GameObject("Loading").AddComponent<LoadingHandler>());
        foreach (var name in new[] { SceneNames.CityLevels, SceneNames.EgyptLevels, SceneNames.SeaLevels }) EngineHost.RegisterScene(name, Build);
        // Set after the selection above, so the Loading scene goes on to the scene for the chosen
        // level.
        StaticVariables.NextSceneToLoad = StaticVariables.Instance.ReturnGamePlayScene;
        SceneManager.LoadScene(SceneNames.Loading);
        Frames(3);
    }

    /// <summary>The mission page's start button, then the given seconds of play.</summary>
    public static void Start(float seconds = 0)
    {
        MissionPanal.Instance.StartButtonClick();
        Run(seconds);
    }

    /// <summary>Holds the joystick forward until the condition holds (at most 10 s), then lets go.</summary>
    public static void Walk(System.Func<bool> until)
    {
        EngineHost.SetVirtualAxis("Vertical", 1);
        // The condition is checked before each frame, so one that already holds moves nothing. The
        // loop stops after 500 frames.
        for (int i = 0; i < 500 && !until(); i++) Frames(1);
        EngineHost.SetVirtualAxis("Vertical", 0);
    }

    /// <summary>Stands the target on the ground where the crosshair's ray is 1 unit high, presses the shoot button, lets the bullet fly.</summary>
    public static void Shoot(GameObject target)
    {
        // The ray through the centre of the screen is the crosshair. A distance of (origin.y - 1)
        // / -direction.y reaches y = 1: with origin y 16 and direction y -0.25 that is 60, and 16
        // - 60 * 0.25 = 1. This needs the ray to point downwards.
        var ray = CameraController.Instance.Cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.5f));
        var p = ray.GetPoint((ray.origin.y - 1) / -ray.direction.y);
        // The target stands on the ground under that point, so a box from y 0 that is over 1 unit
        // high is crossed there.
        target.transform.position = new Vector3(p.x, 0, p.z);
        GameManager.Instance.ShootButtonClick();
        // Half a second lets the bullet reach the target and its hit register before the caller
        // asserts.
        Run(0.5f);
    }

    /// <summary>
    /// The prefab is picked by the type's value. Only values 2 to 6 have a prefab in Build's
    /// AIVehicles array; the other slots are null.
    /// </summary>
    public static GameObject Spawn(TargetTypes type, Vector3 at) => Object.Instantiate(TargetManager.Instance.AIVehicles[(int)type], at, Quaternion.identity);
    public static void Run(float seconds) => EngineHost.RunSeconds(seconds);
    public static void Frames(int count) => EngineHost.RunFrames(count);
    public static UIHandler UI => UIHandler.Instance;
    public static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// GameObject.Find only finds active objects. The TargetCount texts sit under target slots that
    /// start inactive, so a label can be found only once its slot is shown.
    /// </summary>
    public static Text Label(string name) => GameObject.Find(name).GetComponent<Text>();
    /// <summary>
    /// True only when the page and every parent above it are active.
    /// </summary>
    public static bool Open(PageAnimation page) => page.gameObject.activeInHierarchy;

    /// <summary>The level's data as the scene's LevelManager holds it (levels 1 and 2 are the tutorial).</summary>
    static LevelDetails Detail(int level)
    {
        switch (level)
        {
            case 1: return Level(300, T(TargetTypes.Vehicles, 2, 0));
            case 2: return Level(300, T(TargetTypes.Humans, 1, 0));
            case 3: return Level(300, T(TargetTypes.Armys, 3, 2));
            case 5: return Level(10, T(TargetTypes.Armys, 5, 1));
            case 6: return Level(300, T(TargetTypes.Armys, 1, 1));
            case 7: return Level(300, T(TargetTypes.Humans, 5, 0), T(TargetTypes.Vehicles, 5, 0), T(TargetTypes.Armys, 5, 0), T(TargetTypes.Jeeps, 5, 0));
            case 8: return Level(300, T(TargetTypes.Armys, 5, 3), T(TargetTypes.Jeeps, 3, 3));
            case 9: return Level(300, T(TargetTypes.Armys, 2, 1));
            case 10: return Level(300, T(TargetTypes.Jeeps, 2, 1));
            case 11: return Level(300, T(TargetTypes.Tanks, 2, 1));
            case 13: return Level(300, T(TargetTypes.Drone, 2, 1));
            case 14: return Level(300, T(TargetTypes.Helicopter, 2, 1));
            case 12: case 20: return Level(10, T(TargetTypes.SurvivalTask, 1000, 3));
            default: return Level(300, T(TargetTypes.Armys, 5, 2));
        }
    }

    static LevelDetails Level(float time, params LevelTarget[] targets) => new LevelDetails { LevelTime = time, Targets = targets };
    static LevelTarget T(TargetTypes type, int count, int maxActive) => new LevelTarget { targetType = type, targetCount = count, maxActiveCount = maxActive };

    /// <summary>
    /// The root stays inactive while the components are added and wired, so none of them wakes
    /// until SetActive(true) at the end, when every reference is in place.
    /// </summary>
    static void Build()
    {
        var root = new GameObject("Scene");
        root.SetActive(false);
        var r = root.transform;
        string scene = SceneManager.GetActiveScene().name;

        var hud = Add<Canvas>(r, "GameplayCanvas").transform;
        Add<EventSystem>(r, "EventSystem");
        var panel = Add<MissionPanal>(hud, "MissionPanel");
        panel.MissionTargetText = Add<Transform>(panel.transform, "MissionTargetText").gameObject;
        // Created inactive, like the pages and target slots built with false.
        panel.SurviveText = Add<Text>(panel.transform, "SurviveText", false);
        var ui = Add<UIHandler>(r, "UI");
        ui.GameplayCanvas = hud.GetComponent<Canvas>();
        ui.LevelCompleteCanvas = Page(r, "LevelCompletePage");
        ui.LevelFailCanvas = Page(r, "LevelFailPage");
        ui.PausePageCanvas = Page(r, "PausePage");
        ui.ResumePageCanvas = Page(r, "ResumePage");
        ui.MissionTargetCanvas = Page(r, "MissionPage");
        ui.TutorialCompletedCanvas = Page(r, "TutorialCompletePage");
        var mission = ui.MissionTargetCanvas.transform;
        panel.MissionPanalOnPage = Add<Transform>(mission, "MissionPanalOnPage").gameObject;
        panel.SurviveTextOnPage = Add<Text>(mission, "SurviveTextOnPage", false);
        // Eight mission slots, one for each target type value. Slot i holds the "TargetCount" + i
        // label that the tests read.
        int n = 8;
        panel.MissionTargets = new GameObject[n]; panel.MissionTexts = new Text[n]; panel.MissionTargetsOnPage = new GameObject[n];
        panel.MissionCountTextsOnPage = new Text[n]; panel.MissionTextOnPage = new Text[n]; panel.TickMarks = new GameObject[n];
        for (int i = 0; i < n; i++)
        {
            panel.MissionTargets[i] = Add<Transform>(panel.MissionTargetText.transform, "Target" + i, false).gameObject;
            panel.MissionTexts[i] = Add<Text>(panel.MissionTargets[i].transform, "TargetCount" + i);
            panel.MissionTargetsOnPage[i] = Add<Transform>(panel.MissionPanalOnPage.transform, "PageTarget" + i, false).gameObject;
            panel.MissionCountTextsOnPage[i] = Add<Text>(panel.MissionTargetsOnPage[i].transform, "PageCount" + i);
            panel.MissionTextOnPage[i] = Add<Text>(panel.MissionTargetsOnPage[i].transform, "PageText" + i);
            panel.TickMarks[i] = Add<Transform>(panel.MissionTargetsOnPage[i].transform, "Tick" + i, false).gameObject;
        }
        // The reward text sits on a sibling object under the level complete page.
        Add<LevelComplete>(ui.LevelCompleteCanvas.transform, "Reward").RewardText = Add<Text>(ui.LevelCompleteCanvas.transform, "RewardText");

        var cam = Add<CameraController>(r, "MainCamera", true, typeof(Camera));
        cam.GunAimPoint = Add<Transform>(cam.transform, "GunAimPoint", true, null, new Vector3(0, 0, 60));
        // distance and height are private, so they are set by reflection; the same goes for every
        // Set below.
        Set(cam, "distance", 20f);
        Set(cam, "height", 16f);
        cam.targetLookAtOffset = new Vector3(0, 8, 0);
        // FireRate 0.5 is the delay the AutoShoot test waits for after aiming.
        cam.MinRot = 7; cam.MaxRot = 18; cam.FireRate = 0.5f;
        var handy = Add<HandyCam>(r, "HandyCam", true, typeof(Camera));
        // The handy camera starts off; the throw test expects it on only while a throw lasts.
        handy.GetComponent<Camera>().enabled = false;
        handy.CurrentPosition = new Vector3(0, 5, 0);

        var help = Add<HelpManager>(r, "Help");
        help.Arrow = Add<Transform>(help.transform, "Arrow");
        help.HelpText = Add<Text>(help.transform, "HelpText");
        // Six tutorial help steps. The arrow for step i moves from height i to i + 2.
        string[] steps = { "Walk to the car", "Throw the car", "Crash the car", "Crash a car", "Walk to a human", "Eat him" };
        help.helpProperties = new HelpProperties[steps.Length];
        for (int i = 0; i < steps.Length; i++)
            help.helpProperties[i] = new HelpProperties { HelpText = steps[i], IntialArrowPosition = new Vector3(0, i, 0), EndingArrowPosition = new Vector3(0, i + 2, 0) };

        var managers = Add<GameManager>(r, "Managers");
        var gm = managers;
        // Raptor has 40 health and no gun. GunRaptor has a gun, 300 health and no permissions. Rex
        // has a gun, 300 health and every permission.
        gm.Dinos = new[] { Dino("Raptor", false, 40, false), Dino("GunRaptor", true, 300, false), Dino("Rex", true, 300, true) };
        gm.handyCam = handy;
        gm._UIHandler = ui;
        gm.CrashButton = Add<Transform>(hud, "CrashButton").gameObject;
        gm.EatButton = Add<Transform>(hud, "EatButton").gameObject;
        gm.ThrowButton = Add<Transform>(hud, "ThrowButton").gameObject;
        gm.WeaponTarget = Add<Transform>(hud, "WeaponTarget").gameObject;
        gm.JoyStick = Add<Transform>(hud, "JoyStick").gameObject;
        gm.PauseButton = Add<Transform>(hud, "PauseButton").gameObject;
        gm.ShootButton = Add<Button>(hud, "ShootButton");
        gm.HealthBar = Add<Image>(hud, "HealthBar");
        Set(gm, "SoundImage", Add<Image>(hud, "SoundButton"));
        Set(gm, "SoundOnImage", new Sprite { name = "SoundOn" });
        Set(gm, "SoundOffImage", new Sprite { name = "SoundOff" });

        var levels = managers.gameObject.AddComponent<LevelManager>();
        levels.Levels = new GameObject[8];
        // Eight level roots, created inactive. In the city scene the first one holds a car 4.5
        // ahead of the origin, the in-reach distance the tests use, and another at 25.
        for (int i = 0; i < 8; i++) levels.Levels[i] = Add<Transform>(r, "Level" + i, false).gameObject;
        levels.LevelDetail = new LevelDetails[22];
        // LevelDetail[i] holds level i + 1, so index 0 is level 1 and all 22 are filled.
        for (int i = 0; i < 22; i++) levels.LevelDetail[i] = Detail(i + 1);
        if (scene == SceneNames.CityLevels) { Car(new Vector3(0, 0, 4.5f), levels.Levels[0].transform); Car(new Vector3(0, 0, 25), levels.Levels[0].transform); }
        if (scene == SceneNames.EgyptLevels) Person(new Vector3(0, 0, 15), levels.Levels[0].transform);
        managers.gameObject.AddComponent<LevelTimeManager>().TimerText = Add<Text>(hud, "Timer");

        var targets = Add<TargetManager>(r, "Enemies");
        // Indexed by the TargetTypes value. The null slots are types with no enemy prefab.
        targets.AIVehicles = new[] { null, null, Soldier(), Jeep(), Tank(), Drone(), Chopper(), null };
        // Enemies start from one of these two points. The theory test needs an enemy to end over
        // 20 units nearer the origin than where it started.
        targets.SpawnPoints = new[] { Add<Transform>(r, "Spawn0", true, null, new Vector3(0, 0, 90)), Add<Transform>(r, "Spawn1", true, null, new Vector3(60, 0, 70)) };

        var sound = Add<SoundManager>(r, "Sound");
        // The background source has no clip, and it loops.
        sound.BGSource = Source(sound.transform, "BGSource", null, true);
        sound.LevelComplete = Source(sound.transform, "LevelCompleteSound", Clip("complete", 3), false);
        sound.LevelFail = Source(sound.transform, "LevelFailSound", Clip("fail", 3), false);
        Set(sound, "ButtonSource", Source(sound.transform, "ButtonSound", Clip("button", 0.2f), false));
        Set(sound, "CityThemeAmbience", Source(sound.transform, "CityAmbience", Clip("city", 30), true));
        Set(sound, "EgyptThemeAmbience", Source(sound.transform, "EgyptAmbience", Clip("desert", 30), true));
        Set(sound, "SeaThemeAmbience", Source(sound.transform, "SeaAmbience", Clip("sea", 30), true));
        Set(sound, "DesertThemeMusic", Clip("desertMusic", 60));

        var pool = Add<ObjectPooler>(r, "Pool");
        // Each item pre-fills 10 objects and may grow. The theory test swaps ItemsToPool out to
        // leave the pool with no bullet.
        pool.ItemsToPool = new System.Collections.Generic.List<ObjectPoolItem>
        {
            new ObjectPoolItem { ObjectToPool = Bullet("Bullet"), AmountToPool = 10, ShouldExpand = true },
            new ObjectPoolItem { ObjectToPool = Bullet("HumanBullet"), AmountToPool = 10, ShouldExpand = true },
            new ObjectPoolItem { ObjectToPool = Impact(), AmountToPool = 10, ShouldExpand = true },
        };
        Add<GameAIHandler>(r, "AI");
        // Wakes every component built above at once.
        root.SetActive(true);
    }

    // ---- Prefabs

    static GameObject Dino(string name, bool gun, float health, bool big)
    {
        // The dino's body controller is 7 high and centred 3.5 up, so it spans y 0 to 7.
        var d = EngineHost.MakePrefab(name);
        d.tag = "Player";
        var body = d.AddComponent<CharacterController>();
        body.center = new Vector3(0, 3.5f, 0); body.height = 7; body.radius = 2;
        d.AddComponent<Animator>();
        d.AddComponent<AudioSource>();
        // The jaws are a 4 × 3 × 4 trigger centred (0, 1.5, 4) on the dino, covering x -2 to 2, y
        // 0 to 3 and z 2 to 6. Anything placed inside that box is in reach.
        var jaws = Add<BoxCollider>(d.transform, "jaws", true, null, new Vector3(0, 1.5f, 4));
        jaws.isTrigger = true; jaws.size = new Vector3(4, 3, 4);
        // Default raycasts skip the Ignore Raycast layer. The kinematic rigidbody moves with the
        // dino rather than by physics.
        jaws.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        jaws.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        if (gun)
        {
            var g = d.AddComponent<GunController>();
            g.Gun = Add<AudioSource>(d.transform, "Gun", true, null, new Vector3(0, 6, 2)).transform;
            // Two muzzle flashes, 1 unit to the left and right of the gun. Each shot takes the
            // next one.
            g.MuzzelFlashs = new[] { Add<ParticleSystem>(g.Gun, "Flash0", true, null, new Vector3(-1, 0, 1)), Add<ParticleSystem>(g.Gun, "Flash1", true, null, new Vector3(1, 0, 1)) };
            Set(g, "EnemyDamage", 25f);
        }
        var p = d.AddComponent<PlayerController>();
        p._ObjectCrash = jaws.gameObject.AddComponent<ObjectCrashCollider>();
        p.Health = health;
        // A single flag sets every eat, take and shoot permission.
        p.CanEatArmy = p.CanThrowOrCrashJeep = p.CanShootJeep = p.CanShootTank = p.CanShootDrone = p.CanShootHelicopter = big;
        // Each sound is a short silent clip with its own name. The tests check the names "step",
        // "crash" and "roar".
        Set(p, "DinoAudioSource", Add<AudioSource>(d.transform, "Voice"));
        Set(p, "FootStep", Clip("step", 0.3f));
        Set(p, "IntialDinosRoars", new[] { Clip("roar", 2) });
        Set(p, "DinoIdleSound", Clip("idle", 4));
        Set(p, "VehicleThrowing1", Clip("lift", 2));
        Set(p, "VehicleThrowing2", Clip("throw", 1));
        Set(p, "DinoCarCrashingSounds", new[] { Clip("crash", 1) });
        Set(p, "DinoEatingSound", Clip("eat", 3));
        return d;
    }

    /// <summary>
    /// The box is centred at half its height, so the enemy stands on the ground from y 0 to size.y.
    /// Kinematic and without gravity, it is moved only by its script.
    /// </summary>
    static GameObject Enemy(string name, string tag, Vector3 size)
    {
        var e = EngineHost.MakePrefab(name);
        e.tag = tag;
        var box = e.AddComponent<BoxCollider>();
        box.size = size; box.center = new Vector3(0, size.y / 2, 0);
        var rb = e.AddComponent<Rigidbody>();
        rb.isKinematic = true; rb.useGravity = false; rb.mass = 1000;
        e.AddComponent<Animator>();
        return e;
    }

    static GameObject Soldier()
    {
        var e = Enemy("Soldier", "AIArmy", new Vector3(1, 2, 1));
        e.AddComponent<Army>().GunTransform = Add<Transform>(e.transform, "Gun", true, null, new Vector3(0, 1.5f, 0.6f));
        return e;
    }

    static GameObject Tank()
    {
        var e = Enemy("Tank", "Tank", new Vector3(6, 4, 8));
        var t = e.AddComponent<TankVehicle>();
        t.TurretBase = Add<Transform>(e.transform, "TurretBase", true, null, new Vector3(0, 3, 0));
        t.Turret = Add<Transform>(t.TurretBase, "Turret", true, null, new Vector3(0, 1, 0));
        t.ShootPivot = Add<AudioSource>(t.Turret, "ShootPivot", true, null, new Vector3(0, 0, 4)).transform;
        t.BlastParticles = Add<Transform>(e.transform, "Blast").gameObject;
        t.TankMesh = Add<Transform>(e.transform, "Mesh").gameObject;
        return e;
    }

    static GameObject Jeep()
    {
        var e = Enemy("Jeep", "Jeep", new Vector3(3, 2.5f, 5));
        var j = e.AddComponent<JeepVehicle>();
        j.Turret = Add<Transform>(e.transform, "Turret", true, null, new Vector3(0, 2.5f, 0));
        j.ShootPivot = Add<AudioSource>(j.Turret, "ShootPivot", true, null, new Vector3(0, 0, 1)).transform;
        j.BlastParticles = Add<Transform>(e.transform, "Blast").gameObject;
        return e;
    }

    static GameObject Chopper()
    {
        // The helicopter stops 50 from its goal and the drone 40. Both start with their blast
        // object inactive, while the tank and jeep blasts start active.
        var e = Enemy("Helicopter", "Choper", new Vector3(6, 4, 10));
        var c = e.AddComponent<Choper>();
        c.NavmeshAgentStoppingDistance = 50;
        c.TurretBase = Add<Transform>(e.transform, "TurretBase", true, null, new Vector3(0, 2, 3));
        c.Turret = Add<Transform>(c.TurretBase, "Turret");
        c.MuzzelFlashs = new[] { Add<Transform>(c.Turret, "Flash0", true, null, new Vector3(-1, 0, 1)).gameObject, Add<Transform>(c.Turret, "Flash1", true, null, new Vector3(1, 0, 1)).gameObject };
        c.GunTransforms = new[] { Add<Transform>(c.Turret, "Gun0"), Add<Transform>(c.Turret, "Gun1") };
        c.BlastParticles = Add<Transform>(e.transform, "Blast", false).gameObject;
        return e;
    }

    static GameObject Drone()
    {
        var e = Enemy("Drone", "Hover", new Vector3(3, 2, 3));
        var h = e.AddComponent<HoverHelicopter>();
        h.NavmeshAgentStoppingDistance = 40;
        h.Turret = Add<Transform>(e.transform, "Turret", true, null, new Vector3(0, 1, 0));
        h.GunTransform = Add<Transform>(h.Turret, "Gun", true, null, new Vector3(0, 0, 1));
        h.MuzzelFlash = Add<Transform>(h.GunTransform, "Flash").gameObject;
        h.BlastParticles = Add<Transform>(e.transform, "Blast", false).gameObject;
        return e;
    }

    /// <summary>
    /// Player and enemy bullets come from one prefab shape, told apart by name and tag: "Bullet" or
    /// "HumanBullet".
    /// </summary>
    static GameObject Bullet(string tag)
    {
        var b = EngineHost.MakePrefab(tag);
        b.tag = tag;
        b.AddComponent<Bullet>().Speed = 100;
        return b;
    }

    static GameObject Impact()
    {
        var b = EngineHost.MakePrefab("BulletImpact");
        b.tag = "BulletImpact";
        // timeSpan 1 matches the test that finds the impact inactive after one second.
        b.AddComponent<BulletImpact>().timeSpan = 1;
        return b;
    }

    // ---- Scene objects (a level's people, cars and buildings)

    public static VehicleBlast Car(Vector3 at, Transform parent = null)
    {
        // Built inactive and switched on only once every component is in place. The car is a
        // non-kinematic 1200-mass body with a 2 × 2 × 4 box centred 1 up.
        var car = New("Car", "CarObject", at, parent);
        car.AddComponent<AICarController>();
        var blast = car.AddComponent<VehicleBlast>();
        blast.BlastParticles = Add<Transform>(car.transform, "Blast").gameObject;
        car.AddComponent<Rigidbody>().mass = 1200;
        var box = car.AddComponent<BoxCollider>();
        box.size = new Vector3(2, 2, 4); box.center = Vector3.up;
        car.SetActive(true);
        return blast;
    }

    public static AIController Person(Vector3 at, Transform parent = null)
    {
        var man = New("Person", "CityAI", at, parent);
        man.AddComponent<Animator>();
        // A Head child 1.7 up, with no collider; the head-shot test gives it one.
        Add<Transform>(man.transform, "Head", true, null, new Vector3(0, 1.7f, 0));
        var ai = man.AddComponent<AIController>();
        Set(ai, "audioSource", man.AddComponent<AudioSource>());
        Set(ai, "ScreamClips", new[] { Clip("scream", 1) });
        man.AddComponent<Rigidbody>().isKinematic = true;
        var box = man.AddComponent<BoxCollider>();
        box.size = new Vector3(1, 2, 1); box.center = Vector3.up;
        man.SetActive(true);
        return ai;
    }

    public static Buliding Building(Vector3 at)
    {
        var house = New("Building", "Untagged", at, null);
        // The animator starts disabled; crashing the building is what turns it on.
        house.AddComponent<Animator>().enabled = false;
        var box = house.AddComponent<BoxCollider>();
        box.size = new Vector3(6, 20, 6); box.center = new Vector3(0, 10, 0);
        var b = house.AddComponent<Buliding>();
        house.SetActive(true);
        return b;
    }

    /// <summary>
    /// Parented without keeping world position, then given a world position. So `at` is in world
    /// space even under a parent, while Add's `at` is local.
    /// </summary>
    static GameObject New(string name, string tag, Vector3 at, Transform parent)
    {
        var go = new GameObject(name) { tag = tag };
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.transform.position = at;
        return go;
    }

    static PageAnimation Page(Transform parent, string name) => Add<PageAnimation>(parent, name, false);

    static AudioSource Source(Transform parent, string name, AudioClip clip, bool loop)
    {
        var s = Add<AudioSource>(parent, name);
        s.clip = clip; s.loop = loop;
        return s;
    }

    static void Set(object target, string field, object value) => EngineHost.SetField(target, field, value);

    /// <summary>
    /// 1000 samples a second on one channel, so Clip("step", 0.3f) holds 300 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    /// <summary>
    /// Creates the object with its active state set before any component is added, so nothing on an
    /// inactive object wakes yet. The extra component goes on before T.
    /// </summary>
    static T Add<T>(Transform parent, string name, bool active = true, System.Type extra = null, Vector3 at = default) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = at;
        if (extra != null) go.AddComponent(extra);
        // A Transform cannot be added a second time, so asking for one returns the object's own
        // transform. The cast through Component lets that convert to T.
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }
}
