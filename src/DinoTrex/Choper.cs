/*
 * NavMesh helicopter enemy that chases the player, aims its turret and fires pooled bullets
 * alternately from two muzzle flashes. It spins its gun barrels while in range. CheckVehicleHealth
 * accepts damage only when the player controller allows shooting helicopters. At zero health it
 * drops under physics, hides its animator and agent, shows blast particles, reports the kill and
 * untags itself. Five seconds later ResetVehicle restores its starting state and deactivates it
 * for reuse.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace DinoTrex
{
    public class Choper : MonoBehaviour
    {
        private NavMeshAgent navMeshAgent;
        [Range(0, 100)]
        public float health = 100;
        private Rigidbody _rigidbody;
        private Animator animator;
        public Transform Player;
        public Transform TurretBase;
        public Transform Turret;
        [Header("NavMeshAgent Properties")]

        public float NavmeshAgentStoppingDistance = 300f;
        public float NavmeshAgentRadius = 25f;
        public float NavmeshAgentSpeed = 20f;
        public float fireRate = 1f;

        public GameObject BlastParticles;
        public GameObject[] MuzzelFlashs;
        public Transform[] GunTransforms;
        private bool Blasted;
        private NavMeshHit closeHitPosition;
        private PlayerController _playerController;
        private float lastShot;
        private Vector3 PlayerLookAtPosition;
        private GameObject bullet;
        private RaycastHit hit;
        /// <summary>
        /// Index of the muzzle flash used last; GetMuzzleFlash toggles it between 0 and 1.
        /// </summary>
        int count = 0;

        private void Awake()
        {

            // Snaps to the NavMesh within 500 units using area mask 1. If no point is found, no
            // agent is added and LateUpdate always returns early.
            if (NavMesh.SamplePosition(transform.position, out closeHitPosition, 500f, 1))
            {
                transform.position = closeHitPosition.position;
                gameObject.AddComponent<NavMeshAgent>();
                SetNavmeshProperties();
            }

            _rigidbody = GetComponent<Rigidbody>();
            animator = GetComponent<Animator>();
            // Cached once here, because CheckVehicleHealth reads it on every hit.
            _playerController = PlayerController.Instance;
            Invoke(nameof(GetCurrentPlayerTransform), 1f);
        }

        private void SetNavmeshProperties()
        {
            if (!navMeshAgent)
            {
                navMeshAgent = GetComponent<NavMeshAgent>();
                navMeshAgent.stoppingDistance = NavmeshAgentStoppingDistance;
                navMeshAgent.speed = NavmeshAgentSpeed;
                navMeshAgent.radius = NavmeshAgentRadius;
            }
        }

        private void GetCurrentPlayerTransform()
        {
            if (GameManager.Instance)
            {
                Player = GameManager.Instance.CurrentPlayer.transform;
            }
        }

        private void LateUpdate()
        {
            if (!GameManager.Instance.CanGamePlayResume)
                return;
            if (!Player)
                return;
            if (!navMeshAgent || !navMeshAgent.enabled)
                return;
            // After a blast, aiming, shooting and movement stop until ResetVehicle runs.
            if (Blasted)
                return;
            // get the player Position
            PlayerLookAtPosition = Player.position;
            // Aims 5 units above the player's pivot.
            PlayerLookAtPosition.y += 5f;
            // rotate the gun to pplayyer
            Turret.transform.LookAt(PlayerLookAtPosition);

            // shot while to player within the range
            if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
            {
                // Shots come at most once per fireRate seconds; lastShot starts at 0.
                if (Time.time > fireRate + lastShot)
                {
                    ShootPlayer();
                    lastShot = Time.time;
                }

                for (int i = 0; i < GunTransforms.Length; i++)
                {
                    if (GunTransforms[i])
                    {
                        // Each barrel spins 1000 degrees per second around its local z axis, but
                        // only while in range.
                        GunTransforms[i].Rotate(0.0f, 0.0f, 1000 * Time.deltaTime);
                    }
                }
            }
            // Nav meseh movement
            NavmeshMovement();
        }
        /// <summary>
        /// Function for move gameObject to player position
        /// </summary>
        private void NavmeshMovement()
        {
            navMeshAgent.SetDestination(Player.position);
        }

        /// <summary>
        /// Function for check the player have right to 
        /// shoot this vehicle
        /// </summary>
        /// <param name="damage"></param>
        public void CheckVehicleHealth(float damage)
        {

            if (!_playerController.CanShootHelicopter)
            {
                Debug.Log("Need Bigger Dinosaur");
                return;
            }

            // Damage that takes health to 0 or below destroys the helicopter.
            if (health > 0)
            {
                // Damage is subtracted only while health is positive. Health 5 hit for 5 becomes
                // 0, which triggers the blast.
                health -= damage;
            }
            if (health <= 0)
            {
                BlastVehicle();
            }

        }

        /// <summary>
        /// Function for Instantiateing the Bullet
        /// Instead of instatntiate we use Some kind of pooler
        /// where the bullet before are waiting to be enable.
        /// </summary>
        public void ShootPlayer()
        {
            if (ObjectPooler.Instance)
            {
                // If the "Bullet" pool has no free object, the shot is skipped.
                bullet = ObjectPooler.Instance.GetPooledObject("Bullet");
                if (bullet == null)
                { return; }
                bullet.SetActive(true);

                // Each shot leaves from the muzzle flash that GetMuzzleFlash has just shown.
                bullet.transform.position = GetMuzzleFlash();
                bullet.transform.parent = null;
                bullet.transform.LookAt(hit.point);

                Bullet bulletComponent = bullet.GetComponent<Bullet>();
                if (bulletComponent != null)
                {
                    // The ray is cast along the turret's forward axis, which LateUpdate has just
                    // pointed at the player.
                    if (Physics.Raycast(Turret.position, Turret.TransformDirection(Vector3.forward), out hit, Mathf.Infinity))
                    {
                        bulletComponent.hitPoint = hit;
                        // 14 damage per hit, higher than the Army's 4. Bullet restores 10 when
                        // disabled.
                        bulletComponent.PlayerHealthDamagevalue = 14;
                        bulletComponent.transform.LookAt(hit.point);
                        bulletComponent.Direction = hit.point;
                    }
                }
                bullet = null;
            }
        }

        /// <summary>
        /// Blastvehicle 
        /// </summary>
        private void BlastVehicle()
        {
            Blasted = true;
            if (navMeshAgent) { navMeshAgent.enabled = false; }

            if (_rigidbody)
            {
                // The body stops being kinematic and uses gravity, so it falls. It gets a backward
                // impulse of 10 in world space.
                _rigidbody.useGravity = true;
                _rigidbody.isKinematic = false;
                _rigidbody.AddForceAtPosition(Vector3.back * 10, transform.position, ForceMode.Impulse);
            }
            animator.enabled = false;

            if (BlastParticles)
            {
                BlastParticles.SetActive(true);
            }
            if (TargetManager.Instance)
            {
                TargetManager.Instance.DeathObject(LevelManager.TargetTypes.Helicopter);
            }

            // Without the "Choper" tag, Bullet no longer routes player hits to this helicopter.
            gameObject.tag = "Untagged";
            Invoke(nameof(ResetVehicle), 5f);
        }

        /// <summary>
        /// Reset vehicle
        /// </summary>
        private void ResetVehicle()
        {
            // Returns the pooled helicopter to its starting state: tag, health, kinematic body,
            // animator and agent.
            Blasted = false;
            gameObject.tag = "Choper";
            if (BlastParticles)
            {
                BlastParticles.SetActive(false);
            }
            health = 100;
            if (_rigidbody)
            {
                _rigidbody.useGravity = false;
                _rigidbody.isKinematic = true;
            }
            animator.enabled = true;
            if (navMeshAgent) { navMeshAgent.enabled = true; }
            // State is restored before deactivation, so the next activation starts at full health.
            gameObject.SetActive(false);
        }

        private Vector3 GetMuzzleFlash()
        {
            // All flashes are hidden first, so only the chosen one shows.
            for (int i = 0; i < MuzzelFlashs.Length; i++)
            {
                MuzzelFlashs[i].gameObject.SetActive(false);
            }

            // The first call moves count from 0 to 1, so the order is index 1, then 0, then 1.
            // MuzzelFlashs therefore needs at least two entries.
            if (count == 0)
            {
                count = 1;
            }
            else
            {
                count = 0;
            }
            MuzzelFlashs[count].gameObject.SetActive(true);
            return MuzzelFlashs[count].transform.position;
        }
    }
}
