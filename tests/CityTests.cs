/*
 * Builds small city scenes in code and steps the simulated engine to check how people, police
 * officers and cars spawn from pools near the player, walk looping waypoint chains, flee, fall,
 * shoot, go round obstacles and return to the pools when the player leaves. Each test first calls
 * City for the AI handler, pools, game manager and player, then adds waypoint areas, walls and
 * bullets, and only then runs frames. Expected positions follow from a walk of 3 units a second,
 * half the prefab's moveSpeed of 6, a run of 6 and a car speed of 40, at 50 frames a second.
 * Random.InitState fixes whether a frightened person falls.
 */
using System;
using System.Linq;
using DinoTrex;
using DinoTrex.AI;
using DinoTrex.Pooling;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using static UnityEngine.EngineHost;

/// <summary>City life.</summary>
public class CityTests : WorldTest
{
    /// <summary>
    /// Three waypoints and two prefab kinds give two people, each on its own waypoint and heading
    /// for that waypoint's target. Legs are 18 to 20 units long, so at 3 units a second each has
    /// reached its first target within 7 s and heads for the next.
    /// </summary>
    [Fact]
    public void PeopleSpawnAroundThePlayerWalkTheirWaypointsAndGoBackToThePool()
    {
        var player = City(V(0, 0, -45), new[] { Person("Man"), Person("Woman") });
        var area = People(3, false, V(-10, 0, 0), V(10, 0, 0), V(0, 0, 15));
        RunFrames(1);
        var people = Active<AIController>();
        Assert.Equal(2, people.Length); // three asked for, two kinds in the pool
        Assert.NotEqual(people[0].name, people[1].name);
        var points = area.GetComponentsInChildren<AIWayPoint>();
        // At matches each person to the waypoint within half a unit of where it stands, and Single
        // fails unless exactly one matches.
        var starts = people.Select(p => points.Single(w => At(w, p))).ToArray();
        Assert.NotSame(starts[0], starts[1]);
        for (int i = 0; i < 2; i++) Assert.Same(starts[i].TargetTransform, people[i].targetTransform);

        var from = people.Select(p => p.transform.position).ToArray();
        RunSeconds(1);
        for (int i = 0; i < 2; i++)
        {
            Near(from[i] + (starts[i].TargetTransform.position - from[i]).normalized * 3f, people[i].transform.position, 0.1f);
            Assert.Equal(1f, people[i].Animator.GetFloat("MoveSpeed"));
        }
        RunSeconds(6);
        for (int i = 0; i < 2; i++)
            Assert.Same(starts[i].TargetTransform.GetComponent<AIWayPoint>().TargetTransform, people[i].targetTransform);

        // 200 units away is out of spawn range, so both people are pooled; back at (0,0,-45) the
        // same two return, standing on waypoints again.
        player.transform.position = V(0, 0, -200);
        RunFrames(1);
        Assert.Empty(Active<AIController>());
        player.transform.position = V(0, 0, -45);
        RunFrames(1);
        Assert.Equal(people.OrderBy(p => p.name), Active<AIController>().OrderBy(p => p.name));
        Assert.All(Active<AIController>(), p => Assert.Contains(points, w => At(w, p)));
    }

    /// <summary>
    /// The man walks between the origin and (0,0,30) with the player 10 units to his side at x 10,
    /// so he flees toward negative x.
    /// </summary>
    [Fact] // people
    public void APersonNearThePlayerScreamsRunsAwayThroughAWaypoint40UnitsOffAndWalksOn()
    {
        Random.InitState(3); // a seed on which the person does not fall
        City(V(10, 0, 0), new[] { Person("Man") });
        var oldTarget = Retarget(People(1, false, Vector3.zero), V(0, 0, 30));
        // The crossing waypoint lies on the flight line at x -20, and its own target points
        // elsewhere, so reaching the old target at the end shows he ignored it.
        var crossing = Point<AIWayPoint>(null, V(-20, 0, 0), 9); // another path's waypoint on the way
        SetField(crossing, "_targetTransform", Point<AIWayPoint>(null, V(-20, 0, -30), 9).transform);
        RunFrames(2);
        var man = Active<AIController>().Single();
        Assert.True(man.GetComponent<AudioSource>().isPlaying);
        var detour = Active<DynamicAIWayPoint>().Single();
        // The detour is 40 units from the man, straight away from the player: man at x 0, player
        // at x 10, detour at x -40.
        Near(V(-40, 0, 0), detour.transform.position, 0.2f);
        Assert.False(man.Animator.IsTriggerSet("FallingLeft") || man.Animator.IsTriggerSet("FallingRight"));
        Assert.Same(detour.transform, man.targetTransform);

        RunSeconds(1);
        // At 6 units a second he is at x -6 after one second.
        Near(V(-6, 0, 0), man.transform.position, 0.2f); // runs at full speed
        Assert.Equal(2f, man.Animator.GetFloat("MoveSpeed"));
        // 40 units at 6 a second take about 6.7 s, so by 10 s he has passed the detour, which
        // returns to the pool, and walks at MoveSpeed 1 toward his old target.
        RunSeconds(9);
        Assert.Same(oldTarget, man.targetTransform);
        Assert.False(detour.gameObject.activeSelf); // back in the pool
        Assert.Equal(1f, man.Animator.GetFloat("MoveSpeed"));
    }

    [Fact] // a person pooled while fleeing comes back without its detour
    public void APersonPooledWhileFleeingWalksItsWaypointsAgain()
    {
        Random.InitState(3); // a seed on which the person does not fall
        var player = City(V(10, 0, 0), new[] { Person("Man") });
        var target = Retarget(People(1, false, Vector3.zero), V(0, 0, 30));
        RunFrames(2);
        var detour = Active<DynamicAIWayPoint>().Single();
        // 210 units away pools the fleeing man; he respawns when the player is at (0,0,-30),
        // without the scare and without his detour.
        player.transform.position = V(10, 0, -200);
        RunFrames(1);
        player.transform.position = V(0, 0, -30);
        RunFrames(1);
        Assert.False(detour.gameObject.activeSelf);
        // From the origin to (0,0,30) is 30 units, 10 s at 3 a second, so after 11 s he has turned
        // back toward the first waypoint, as on a path with no detour.
        RunSeconds(11);
        Assert.Same(target.GetComponent<AIWayPoint>().TargetTransform, Active<AIController>().Single().targetTransform);
    }

    [Fact] // police
    public void APoliceOfficerInRangeStopsAndShootsThePlayerAndWalksOnWhenThePlayerLeaves()
    {
        var player = City(V(10, 0, 0), None, new[] { Person("Officer", police: true) });
        Bullets(3);
        // The officer's path runs from the origin to (0,0,-20), and the player stands 10 units
        // away, inside shooting range.
        var target = Retarget(People(1, true, Vector3.zero), V(0, 0, -20));
        RunFrames(2);
        var officer = Active<AIController>().Single();
        Assert.True(officer.Animator.IsTriggerSet("Shooting"));
        var at = officer.transform.position;
        RunSeconds(2);
        // While shooting the officer does not move. Each hit takes 10 health and the bar shows
        // health over 100, so 90 is a fill of 0.9.
        Assert.Equal(at, officer.transform.position);
        Assert.Equal(90f, player.Health); // one shot a second, the first after a second
        Assert.Equal(0.9f, GameManager.Instance.HealthBar.fillAmount, 3);
        RunSeconds(1);
        Assert.Equal(80f, player.Health);

        // At (10,0,30) the player is about 32 units off, out of range, so the officer gets Moving
        // and walks on toward the target at 3 units a second.
        player.transform.position = V(10, 0, 30);
        RunFrames(1);
        Assert.True(officer.Animator.IsTriggerSet("Moving"));
        at = officer.transform.position;
        RunSeconds(1);
        Near(at + (target.position - at).normalized * 3f, officer.transform.position, 0.1f);
    }

    [Fact]
    public void APersonMeetingAnObstacleGoesRoundThroughTheFirstFreeDirection()
    {
        City(V(0, 0, -40), new[] { Person("Man") });
        var target = Retarget(People(1, false, Vector3.zero), V(0, 0, 20));
        Wall(V(0, 1, 5), V(4, 2, 1));   // ahead
        Wall(V(3, 1, 3), V(1, 2, 2));   // and on the right
        // The sensor box reaches 1.5 units ahead, so walking from the origin at 3 a second it
        // meets the first wall's face at z 4.5 after about a second. Forward is blocked by that
        // wall and right by the second, so left, the third of the directions set in City, is
        // taken.
        RunSeconds(1.2f);
        var man = Active<AIController>().Single();
        var detour = Active<DynamicAIWayPoint>().Single();
        Assert.Same(detour.transform, man.targetTransform);
        Assert.Equal(-4f, detour.transform.position.x, 1); // left, 4 units away
        RunSeconds(2);
        // After the detour the man heads for his target again, at walking speed.
        Assert.Same(target, man.targetTransform);
        Assert.False(detour.gameObject.activeSelf);
        var at = man.transform.position;
        RunSeconds(1);
        Near(at + (target.position - at).normalized * 3f, man.transform.position, 0.1f);
    }

    [Fact]
    public void CarsSpawnDriveTheirWaypointsTakeTheCurvesBrakeForObstaclesAndGoBackToThePool()
    {
        var player = City(V(30, 0, 30), None, null, new[] { Car("Taxi"), Car("Van") });
        // Four car waypoints form a square of side 60 round the player. maxCarsCount is 3, but two
        // kinds in the pool give two cars.
        var area = Area<CarAIWayPoint>(V(30, 0, 30), 10, Vector3.zero, V(0, 0, 60), V(60, 0, 60), V(60, 0, 0));
        SetField(area.AddComponent<AICarsHandler>(), "maxCarsCount", 3);
        var points = area.GetComponentsInChildren<CarAIWayPoint>();
        RunFrames(1);
        var cars = Active<AICarController>();
        Assert.Equal(2, cars.Length);
        Assert.NotEqual(cars[0].name, cars[1].name);
        var starts = cars.Select(c => points.Single(w => At(w, c))).ToArray();
        Assert.NotSame(starts[0], starts[1]);

        // a truck stands in front of the first car: it waits while the second drives on
        var truck = Wall(cars[0].transform.position + cars[0].transform.forward * 6 + Vector3.up, V(2, 2, 2));
        // The car sensor reaches from 2 to 8 units ahead, so both the truck at 6 and the crate at
        // 3 are inside it. With the crate gone the truck is still there, and the car must keep
        // braking.
        var crate = Wall(cars[0].transform.position + cars[0].transform.forward * 3 + Vector3.up, V(1, 1, 1));
        RunFrames(1);
        crate.transform.position = V(30, 1, -100); // one of the two obstacles leaves: the car still brakes
        var from = cars.Select(c => c.transform.position).ToArray();
        RunSeconds(0.5f);
        Assert.Equal(from[0], cars[0].transform.position);
        // The free car covers 20 units in 0.5 s, 40 a second, while the blocked one stays put.
        Near(from[1] + (starts[1].TargetTransform.position - from[1]).normalized * 20f, cars[1].transform.position, 0.1f);
        player.transform.position = V(30, 0, 300); // the first car goes back to the pool braking
        RunFrames(1);
        // The truck leaves while the first car is pooled. On return the car drives again, so its
        // braking did not survive the pool.
        truck.transform.position = V(30, 1, -100);
        player.transform.position = V(30, 0, 30);
        RunFrames(1);
        // Starts are looked up again because the respawned cars may stand on other waypoints.
        starts = cars.Select(c => points.Single(w => At(w, c))).ToArray();
        from = cars.Select(c => c.transform.position).ToArray();
        RunSeconds(0.5f);
        Near(from[0] + (starts[0].TargetTransform.position - from[0]).normalized * 20f, cars[0].transform.position, 0.1f);

        // at its target waypoint the car takes the waypoint's curve and goes on to the next one
        var corner = starts[0].TargetTransform.GetComponent<CarAIWayPoint>();
        // Only curve waypoints within 8 units of the first car's corner are counted, so the other
        // car's curves are left out.
        Func<Vector3[]> curve = () => Active<DynamicCarAIWayPoint>().Select(w => w.transform.position).Where(p => (p - corner.transform.position).magnitude < 8).ToArray();
        RunUntil(() => curve().Length > 0);
        // The curve is five waypoints, one at the corner's TransformPointInTargetDirection. Once
        // all of them are pooled the turn is done, and a dot over 0.99, under about 8 degrees,
        // shows the car then runs along the corner's outgoing leg.
        Assert.Equal(5, curve().Length);
        Assert.Contains(curve(), p => (p - corner.TransformPointInTargetDirection()).magnitude < 0.01f);
        RunUntil(() => curve().Length == 0);
        var turned = cars[0].transform.position;
        RunSeconds(0.25f);
        var heading = (corner.TargetTransform.position - corner.transform.position).normalized;
        Assert.True(Vector3.Dot((cars[0].transform.position - turned).normalized, heading) > 0.99f);

        // 270 units away pools every car.
        player.transform.position = V(30, 0, 300);
        RunFrames(1);
        Assert.Empty(Active<AICarController>());
    }

    [Fact]
    public void TheCarDrivesItsMotorWheelsAndPutsTheWheelMeshesWhereTheCollidersAre()
    {
        var car = new GameObject("Car");
        var front = Wheel(car, V(1, 0.4f, 1.5f), steering: true);
        var rear = Wheel(car, V(1, 0.4f, -1.5f), steering: false);
        rear.wheelCollider.brakeTorque = 300;
        var controller = car.AddComponent<AICarController>();
        var handler = car.AddComponent<AICarHandler>();
        SetField(handler, "wheels", new[] { front, rear });
        SetField(handler, "maxBrakeTorque", 250f);
        SetField(handler, "maxMotorTorque", 200f);
        SetField(handler, "speedControl", 0.5f);
        // The front wheel only steers, and the rear wheel drives and brakes. maxMotorTorque 200
        // times speedControl 0.5 gives the rear wheel 100, and the 300 brake torque set beforehand
        // drops to 0 while not braking.
        RunFrames(1);
        Assert.Equal(0f, front.wheelCollider.motorTorque);
        Assert.Equal(100f, rear.wheelCollider.motorTorque);
        Assert.Equal(0f, rear.wheelCollider.brakeTorque);
        // Matching poses after the move show that the meshes were set to the colliders' world pose
        // each frame.
        car.transform.position += V(0, 0, 1);
        RunFrames(2); // the pose is taken in FixedUpdate, before the wheel rolls
        foreach (var wheel in new[] { front, rear })
        {
            wheel.wheelCollider.GetWorldPose(out var pos, out var rot);
            Assert.Equal(pos, wheel.wheelTransform.position);
            Assert.Equal(rot, wheel.wheelTransform.rotation);
        }
        Assert.NotEqual(car.transform.rotation, front.wheelTransform.rotation); // it rolled
        SetField(controller, "brake", true); // as its obstacle sensor sets it
        // With brake set the motor wheel gets no torque and the full maxBrakeTorque of 250.
        RunFrames(1);
        Assert.Equal(0f, rear.wheelCollider.motorTorque);
        Assert.Equal(250f, rear.wheelCollider.brakeTorque);
    }

    [Fact]
    public void TheCameraEasesInFrontOfItsTargetAndTheFrameRateLabelsShow()
    {
        var target = new GameObject("Dino").transform;
        var cam = new GameObject("HandyCam");
        cam.AddComponent<Camera>();
        var handy = cam.AddComponent<HandyCam>();
        handy.Target = target;
        handy.CurrentPosition = V(0, 5, 0);
        cam.AddComponent<FPS>();
        cam.AddComponent<FPSDisplay>();
        // The camera starts at the origin and eases a tenth of the way each frame toward a point 5
        // up and 15 along the target's forward, so (0,5,15) times 0.1 gives (0,0.5,1.5).
        RunFrames(1);
        Near(V(0, 0.5f, 1.5f), cam.transform.position, 0.01f); // a tenth of the way
        // The labels assume 50 frames a second. The frame-time label starts at 2.0 ms, a tenth of
        // the 20 ms frame, and reaches 20.0 ms within 5 s.
        Assert.Equal(new[] { "50 fps", "2.0 ms (500 fps)" }, GUI.Drawn.Select(d => d.text));
        RunSeconds(5);
        Near(V(0, 5, 15), cam.transform.position, 0.01f);
        Assert.True(Vector3.Dot(cam.transform.forward, (target.position - cam.transform.position).normalized) > 0.999f);
        Assert.Equal(new[] { "50 fps", "20.0 ms (50 fps)" }, GUI.Drawn.Select(d => d.text));
        // Turning the target 90 degrees about y turns its forward to +x, so the camera's goal
        // becomes (15,5,0).
        target.rotation = Quaternion.Euler(0, 90, 0);
        RunSeconds(5);
        Near(V(15, 5, 0), cam.transform.position, 0.01f);
    }

    [Fact] // the fall
    public void AFallenPersonLiesStillCrawlsAwayForThreeSecondsAndFleesAtSevenSeconds()
    {
        Random.InitState(0); // a seed on which the person falls
        City(V(10, 0, 0), new[] { Person("Man") });
        // Same path and player place as the flee test, so the crawl and the flight head toward
        // negative x.
        Retarget(People(1, false, Vector3.zero), V(0, 0, 30));
        RunFrames(2);
        var man = Active<AIController>().Single();
        Assert.True(man.Animator.IsTriggerSet("FallingRight"));
        RunSeconds(2.9f); // the current clip's 2 s and one more
        Assert.Equal(Vector3.zero, man.transform.position);
        // Three seconds of crawling at 6 a second give the 18 units to x -18.
        RunSeconds(3.5f);
        var crawled = man.transform.position;
        Near(V(-18, 0, 0), crawled, 0.3f); // three seconds at full speed
        // He then lies still for half a second and, about 7 s after the fall, flees more than a
        // unit further.
        RunSeconds(0.5f);
        Assert.Equal(crawled, man.transform.position);
        RunSeconds(1);
        Assert.True(man.transform.position.x < crawled.x - 1);
    }

    [Fact] // an empty bullet pool
    public void AnOfficerWithNoBulletLeftInThePoolHoldsFire()
    {
        var player = City(V(10, 0, 0), None, new[] { Person("Officer", police: true) });
        Bullets(0);
        // The officer still gets the Shooting trigger, but with no bullet to take no shot lands.
        Retarget(People(1, true, Vector3.zero), V(20, 0, 0));
        RunSeconds(3);
        Assert.True(Active<AIController>().Single().Animator.IsTriggerSet("Shooting"));
        Assert.Equal(100f, player.Health);
    }

    [Fact] // other people are no obstacle; with every direction blocked the person stays stopped
    public void APersonWalksThroughOtherPeopleButStaysStoppedWhereEveryWayIsBlocked()
    {
        City(V(0, 0, -40), new[] { Person("Man") });
        var target = Retarget(People(1, false, Vector3.zero), V(0, 0, 20));
        Wall(V(0, 1, 3), Vector3.one).layer = 8; // someone standing in the way
        Wall(V(0, 1, 9), V(4, 2, 1));
        Wall(V(3, 1, 6), V(1, 2, 4));
        Wall(V(-3, 1, 6), V(1, 2, 4));
        // The layer-8 box at z 3 sits on the people layer and is walked through. The wall at z 9
        // has its face at 8.5, so the 1.5-unit sensor stops the man near z 7, and the side walls,
        // spanning z 4 to 8 at x 3 and -3, block right and left too, so no detour is made.
        RunSeconds(1);
        var man = Active<AIController>().Single();
        Assert.Same(target, man.targetTransform);
        RunSeconds(2);
        var at = man.transform.position;
        Assert.InRange(at.z, 6.5f, 7.5f);
        Assert.Equal(0f, man.Animator.GetFloat("MoveSpeed"));
        Assert.Empty(Active<DynamicAIWayPoint>());
        RunSeconds(1);
        Assert.Equal(at, man.transform.position);
    }

    [Fact] // counts are capped by the waypoints and by the kinds in the pool
    public void SpawnCountsAreCappedByTheWaypointsAndTheKindsInThePool()
    {
        City(V(0, 0, -30), new[] { Person("Man"), Person("Woman"), Person("Kid") }, new[] { Person("Officer", police: true) }, new[] { Car("Taxi"), Car("Van") });
        People(5, false, V(-20, 0, 0), V(-20, 0, 10));
        People(3, true, V(20, 0, 0), V(20, 0, 10), V(20, 0, 20));
        SetField(Area<CarAIWayPoint>(Vector3.zero, 10, V(0, 0, 30)).AddComponent<AICarsHandler>(), "maxCarsCount", 3);
        // People: max 5 on two waypoints gives 2 of the 3 kinds. Police: max 3 on three waypoints,
        // but one kind, gives 1. Cars: max 3 on one waypoint gives 1.
        RunFrames(1);
        Assert.Equal(2, Active<AIController>().Count(p => !p.name.StartsWith("Officer")));
        Assert.Single(Active<AIController>(), p => p.name.StartsWith("Officer"));
        Assert.Single(Active<AICarController>());
    }

    [Fact] // no brake for triggers or waypoint-layer colliders, no turn at another route's waypoint
    public void ACarKeepsItsCourseThroughWhatIsNeitherItsWaypointNorAnObstacle()
    {
        City(V(-30, 0, 40), None, null, new[] { Car("Taxi") });
        var area = Area<CarAIWayPoint>(V(0, 0, 40), 10, Vector3.zero, V(0, 0, 80));
        SetField(area.AddComponent<AICarsHandler>(), "maxCarsCount", 1);
        var crossing = Point<CarAIWayPoint>(null, V(0, 0, 30), 10);
        SetField(crossing, "_targetTransform", Point<CarAIWayPoint>(null, V(40, 0, 30), 10).transform);
        Wall(V(0, 1, 40), Vector3.one).GetComponent<BoxCollider>().isTrigger = true; // another car's sensor
        Wall(V(0, 1, 50), Vector3.one).layer = 10;
        // A trigger at z 40, a layer-10 box at z 50 and a crossing waypoint at z 30 with a target
        // off at x 40 all lie on the route. The car must neither brake nor turn: 60 units in 1.5 s
        // at 40 a second, with no curve waypoints made.
        RunFrames(1);
        var car = Active<AICarController>().Single();
        var from = car.transform.position;
        RunSeconds(1.5f);
        Near(from + car.transform.forward * 60, car.transform.position, 0.1f);
        Assert.Empty(Active<DynamicCarAIWayPoint>());
    }

    // ---- builders: what a city scene holds

    static readonly GameObject[] None = new GameObject[0];

    /// <summary>The AI handler, the pools and the player (the GameManager is kept from spawning its own dino).</summary>
    static PlayerController City(Vector3 at, GameObject[] people, GameObject[] police = null, GameObject[] cars = null)
    {
        var ai = new GameObject("GameAIHandler").AddComponent<GameAIHandler>();
        // The directions are tried in this order when a person meets an obstacle, and the detour
        // tests expect the first free one to be taken.
        SetField(ai, "_directions", new[] { Vector3.forward, Vector3.right, Vector3.left });
        var pools = new GameObject("PoolManager");
        // Unity runs Awake when an object becomes active, so the pool's prefab fields are set
        // while it is inactive and are in place when its Awake runs.
        pools.SetActive(false);
        var pool = pools.AddComponent<PoolManager>();
        SetField(pool, "_prefabsAIHuman", people);
        SetField(pool, "_prefabsAIPolice", police ?? None);
        SetField(pool, "_prefabsAICar", cars ?? None);
        // Detour waypoints for people are layer-9 triggers of size 2, and curve waypoints for cars
        // are layer-10 triggers of size 1, matching the layers of the waypoints built by People
        // and Area.
        SetField(pool, "_prefabAIHumanWayPoint", Prefab<DynamicAIWayPoint>(9, 2));
        SetField(pool, "_prefabCarAIWayPoint", Prefab<DynamicCarAIWayPoint>(10, 1));
        pools.SetActive(true);

        var managers = new GameObject("GameManager");
        // Filled while inactive for the same reason as the pools.
        managers.SetActive(false);
        managers.AddComponent<GameDataHandler>();
        var gm = managers.AddComponent<GameManager>();
        SetField(gm, "SoundImage", new GameObject("Sound").AddComponent<Image>());
        gm.HealthBar = new GameObject("HealthBar").AddComponent<Image>();
        gm.EatButton = new GameObject("Eat"); gm.ThrowButton = new GameObject("Throw");
        gm.CrashButton = new GameObject("Crash"); gm.JoyStick = new GameObject("JoyStick");
        managers.SetActive(true);
        // Its Awake has already run; a disabled component gets no Start or Update calls in Unity.
        gm.enabled = false;

        var dino = new GameObject("Dino") { tag = "Player" };
        dino.transform.position = at;
        var body = dino.AddComponent<CharacterController>();
        // A 6-unit-tall body centred 3 up has its base at the dino's position.
        body.center = V(0, 3, 0);
        body.height = 6;
        dino.AddComponent<Animator>();
        var player = dino.AddComponent<PlayerController>();
        // The crash collider child sits 2 up and 2 ahead of the dino, and player and manager are
        // linked both ways.
        player._ObjectCrash = Child(dino, "ObjectCrash", V(0, 2, 2)).AddComponent<ObjectCrashCollider>();
        player.gameManager = gm;
        gm.CurrentPlayer = player;
        return player;
    }

    static GameObject Person(string name, bool police = false)
    {
        var p = MakePrefab(name);
        p.tag = "CityAI";
        p.layer = 8;
        // The clip's 2 s length sets how long a fallen person lies before the next phase.
        p.AddComponent<Animator>().CurrentClip = new AnimationClip { length = 2 };
        Box(p, Vector3.up, V(1, 2, 1), false);
        p.AddComponent<Rigidbody>();
        var voice = p.AddComponent<AudioSource>();
        Child(p, "Head", V(0, 1.7f, 0));
        var gun = Child(p, "Gun", V(0.3f, 1.4f, 0.4f));
        // The sensor is a 1-unit trigger cube centred 1 ahead, so it reaches from 0.5 to 1.5
        // ahead; it shares layer 8 with the body.
        var sensor = Child(p, "ChangePath", Vector3.zero);
        sensor.layer = 8;
        Box(sensor, V(0, 0.5f, 1), Vector3.one, true);
        sensor.AddComponent<ChangePath>();
        var ai = p.AddComponent<AIController>();
        // moveSpeed 6 is the running speed, and walking is half of it.
        SetField(ai, "moveSpeed", 6f);
        SetField(ai, "audioSource", voice);
        SetField(ai, "ScreamClips", new[] { AudioClip.Create("Scream", 44100, 1, 44100, false) });
        SetField(ai, "IsPolice", police);
        SetField(ai, "GunTransform", gun);
        return p;
    }

    static GameObject Car(string name)
    {
        var c = MakePrefab(name);
        c.tag = "CityAI";
        Box(c, V(0, 0.75f, 0), V(2, 1.5f, 4), false);
        // A kinematic Rigidbody is not moved by physics, so the car goes only where its code puts
        // it.
        c.AddComponent<Rigidbody>().isKinematic = true;
        c.AddComponent<AICarController>();
        var front = Child(c, "Front", Vector3.zero);
        // The Front trigger spans 2 to 4 units ahead and carries the curve handler; the Sensor
        // below spans 2 to 8 ahead and carries the obstacle handler.
        Box(front, V(0, 0.75f, 3), V(2, 1.5f, 2), true);
        front.AddComponent<ParabolicPathHandler>();
        var sensor = Child(c, "Sensor", Vector3.zero);
        Box(sensor, V(0, 0.75f, 5), V(2, 1.5f, 6), true);
        sensor.AddComponent<CarObstacleHandler>();
        return c;
    }

    static void Bullets(int count)
    {
        // Bullets and impacts get the same count, so a count of 0 leaves both pools empty.
        var bullet = MakePrefab("HumanBullet");
        bullet.AddComponent<Bullet>().tag = "HumanBullet";
        var impact = MakePrefab("BulletImpact");
        impact.AddComponent<BulletImpact>().tag = "BulletImpact";
        var go = new GameObject("ObjectPooler");
        // Items are added while the pooler is inactive, before its Awake runs.
        go.SetActive(false);
        go.AddComponent<ObjectPooler>().ItemsToPool.AddRange(new[]
        {
            new ObjectPoolItem { ObjectToPool = bullet, AmountToPool = count },
            new ObjectPoolItem { ObjectToPool = impact, AmountToPool = count }
        });
        go.SetActive(true);
    }

    /// <summary>An area with waypoints at the points, each leading to the next.</summary>
    static GameObject Area<W>(Vector3 center, int layer, params Vector3[] points) where W : Component
    {
        var area = new GameObject("Area");
        area.transform.position = center;
        var ws = points.Select(p => Point<W>(area.transform, p, layer)).ToArray();
        // Each waypoint leads to the next and the last wraps to the first: with four points, index
        // 3 leads to 0.
        for (int i = 0; i < ws.Length; i++) SetField(ws[i], "_targetTransform", ws[(i + 1) % ws.Length].transform);
        return area;
    }

    static AIHandler People(int max, bool police, params Vector3[] points)
    {
        // Human waypoints use layer 9, the layer of the detour prefab too.
        var handler = Area<AIWayPoint>(Vector3.zero, 9, points).AddComponent<AIHandler>();
        SetField(handler, "maxAICount", max);
        SetField(handler, "IsPolicePath", police);
        return handler;
    }

    /// <summary>Points the area's first waypoint at a waypoint outside the area.</summary>
    static Transform Retarget(AIHandler area, Vector3 at)
    {
        var first = area.GetComponentInChildren<AIWayPoint>();
        var target = Point<AIWayPoint>(null, at, 9);
        SetField(first, "_targetTransform", target.transform);
        // The new target points back at the first waypoint, so the person walks back and forth
        // between the two.
        SetField(target, "_targetTransform", first.transform);
        return target.transform;
    }

    static W Point<W>(Transform area, Vector3 at, int layer) where W : Component
    {
        var w = new GameObject(typeof(W).Name) { layer = layer };
        // Position is set after parenting, so the point is a world position, not an offset from
        // the area's centre.
        if (area) w.transform.SetParent(area);
        w.transform.position = at;
        // A trigger box of size 2 centred 1 up.
        Box(w, Vector3.up, Vector3.one * 2, true);
        return w.AddComponent<W>();
    }

    static GameObject Prefab<W>(int layer, float size) where W : Component
    {
        var w = MakePrefab(typeof(W).Name);
        w.layer = layer;
        Box(w, Vector3.up, Vector3.one * size, true);
        w.AddComponent<W>();
        return w;
    }

    static Wheel Wheel(GameObject car, Vector3 at, bool steering)
    {
        var collider = Child(car, "WheelCollider", at).AddComponent<WheelCollider>();
        collider.radius = 0.4f;
        // Steering wheels neither drive nor brake, and the others do both. Each mesh starts at the
        // car's origin, away from its collider.
        return new Wheel { wheelCollider = collider, wheelTransform = Child(car, "WheelMesh", Vector3.zero).transform, steering = steering, motor = !steering, brake = !steering };
    }

    static GameObject Wall(Vector3 at, Vector3 size)
    {
        var w = new GameObject("Wall");
        w.transform.position = at;
        // A solid box on the default layer; tests move it away, make it a trigger or change its
        // layer to lift its effect.
        Box(w, Vector3.zero, size, false);
        return w;
    }

    static GameObject Child(GameObject parent, string name, Vector3 at)
    {
        var c = new GameObject(name);
        // With worldPositionStays false the local values are kept, so the following localPosition
        // is relative to the parent.
        c.transform.SetParent(parent.transform, false);
        c.transform.localPosition = at;
        return c;
    }

    static void Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        var b = go.AddComponent<BoxCollider>();
        b.center = center;
        b.size = size;
        b.isTrigger = trigger;
    }

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// Half a unit is close enough to say an agent stands on a waypoint.
    /// </summary>
    static bool At(Component a, Component b) => (a.transform.position - b.transform.position).magnitude < 0.5f;

    /// <summary>
    /// Unity's FindObjectsOfType leaves out inactive objects, so pooled agents and waypoints drop
    /// out of these counts.
    /// </summary>
    static T[] Active<T>() where T : Object => Object.FindObjectsOfType<T>();

    static void RunUntil(Func<bool> done)
    {
        // At most 1000 frames are run, 20 s at 50 a second, and the closing assertion fails the
        // test if the condition never came true.
        for (int i = 0; i < 1000 && !done(); i++) RunFrames(1);
        Assert.True(done());
    }

    /// <summary>
    /// The message shows both vectors when the distance is not under the tolerance.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within) =>
        Assert.True((expected - actual).magnitude < within, $"expected {expected}, got {actual}");
}
