/*
 * Runs one enemy tank that chases the player over the NavMesh, turns its turret toward the player
 * and fires pooled bullets once it is within stopping distance. Awake snaps the tank onto the
 * NavMesh and adds and configures an agent. Start looks up the current player one second later.
 * LateUpdate then steers and shoots each frame while the Blasted flag is clear. A lethal hit sets
 * Blasted, reports the kill to TargetManager and, three seconds later, restores the tank and
 * deactivates it, which lets TargetManager's pool reuse it.
 */
using UnityEngine;
using UnityEngine.AI;
using DinoTrex;

namespace DinoTrex{
public class TankVehicle : MonoBehaviour
{
    [Range(0f, 100f)] public float health = 100f;
    /// <summary>
    /// Minimum gap in seconds between shots, compared against Time.time in LateUpdate.
    /// </summary>
    public float fireRate = 1f;
    public Transform TurretBase;
    public Transform Turret;
    public Transform Player;
    public GameObject BlastParticles;
    public GameObject TankMesh;

    [Header("NavMeshAgent Properties")]
    public float NavmeshAgentStoppingDistance = 40;
    public float NavmeshAgentRadius = 8;
    public float NavmeshAgentSpeed = 15;
    public NavMeshAgent navMeshAgent;
    
    Rigidbody _rigidbody;
    public Transform ShootPivot;
    AudioSource AudioShootSource;

    PlayerController _playerController;
    NavMeshHit closeHitPosition;
    Vector3 PlayerLookAtPosition;
    Quaternion turretRotation;
    Quaternion turretRotationPrevious;

    bool Blasted;
    float lastShot;
    GameObject bullet;
    RaycastHit hit;

    void Awake()
    {

        // Search radius 500 with area mask 1; without a hit no agent is added and the tank stands
        // still.
        if (NavMesh.SamplePosition(transform.position, out closeHitPosition, 500f, 1))
        {
            // The tank is moved onto the sampled NavMesh point before the agent is added, so the
            // new agent starts on the mesh.
            transform.position = closeHitPosition.position;
            gameObject.AddComponent<NavMeshAgent>();
            // Must come after AddComponent, because SetNavmeshProperties fetches the agent that
            // was just added.
            SetNavmeshProperties();
        }

        _rigidbody = this.GetComponent<Rigidbody>();
        // ShootPivot must carry an AudioSource, since ShootPlayer plays it on every shot.
        AudioShootSource = ShootPivot.GetComponent<AudioSource>();
        if (BlastParticles) { BlastParticles.SetActive(false); }
        _playerController = PlayerController.Instance;
    }

    private void SetNavmeshProperties()
    {
        // Settings are applied only when the field is still empty, so an agent assigned in the
        // Inspector keeps its own values.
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
        // Until this runs, Player is null unless it was assigned in the Inspector, and LateUpdate
        // returns early.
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
        if (!navMeshAgent || !navMeshAgent.enabled) { return; }
        if (!navMeshAgent.isOnNavMesh) { return; }
        if (Blasted) { return; }

        PlayerLookAtPosition = Player.position;
        // The turret aims 5 units above the player's position, while the base turns toward the
        // unraised position.
        PlayerLookAtPosition.y += 5;

        // Firing happens only inside stopping distance (40 by default), but the destination is
        // still refreshed every frame below.
        if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance) //done with path
        {
            Turret.transform.LookAt(PlayerLookAtPosition);

            // The y and w quaternion components come from the new look rotation, while x and z are
            // carried over from the previous one. The base then turns a fraction 5*deltaTime of
            // the way, about 0.083 at 60 fps, so it eases toward the player instead of snapping.
            turretRotationPrevious = TurretBase.rotation;
            TurretBase.transform.LookAt(Player.position);
            turretRotation = TurretBase.rotation;
            turretRotation.x = turretRotationPrevious.x;
            turretRotation.z = turretRotationPrevious.z;
            TurretBase.rotation = Quaternion.Slerp(turretRotationPrevious, turretRotation, 5 * Time.deltaTime);

            // With fireRate 1 there is at most one shot per second; lastShot starts at 0, so the
            // first shot comes once Time.time passes 1.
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
            // A null result means the pool had nothing to give, and the shot and its sound are
            // skipped.
            bullet = ObjectPooler.Instance.GetPooledObject("Bullet");
            if (bullet == null)
            {
                return;
            }
            bullet.SetActive(true);
            bullet.transform.position = ShootPivot.position;
            // The bullet is detached so that it moves in world space rather than with a parent.
            bullet.transform.parent = null;
            bullet.transform.LookAt(hit.point);

            Bullet _bulletComponent = bullet.GetComponent<Bullet>();
            if (_bulletComponent != null)
            {
                // Raycast along the turret's forward axis with unlimited range; only on a hit does
                // the bullet receive the hit data, 8 damage and a target point.
                if (Physics.Raycast(Turret.position, Turret.TransformDirection(Vector3.forward), out hit, Mathf.Infinity))
                {
                    _bulletComponent.hitPoint = hit;
                    _bulletComponent.PlayerHealthDamagevalue = 8;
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
        // While the player controller disallows it, every hit is ignored and health stays
        // unchanged.
        if (!_playerController.CanShootTank)
        {
            Debug.Log("Need Bigger Dinosaur");
            return;
        }
        // The blast happens on the hit that takes health to zero.
        if (health > 0)
        {
            health -= damage;
        }
        if (health <= 0 && !Blasted)
        {
            BlastVehicle();
        }
    }

    void BlastVehicle()
    {
        // Blasted makes LateUpdate return early, so the wreck neither moves nor shoots.
        Blasted = true;
        if (navMeshAgent) { navMeshAgent.enabled = false; }
        if (_rigidbody)
        {
            _rigidbody.useGravity = true;
            _rigidbody.isKinematic = false;
            // The body is switched from kinematic to dynamic and kicked upward by a 10-unit
            // impulse at its own centre.
            _rigidbody.AddForceAtPosition(Vector3.up * 10, transform.position, ForceMode.Impulse);
        }
        if (BlastParticles) { BlastParticles.SetActive(true); }
        if (TankMesh) { TankMesh.SetActive(false); }


        if (TargetManager.Instance)
        {
            // TargetManager counts this as a Tanks kill and may spawn a replacement.
            TargetManager.Instance.DeathObject(LevelManager.TargetTypes.Tanks);
        }
        // The tag stays cleared while the tank is a wreck and is set back to "Tank" in
        // ResetVehicle.
        gameObject.tag = "Untagged";

        Invoke("ResetVehicle", 3f);
    }

    void ResetVehicle()
    {
        Blasted = false;
        gameObject.tag = "Tank";

        if (BlastParticles) { BlastParticles.SetActive(false); }
        if (TankMesh) { TankMesh.SetActive(true); }
        health = 100;
        if (_rigidbody)
        {
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = true;
        }
        if (navMeshAgent) { navMeshAgent.enabled = true; }

        // Deactivating is the last step; TargetManager's pool hands out inactive objects, so this
        // tank becomes available for a new spawn.
        this.gameObject.SetActive(false);
    }
}
}
