/*
 * Plays whole levels through the GameplayScene helpers and the EngineHost input fakes, then checks
 * positions, animator triggers, audio clips, HUD labels and camera state after a set number of
 * frames or simulated seconds. Each test starts an offline game, loads a level with Play and
 * presses the mission page's start button with Start before it spawns targets or moves the dino.
 * The "TargetCount" + type labels read kills over the level's total for that target type. Most Run
 * durations are chosen in pairs on either side of the moment a delayed effect should land, so each
 * pair checks a timing window.
 */
using System.Linq;
using DinoTrex;
using UnityEngine;
using Xunit;
using static DinoTrex.LevelManager;
using static GameplayScene;

/// <summary>The dino moves, grabs, eats, throws and shoots; enemies chase, shoot, take damage and blast.</summary>
public class CombatTests : WorldTest
{
    /// <summary>
    /// Walking at full forward axis covers about 6 units in one second, and the animator's Vertical
    /// float reads 0.6. With shift held for the next second z goes from about 6 to about 18, so
    /// running covers twice the walking distance and Vertical reads 2.
    /// </summary>
    [Fact]
    public void TheDinoWalksRunsJumpsTurnsAndTheCameraFollows()
    {
        StartGame(online: false);
        // Level 7 has 5 each of humans, vehicles, armys and jeeps, so every counter in these tests
        // reads out of 5; Play uses BigDino unless told otherwise.
        Play(7);
        Start(1);
        var p = GameManager.Instance.CurrentPlayer;
        var anim = p.GetComponent<Animator>();
        var cam = CameraController.Instance;
        EngineHost.SetVirtualAxis("Vertical", 1);
        Run(1);
        Assert.InRange(p.transform.position.z, 5.8f, 6.2f);
        Assert.Equal(0.6f, anim.GetFloat("Vertical"), 3);
        EngineHost.PressKey(KeyCode.LeftShift);
        Run(1);
        EngineHost.ReleaseKey(KeyCode.LeftShift);
        EngineHost.SetVirtualAxis("Vertical", 0);
        // No frame runs between releasing the inputs and these asserts, so the position and the
        // animator still hold the values from running.
        Assert.InRange(p.transform.position.z, 17.6f, 18.4f);
        Assert.Equal(2, anim.GetFloat("Vertical"));
        Run(1);
        // After one more second with no input the camera has caught up to 12 units above and 20
        // behind the dino in its local space, within 0.5 units.
        Assert.True(Vector3.Distance(cam.transform.position, p.transform.TransformPoint(0, 12, -20)) < 0.5f);

        // Holding Jump for five frames lifts the dino above 0.5 units, and a second later it is
        // back down at y 0.
        EngineHost.SetVirtualButton("Jump", true);
        Frames(5);
        EngineHost.SetVirtualButton("Jump", false);
        Assert.True(p.transform.position.y > 0.5f);
        Run(1);
        Assert.Equal(0, p.transform.position.y, 3);

        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(1000, 500), phase = TouchPhase.Began });
        // The Began touch gets a frame to itself before the Moved touch, 100 pixels to the left,
        // turns the dino so that it faces towards negative x.
        Frames(1);
        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(900, 500), phase = TouchPhase.Moved });
        Frames(5);
        Assert.True(p.transform.forward.x < -0.15f);

        // Keypad0 switches the field of view. The first press sets it to 28 and the second sets it
        // back to 40.
        EngineHost.PressKey(KeyCode.Keypad0);
        Frames(1);
        EngineHost.ReleaseKey(KeyCode.Keypad0);
        Assert.Equal(28, cam.Cam.fieldOfView);
        EngineHost.PressKey(KeyCode.Keypad0);
        Frames(1);
        Assert.Equal(40, cam.Cam.fieldOfView);

        p.DinoStep(0); // the walk animation's footstep event
        // The footstep plays on the AudioSource at the dino's root, not on its Voice child.
        Assert.True(p.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("step", p.GetComponent<AudioSource>().clip.name);
    }

    /// <summary>
    /// Which buttons show depends on what sits in the jaws: a car shows crash and throw, and a
    /// person shows eat. Each action also sets its own animator trigger, voice clip and delay.
    /// </summary>
    [Fact]
    public void TheDinoCrashesThrowsAndEatsWhatIsInReachAndCrashesBuildings()
    {
        StartGame(online: false);
        Play(7);
        Start(1);
        var gm = GameManager.Instance;
        var p = gm.CurrentPlayer;
        var anim = p.GetComponent<Animator>();
        var voice = p.transform.Find("Voice").GetComponent<AudioSource>();
        // A lambda, so the point is worked out again each time the dino may have turned. It is 4.5
        // units ahead, inside the jaws trigger, whose 4-deep box centred 4 ahead spans 2 to 6.
        Vector3 ahead() => p.transform.TransformPoint(0, 0, 4.5f);

        var car = Car(ahead());
        // Two frames give the trigger time to register the new object before the buttons are read.
        Frames(2);
        Assert.True(gm.CrashButton.activeSelf && gm.ThrowButton.activeSelf && !gm.EatButton.activeSelf);
        // Crashing makes the car kinematic at once. Its blast shows between 0.6 and 0.7 s, then it
        // is physical again, the jaws are empty and vehicles read 1/5.
        gm.Crash();
        Assert.True(anim.IsTriggerSet("CarCrash") && voice.isPlaying && voice.clip.name == "crash");
        Assert.True(car.GetComponent<Rigidbody>().isKinematic);
        Run(0.6f);
        Assert.False(car.BlastParticles.activeSelf);
        Run(0.1f);
        Assert.True(car.BlastParticles.activeSelf && !car.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(p._ObjectCrash.Object);
        Assert.Equal("1/5", Label("TargetCount1").text);
        // The wreck is removed so that only the next car sits in reach.
        Object.Destroy(car.gameObject);

        car = Car(ahead());
        Frames(2);
        // Throwing hands the view to the handy camera and hides the HUD. At 2.2 s the car hangs
        // from the jaws, and by 2.3 s it is let go at about -50 on x with the main camera and HUD
        // back.
        gm.Throw();
        Assert.True(gm.handyCam.cam.enabled && !CameraController.Instance.Cam.enabled && !UI.GameplayCanvas.enabled);
        Assert.True(anim.IsTriggerSet("ObjectThrow"));
        Run(2.2f);
        Assert.Same(p._ObjectCrash.transform, car.transform.parent);
        Run(0.1f);
        Assert.True(!gm.handyCam.cam.enabled && CameraController.Instance.Cam.enabled && UI.GameplayCanvas.enabled);
        Assert.Null(car.transform.parent);
        Assert.Equal(-50, car.GetComponent<Rigidbody>().velocity.x, 1);
        Assert.Equal("2/5", Label("TargetCount1").text);

        // Only eat shows for a person. He is held by the jaws and disappears between 3.4 and 3.6
        // s, and humans (counter 0) read 1/5.
        var man = Person(ahead());
        Frames(2);
        Assert.True(gm.EatButton.activeSelf && !gm.CrashButton.activeSelf);
        gm.Eat();
        Assert.True(anim.IsTriggerSet("HumanEat") && man.transform.parent == p._ObjectCrash.transform);
        Run(3.4f);
        Assert.True(man.gameObject.activeSelf);
        Run(0.2f);
        Assert.False(man.gameObject.activeSelf);
        Assert.Equal("1/5", Label("TargetCount0").text);

        // E eats a soldier, which BigDino may do. He is gone between 4.05 and 4.25 s and armys
        // (counter 2) read 1/5.
        var soldier = Spawn(TargetTypes.Armys, ahead());
        Frames(2);
        Press(KeyCode.E);
        Run(4.05f);
        Assert.True(soldier.activeSelf);
        Run(0.2f);
        Assert.False(soldier.activeSelf);
        Assert.Equal("1/5", Label("TargetCount2").text);

        car = Car(ahead());
        Frames(2);
        // T and C are the keyboard forms of throw and crash. The vehicle counter reaches 3/5 after
        // the throw and 4/5 after the crash.
        Press(KeyCode.T);
        Assert.True(gm.handyCam.cam.enabled);
        Run(2.3f);
        Assert.Equal("3/5", Label("TargetCount1").text);
        car = Car(ahead());
        Frames(2);
        Press(KeyCode.C);
        Run(0.7f);
        Assert.Equal("4/5", Label("TargetCount1").text);
        Object.Destroy(car.gameObject);

        // The building's 6-wide box, centred 6 ahead, spans 3 to 9 and so overlaps the jaws' 2 to
        // 6. B sets BuildingCrash and turns on the building's animator, which starts off.
        var house = Building(p.transform.TransformPoint(0, 0, 6));
        Frames(2);
        Press(KeyCode.B);
        Assert.True(anim.IsTriggerSet("BuildingCrash") && house.GetComponent<Animator>().enabled);
    }

    /// <summary>
    /// GunDino has every take-and-shoot permission off, so a soldier and a jeep in reach are
    /// ignored. Of a car and a person, the one that entered first stays held.
    /// </summary>
    [Fact]
    public void TheJawsHoldTheFirstThingInReachThatTheDinoMayTake()
    {
        StartGame(online: false);
        Play(7, GunDino); // may not eat soldiers nor take jeeps
        Start(1);
        var jaws = GameManager.Instance.CurrentPlayer._ObjectCrash;
        // At x -1 and x 1 both sit inside the jaws' 4-wide box, which spans -2 to 2.
        var soldier = Spawn(TargetTypes.Armys, new Vector3(-1, 0, 4.5f));
        var jeep = Spawn(TargetTypes.Jeeps, new Vector3(1, 0, 4.5f));
        Frames(2);
        Assert.Null(jaws.Object);
        Assert.False(GameManager.Instance.EatButton.activeSelf || GameManager.Instance.CrashButton.activeSelf);
        Object.Destroy(soldier);
        Object.Destroy(jeep);

        var car = Car(new Vector3(0, 0, 4.5f));
        Frames(2);
        // The person arrives two frames after the car, and the jaws keep the car.
        Person(new Vector3(1, 0, 4.5f));
        Frames(2);
        Assert.Same(car.gameObject, jaws.Object);
        GameManager.Instance.Crash();
        EngineHost.SetVirtualAxis("Vertical", -1); // backs off while crushing: the car is still held
        Run(0.7f);
        EngineHost.SetVirtualAxis("Vertical", 0);
        Assert.Equal("1/5", Label("TargetCount1").text);
        // DinoCrashing is false again once the 0.7 s crush is over.
        Assert.False(GameManager.Instance.CurrentPlayer.DinoCrashing);

        Play(7, BigDino); // may take jeeps: a crushed jeep is counted and goes back to its pool
        Start(1);
        jeep = Spawn(TargetTypes.Jeeps, new Vector3(0, 0, 4.5f));
        Frames(2);
        GameManager.Instance.Crash();
        // Crushing a jeep turns off its navmesh agent at once. Jeeps (counter 3) read 1/5 after
        // 0.7 s, and 3 s later the jeep is inactive but still tagged "Jeep".
        Assert.False(jeep.GetComponent<JeepVehicle>().navMeshAgent.enabled);
        Run(0.7f);
        Assert.Equal("1/5", Label("TargetCount3").text);
        Run(3);
        Assert.False(jeep.activeSelf);
        Assert.Equal("Jeep", jeep.tag);
    }

    /// <summary>
    /// Each player hit takes 25, the EnemyDamage set on the dino's gun, so the tank goes 75, 50,
    /// 25. The flashes alternate: flash 1 fires first, then flash 0.
    /// </summary>
    [Fact]
    public void TheShootButtonFiresAPooledBulletFromTheNextMuzzleFlashAndAutoShootKeepsFiring()
    {
        StartGame(online: false);
        Play(7);
        Start(1.5f);
        var tank = Spawn(TargetTypes.Tanks, Vector3.zero).GetComponent<TankVehicle>();
        var flashes = GunController.Instance.MuzzelFlashs;
        Shoot(tank.gameObject);
        Assert.True(flashes[1].gameObject.activeSelf && !flashes[0].gameObject.activeSelf);
        Assert.Equal(75, tank.health);
        // The impact comes from the pool and has a timeSpan of 1, so it is inactive one second
        // later.
        var impact = Object.FindObjectsOfType<BulletImpact>().Single(i => Vector3.Distance(i.transform.position, tank.transform.position) < 10);
        Run(1);
        Assert.False(impact.gameObject.activeSelf);
        GameManager.Instance.ShootButtonClick();
        Assert.True(flashes[0].gameObject.activeSelf && !flashes[1].gameObject.activeSelf);
        var bullet = Object.FindObjectsOfType<Bullet>().Single(b => b.PlayerBullet);
        Assert.Equal(flashes[0].transform.position, bullet.transform.position);
        Run(0.5f);
        Assert.Equal(50, tank.health);

        // With AutoShoot on, moving the tank 20 units off the crosshair stops the damage. Once it
        // is aimed at again it takes a hit within 0.5 s, the FireRate set on the camera.
        GameManager.Instance.shootType = GameManager.ShootType.AutoShoot;
        tank.transform.position += Vector3.right * 20; // not aimed at
        Run(1);
        Assert.Equal(50, tank.health);
        Shoot(tank.gameObject); // aimed at again: the button does nothing, the aim fires after FireRate s
        Run(0.5f);
        Assert.Equal(25, tank.health);
    }

    /// <summary>
    /// Three hits leave the car at 25, and the fourth, which empties it, shows the blast and counts
    /// it. A person survives four body hits and the fifth sets DeadAnimation. He is gone within 3.2
    /// s and counted.
    /// </summary>
    [Fact]
    public void BulletsBlastACarOnTheHitThatEmptiesItsHealthAndKillAPersonWithFiveBodyHits()
    {
        StartGame(online: false);
        Play(7);
        Start(1.5f);
        var car = Car(Vector3.zero);
        for (int i = 0; i < 3; i++) Shoot(car.gameObject);
        Assert.Equal(25, car.health);
        Assert.False(car.BlastParticles.activeSelf);
        Shoot(car.gameObject);
        Assert.True(car.BlastParticles.activeSelf);
        Assert.Equal("1/5", Label("TargetCount1").text);
        Object.Destroy(car.gameObject);
        // Destroy takes effect at the end of the frame, so one frame clears the wreck before a
        // person stands on the same spot.
        Frames(1);

        var man = Person(Vector3.zero);
        for (int i = 0; i < 4; i++) Shoot(man.gameObject);
        Assert.False(man.Animator.IsTriggerSet("DeadAnimation"));
        Shoot(man.gameObject);
        Assert.True(man.Animator.IsTriggerSet("DeadAnimation"));
        Run(3.2f);
        Assert.False(man.gameObject.activeSelf);
        Assert.Equal("1/5", Label("TargetCount0").text);

        var other = Person(Vector3.zero); // the shot meets its head's collider: one head shot kills
        var head = other.transform.Find("Head");
        head.tag = "AI_Head";
        other.GetComponent<BoxCollider>().enabled = false;
        // The head sits 1.7 up, so this 4-high box spans about -0.3 to 3.7 and catches Shoot's ray
        // where it crosses at 1 unit. With the body box off, only the head is hit.
        head.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
        Shoot(other.gameObject);
        Assert.True(other.Animator.IsTriggerSet("DeadAnimation"));
    }

    /// <summary>
    /// Each case gives the level holding two of the type, one active at a time, and the health it
    /// takes from the 300-health BigDino with one hit.
    /// </summary>
    [Theory]
    [InlineData(9, TargetTypes.Armys, 4f)]
    [InlineData(10, TargetTypes.Jeeps, 6f)]
    [InlineData(11, TargetTypes.Tanks, 8f)]
    [InlineData(13, TargetTypes.Drone, 10f)]
    [InlineData(14, TargetTypes.Helicopter, 14f)]
    public void AnEnemyChasesShootsTakesDamageAndIsCountedOnce(int level, TargetTypes type, float damage)
    {
        StartGame(online: false);
        Play(level); // two of this enemy, one at a time
        // 3.1 s before the start is enough for the first enemy to be the TargetManager's first
        // child.
        Run(3.1f);
        var enemy = TargetManager.Instance.transform.GetChild(0).gameObject;
        // Every enemy prefab carries exactly one script, so Single finds it, and dynamic reads its
        // health field whatever its type.
        dynamic script = enemy.GetComponents<MonoBehaviour>().Single();
        var spawn = enemy.transform.position;
        Run(1);
        Assert.Equal(spawn, enemy.transform.position); // nothing happens before the level starts
        var p = GameManager.Instance.CurrentPlayer;
        Start();
        // Waits at most 1000 frames for the first frame on which the dino's health has changed.
        for (int i = 0; i < 1000 && p.Health == 300; i++) Frames(1);
        Assert.Equal(300 - damage, p.Health);
        Run(5);
        Assert.True(enemy.transform.position.magnitude < spawn.magnitude - 20);
        // no free bullet in a pool that may not grow, and one of this enemy off the navmesh: no shot, no agent, nothing throws
        var pool = ObjectPooler.Instance;
        // Saves the pool settings, then empties them and its private pooledObjects list, so no
        // bullet can be taken or made. The stray enemy 600 up must stay where it is, and the
        // player's shot must leave health at 100.
        var items = pool.ItemsToPool;
        pool.ItemsToPool = new();
        EngineHost.SetField(pool, "pooledObjects", new System.Collections.Generic.List<GameObject>());
        var stray = Spawn(type, Vector3.up * 600);
        Run(1.1f);
        Shoot(enemy);
        Assert.Equal(100f, (float)script.health);
        Assert.Equal(Vector3.up * 600, stray.transform.position);
        pool.ItemsToPool = items;
        Object.Destroy(stray);

        if (type != TargetTypes.Armys)
        {
            // With the permission off a shot does nothing, so health stays 100. Soldiers have no
            // such flag.
            Allow(p, type, false);
            Shoot(enemy);
            Assert.Equal(100f, (float)script.health); // "Need Bigger Dinosaur"
            Allow(p, type, true);
        }
        // From i = 1 the loop fires three shots, taking 100 to 75, 50 and 25 with none counted.
        // The fourth empties it and counts it once, and the fifth does not count the wreck again.
        for (int i = 1; i < 4; i++) Shoot(enemy);
        Assert.Equal("0/2", Label("TargetCount" + (int)type).text);
        Shoot(enemy);
        Assert.Equal("1/2", Label("TargetCount" + (int)type).text);
        Shoot(enemy); // at the wreck
        Assert.Equal("1/2", Label("TargetCount" + (int)type).text);
        Run(5);
        // After 5 s the same script reads 100 for every type but the drone, which reads 0.
        Assert.Equal(type == TargetTypes.Drone ? 0f : 100f, (float)script.health);
    }

    /// <summary>
    /// SmallDino has 40 health and no gun, so there is no crosshair or shoot button. A tank hit
    /// takes 8, giving 32 and a bar at 32/40 = 0.8. On death the roar plays once, the HUD hides,
    /// and the fail page opens between 1.9 and 2.1 s.
    /// </summary>
    [Fact]
    public void EnemyBulletsLowerTheDinosHealthUntilItDiesAndTheLevelFails()
    {
        StartGame(online: false);
        Play(11, SmallDino); // tanks
        Assert.False(GameManager.Instance.WeaponTarget.activeSelf || GameManager.Instance.ShootButton.gameObject.activeSelf); // no gun
        Start();
        var p = GameManager.Instance.CurrentPlayer;
        for (int i = 0; i < 1000 && p.Health == 40; i++) Frames(1);
        Assert.Equal(32, p.Health);
        Assert.Equal(0.8f, GameManager.Instance.HealthBar.fillAmount, 3);
        for (int i = 0; i < 1000 && !p.isDead; i++) Frames(1);
        Assert.Equal(0, GameManager.Instance.HealthBar.fillAmount);
        var voice = p.transform.Find("Voice").GetComponent<AudioSource>();
        Assert.True(p.GetComponent<Animator>().IsTriggerSet("Death") && voice.isPlaying && voice.clip.name == "roar" && !voice.loop);
        Assert.False(UI.GameplayCanvas.enabled);
        Run(1.9f);
        Assert.False(Open(UI.LevelFailCanvas));
        Run(0.2f);
        Assert.True(Open(UI.LevelFailCanvas));
    }

    /// <summary>
    /// The key is held for one frame. The release only counts on whatever frame the caller runs
    /// next.
    /// </summary>
    static void Press(KeyCode key)
    {
        EngineHost.PressKey(key);
        Frames(1);
        EngineHost.ReleaseKey(key);
    }

    /// <summary>
    /// Sets the permission flag that matches the type. For soldiers it changes nothing.
    /// </summary>
    static void Allow(PlayerController p, TargetTypes type, bool may)
    {
        if (type == TargetTypes.Jeeps) p.CanShootJeep = may;
        if (type == TargetTypes.Tanks) p.CanShootTank = may;
        if (type == TargetTypes.Drone) p.CanShootDrone = may;
        if (type == TargetTypes.Helicopter) p.CanShootHelicopter = may;
    }
}
