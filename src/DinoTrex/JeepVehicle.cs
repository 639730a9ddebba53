/*
 * Keeps an enemy jeep chasing and shooting the player until it is destroyed, then returns it to
 * the pool. Awake moves the jeep onto the nearest NavMesh point and gives it an agent set up from
 * the inspector values, and Start reads the player a second later. While the game runs and the
 * jeep is live, each LateUpdate steers it toward the player and, within stopping distance, aims
 * and fires at most once per fireRate seconds. Damage arrives through CheckVehicleHealth.
 * BlastVehicle stops the agent, drops the jeep under gravity, reports a jeep kill and schedules
 * ResetVehicle, which restores the jeep and deactivates it.
 */
using UnityEngine;
using UnityEngine.AI;

namespace DinoTrex{
/// <summary>
/// Enemy jeep that snaps to the NavMesh, chases the player, aims its gun when close and fires
/// pooled bullets on a timer. A big enough dino may also crush or throw it.
/// </summary>
public class JeepVehicle : MonoBehaviour
{
    [Range(0f, 100f)] public float health = 100f;
    public float fireRate = 1f;
    public Transform Turret;
    public Transform Player;
    public GameObject BlastParticles;

    [Header("NavMeshAgent Properties")]
    public float NavmeshAgentStoppingDistance = 30;
    public float NavmeshAgentRadius = 4;
    public float NavmeshAgentSpeed = 20;
    public NavMeshAgent navMeshAgent;

    Rigidbody _rigidbody;
    public Transform ShootPivot;
    AudioSource AudioShootSource;

    PlayerController _playerController;
    NavMeshHit closeHitPosition;
    Vector3 PlayerLookAtPosition;

    bool Blasted;
    float lastShot;
    GameObject bullet;
    RaycastHit hit;

    void Awake()
    {
        // The agent is added only when a NavMesh point lies within 500 units; otherwise
        // navMeshAgent keeps its inspector value, and LateUpdate returns while it is null.
        if (NavMesh.SamplePosition(transform.position, out closeHitPosition, 500f, 1))
        {
            transform.position = closeHitPosition.position;
            gameObject.AddComponent<NavMeshAgent>();
            SetNavmeshProperties();
        }

        _rigidbody = this.GetComponent<Rigidbody>();
        AudioShootSource = ShootPivot.GetComponent<AudioSource>();
        if (BlastParticles) { BlastParticles.SetActive(false); }
        _playerController = PlayerController.Instance;
    }

    private void SetNavmeshProperties()
    {
        // An agent already assigned in the inspector keeps its own settings; the three inspector
        // values apply only to an agent found here.
        if (!navMeshAgent)
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
            navMeshAgent.stoppingDistance = NavmeshAgentStoppingDistance;
            navMeshAgent.speed = NavmeshAgentSpeed;
            navMeshAgent.radius = NavmeshAgentRadius;
        }
    }

    private void Start()
    {
        // Until this runs, Player may be unset, and LateUpdate does nothing while it is null.
        Invoke("GetCurrentPlayerTransform", 1f);
    }

    void GetCurrentPlayerTransform()
    {
        if (GameManager.Instance)
        {
            Player = GameManager.Instance.CurrentPlayer.transform;
        }
    }

    public void LateUpdate()
    {
        if (!GameManager.Instance.CanGamePlayResume) { return; }
        if (!Player) { return; }
        // The dino turns the agent off while it holds the jeep.
        if (!navMeshAgent || !navMeshAgent.enabled) { return; }
        if (!navMeshAgent.isOnNavMesh) { return; }
        if (Blasted) { return; }

        PlayerLookAtPosition = Player.position;
        // The turret aims 5 units above the player's position; the chase itself targets the
        // unraised position.
        PlayerLookAtPosition.y += 5;

        // NavmeshMovement runs after this check, so remainingDistance is measured to the
        // destination set in the previous frame.
        if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
        {
            Turret.transform.LookAt(PlayerLookAtPosition);

            // With fireRate 1 and a shot at 10.0 s, the next shot waits until Time.time passes
            // 11.0. Because lastShot starts at 0, the first shot can fire as soon as the jeep is
            // in range.
            if (Time.time > fireRate + lastShot)
            {
                ShootPlayer();
                lastShot = Time.time;
            }
        }

        NavmeshMovement();
    }

    private void NavmeshMovement()
    {
        if (navMeshAgent.isOnNavMesh)
        {
            navMeshAgent.SetDestination(Player.position);
        }
    }

    public void ShootPlayer()
    {
        if (ObjectPooler.Instance)
        {
            bullet = ObjectPooler.Instance.GetPooledObject("Bullet");
            if (bullet == null)
            {
                // An empty pool means no shot and no sound, but LateUpdate still updates lastShot,
                // so the next try waits a full interval.
                return;
            }
            bullet.SetActive(true);
            bullet.transform.position = ShootPivot.position;
            bullet.transform.parent = null;

            Bullet _bulletComponent = bullet.GetComponent<Bullet>();
            if (_bulletComponent != null)
            {
                // The bullet's fields are set only when the turret's forward ray hits something;
                // otherwise the pooled bullet keeps the values it already held.
                if (Physics.Raycast(Turret.position, Turret.TransformDirection(Vector3.forward), out hit, Mathf.Infinity))
                {
                    _bulletComponent.hitPoint = hit;
                    // Each hit costs the player 6 health.
                    _bulletComponent.PlayerHealthDamagevalue = 6;
                    _bulletComponent.transform.LookAt(hit.point);
                    _bulletComponent.Direction = hit.point;
                }
            }
            bullet = null;
            AudioShootSource.Play();
        }
    }

    public void CheckVehicleHealth(float damage)
    {
        // Too small a dino leaves health unchanged.
        if (!_playerController.CanShootJeep)
        {
            Debug.Log("Need Bigger Dinosaur");
            return;
        }
        // The blast happens on the hit that takes health to zero.
        if (health > 0)
        {
            // Example: damage 40 takes health from 100 to 60, then 20, then -20 on the third hit,
            // which blasts the jeep; later hits skip the subtraction.
            health -= damage;
        }
        if (health <= 0 && !Blasted)
        {
            BlastVehicle(true);
        }
    }

    /// <summary>
    /// Shot jeeps get an upward kick; crushed or thrown ones (addForce false) keep what the dino
    /// gave them. Counted once, then back to the pool after three seconds.
    /// </summary>
    public void BlastVehicle(bool addForce)
    {
        if (Blasted) { return; }
        Blasted = true;
        // With the agent disabled, LateUpdate returns early, so the wreck neither moves nor fires.
        if (navMeshAgent) { navMeshAgent.enabled = false; }
        if (_rigidbody)
        {
            _rigidbody.useGravity = true;
            _rigidbody.isKinematic = false;
            if (addForce)
            {
                _rigidbody.AddForceAtPosition(Vector3.up * 10, transform.position, ForceMode.Impulse);
            }
        }
        if (BlastParticles) { BlastParticles.SetActive(true); }

        if (TargetManager.Instance)
        {
            TargetManager.Instance.DeathObject(LevelManager.TargetTypes.Jeeps);
        }
        // The tag stays cleared until ResetVehicle puts "Jeep" back.
        gameObject.tag = "Untagged";

        Invoke("ResetVehicle", 3f);
    }

    /// <summary>
    /// Restores the jeep to its pooled state and deactivates it so TargetManager can reuse it.
    /// </summary>
    void ResetVehicle()
    {
        Blasted = false;
        gameObject.tag = "Jeep";

        if (BlastParticles) { BlastParticles.SetActive(false); }
        health = 100;
        if (_rigidbody)
        {
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = true;
        }
        // Only the rotation is reset; the position stays where the wreck came to rest.
        transform.rotation = Quaternion.identity;
        if (navMeshAgent) { navMeshAgent.enabled = true; }

        this.gameObject.SetActive(false);
    }
}
}
