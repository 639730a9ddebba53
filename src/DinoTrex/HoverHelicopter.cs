using UnityEngine;
using UnityEngine.AI;

namespace DinoTrex
{
    public class HoverHelicopter : MonoBehaviour
    {
        #region DECLARATION

        NavMeshAgent navMeshAgent;                              // NavMeshAgent Component
        Rigidbody _rigidbody;
        private Animator animator;
        public Transform Player;                                // Player Transform
        public Transform Turret;
        public Transform GunTransform;
        public GameObject MuzzelFlash;
        public GameObject BlastParticles;
        
        [Range(0, 100)]                                         // Min, Max  Health
        public float health = 100;                              // Enemy Health
        public float fireRate = 1;                              // Fire Rate
        
        PlayerController _playerController;
        
        private float lastShot;

        [Header("NavMeshAgent Properties")]                     // NavMeshAgent Header
        public float NavmeshAgentStoppingDistance=150f;           // NavMeshAgent Stopping Distance
        public float NavmeshAgentRadius = 25;                   // NavMeshAgent Radius
        public float NavmeshAgentSpeed = 15;                    // NavMeshAgent Speed

        NavMeshHit closeHitPosition;

        Vector3 PlayerLookAtPosition;
    
        GameObject      bullet;                                 // Bullet Cache
        RaycastHit      hit;                                    // RayCastHit Cache
        #endregion



        #region INITIALIZE

        /// <summary>
        /// Called when scene loads
        /// Initialize important throughout script
        /// </summary>
        void Awake()
        {
            // Snaps the helicopter onto the nearest point of the walkable area (area mask 1)
            // within 500 units. If none is found, no NavMeshAgent is added, so navMeshAgent stays
            // null and the drone stays put.
            if (NavMesh.SamplePosition(transform.position, out closeHitPosition, 500, 1))
            {
                transform.position = closeHitPosition.position;
                // The agent is added at runtime only after the object has been moved onto the
                // mesh, so it starts out placed on the mesh.
                gameObject.AddComponent<NavMeshAgent>();
                SetNavmeshProperties();
            }
            
            _rigidbody=GetComponent<Rigidbody>();
            animator = GetComponent<Animator>();
            _playerController = PlayerController.Instance;
        }

        void Start()
        {
            // Delayed by one second, presumably so GameManager has a CurrentPlayer by then. Until
            // this runs, Player may be unset and LateUpdate returns early.
            Invoke(nameof(GetCurrentPlayerTransform),1f);
        }

        void SetNavmeshProperties()
        {
            // Guard so the agent is looked up and configured only once.
            if (navMeshAgent==null)
            {
                navMeshAgent = GetComponent<NavMeshAgent>();
                navMeshAgent.stoppingDistance = NavmeshAgentStoppingDistance;
                navMeshAgent.speed = NavmeshAgentSpeed;                                                 // Set NavMeshAgent Speed
                navMeshAgent.radius = NavmeshAgentRadius;                                               // Set NavMeshAgent Radius
            }
        }

        private void GetCurrentPlayerTransform()
        {
            if (GameManager.Instance)
                Player = GameManager.Instance.CurrentPlayer.transform;
        }

        #endregion



        #region SHOOT PLAYER

        /// <summary>
        /// Shoot Player
        /// </summary>
        public void ShootPlayer()
        {
            if (ObjectPooler.Instance)
            {
                bullet = ObjectPooler.Instance.GetPooledObject("Bullet");
                if (bullet != null)
                {
                    bullet.SetActive(true);
                }

                // Turning the flash off then on restarts its effects on every shot. This happens
                // even when the pool returned no bullet.
                MuzzelFlash.SetActive(false);
                MuzzelFlash.SetActive(true);

                if (bullet == null)
                {
                    return;
                }
                
                bullet.transform.position = GunTransform.position;
                bullet.transform.parent = null;
                // hit still holds the previous shot's raycast, so this aims at the old point. The
                // raycast below re-aims the bullet when it has a Bullet component and the ray hits
                // something.
                bullet.transform.LookAt(hit.point);

                Bullet gunBullet = bullet.GetComponent<Bullet>();
                if (gunBullet != null)
                {
                    if (Physics.Raycast(Turret.position, Turret.TransformDirection(Vector3.forward), out hit,
                        Mathf.Infinity))
                    {
                        gunBullet.hitPoint = hit;

                        // Used For Bullet Damage - Can Be Changed
                        gunBullet.PlayerHealthDamagevalue = 10;
                        gunBullet.transform.LookAt(hit.point);
                        gunBullet.Direction = hit.point;
                    }
                }

                // Clears the cache so a later call cannot reuse this pooled object.
                bullet = null;
            }
        }



        #endregion



        #region UPDATE


        /// <summary>
        /// Called every frame
        /// Aim at player, shoot if in range and use NavMeshAgent to set destination towards player 
        /// </summary>
        void LateUpdate()
        {
            if (!GameManager.Instance.CanGamePlayResume)
            {
                return;
            }
            
            if (!Player)
            {
                return;
            }
            // The agent is disabled in BlastVehicle, so a crashed helicopter stops aiming and
            // moving here.
            if (!navMeshAgent || !navMeshAgent.enabled)
            {
                return;
            }

            PlayerLookAtPosition = Player.position;
            // Aims 5 units above the player's pivot rather than at their feet.
            PlayerLookAtPosition.y += 5f;
            
            Turret.transform.LookAt(PlayerLookAtPosition);
            // Uses the path distance left to the last destination as the range check. With the
            // default stopping distance of 150, the helicopter fires only once it is within 150
            // units along the path.
            if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)                        // Is Player In Range ?
            {
                // With fireRate = 1, shots are at least one second apart. A larger fireRate means
                // slower fire.
                if (Time.time>fireRate+lastShot)
                {
                    ShootPlayer();
                    
                    lastShot = Time.time;
                }
                
                // Spins the gun at 1000 degrees per second about its local z axis while in range,
                // whether or not a shot fired this frame.
                GunTransform.Rotate(0,0,1000*Time.deltaTime);
            }

            NavmeshMovement();
        }

        /// <summary>
        /// Translate NavMeshAgent Towards Player
        /// </summary>
        private void NavmeshMovement()
        {
            navMeshAgent.SetDestination(Player.position);                                               // Set NavMeshAgent Destination Towards Player
        }

        #endregion



        #region CHECK HEALTH

        /// <summary>
        /// Used To Check Enemy Health
        /// </summary>
        /// <param name="damage">Damage Received</param>
        public void CheckVehicleHealth(float damage)
        {
            // Damage counts only when the player's current dinosaur is allowed to hit drones.
            if (!_playerController.CanShootDrone)
            {
                Debug.Log("Need Bigger Dinosaur");
                return;
            }
            
            // The hit that takes health to zero or below blasts the vehicle.
            if (health > 0)                                                                             // health>0 ?
            {
                health -= damage;                                                                       // Reduce Damage
            }
            if (health <= 0)                                                                       // health<=0 ?
            {
                BlastVehicle();
            }
        }
        
        private void BlastVehicle()
        {
            if (navMeshAgent) { navMeshAgent.enabled = false; }
            
            if (_rigidbody)
            {
                _rigidbody.useGravity = true;
                _rigidbody.isKinematic=false;	
                _rigidbody.AddForceAtPosition(Vector3.back * 10, transform.position, ForceMode.Impulse);
            }

            animator.enabled = false;
            if (BlastParticles)
            {
                BlastParticles.SetActive(true);
            }

            if (TargetManager.Instance)
            {
                TargetManager.Instance.DeathObject(LevelManager.TargetTypes.Drone);
            }

            // Untagging keeps tag-based lookups from finding the wreck again. Disabling the script
            // stops LateUpdate, so the destroyed target is not counted again.
            gameObject.tag = "Untagged";
            enabled = false;
        }
        #endregion
    }
}
