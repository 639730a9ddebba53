/*
 * NavMesh-driven soldier that chases the current player and fires pooled bullets once it is within
 * stopping distance, using IK to aim its head and hands. Awake snaps it to the NavMesh, then adds
 * and configures an agent; the player transform is fetched one second later. Update waits for
 * gameplay, the player and an enabled on-mesh agent. It then picks the Shooting or Moving trigger,
 * fires at fireRate and re-targets the player. DecreaseHealth scales a health bar. At zero it
 * reports the kill, untags the object and deactivates it after five seconds. OnDisable then
 * restores full health for reuse.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace DinoTrex
{
    public class Army : MonoBehaviour
    {
        [HideInInspector]
        public NavMeshAgent navMeshAgent;
        [HideInInspector]
        public Animator animator;
        public Transform Player;
        public Transform GunTransform;

        [SerializeField]
        protected internal bool isDead;

        [Range(0, 100)]
        public float health = 100;
        public GameObject healthbar;
        public float fireRate = 1f;

        [Header("NavMeshAgent Properties")]

        public float NavmeshAgentStoppingDistance = 20f;
        public float NavmeshAgentRadius = .5f;
        public float NavmeshAgentSpeed = 10f;
        /// <summary>
        /// Holds the Time.time of the previous shot. Because it starts at 0, the first shot needs
        /// Time.time &gt; fireRate.
        /// </summary>
        private float lastShot;

        private NavMeshHit closeHitPosition;
        private GameObject bullet;
        private RaycastHit hit;
        private Vector3 localScale;
        public float weightIK;
        public float bodyWeight, headWeight, eyesWeight, clampWeight, leftHandWeight, rightHandWeight;
        public Transform LeftHandTarget, RightHandTarget;
        public Vector3 offset;
        public bool shootPlayer;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            // Searches within 500 units using area mask 1. If no point is found, no agent is added
            // and this soldier never moves or shoots.
            if (NavMesh.SamplePosition(transform.position, out closeHitPosition, 500f, 1))
            {
                transform.position = closeHitPosition.position;
                gameObject.AddComponent<NavMeshAgent>();
                SetNavmeshProperties();
            }

            // Player stays unassigned for about a second, and Update returns early until then.
            Invoke(nameof(GetCurrentPlayerTransform), 1f);
        }

        private void SetNavmeshProperties()
        {
            // The agent is configured only on the first call; later calls leave it untouched.
            if (!navMeshAgent)
            {
                navMeshAgent = GetComponent<NavMeshAgent>();
                navMeshAgent.stoppingDistance = NavmeshAgentStoppingDistance;
                navMeshAgent.speed = NavmeshAgentSpeed;
                navMeshAgent.radius = NavmeshAgentRadius;
                // In Unity, lower avoidance priority values are more important, so other agents
                // tend to yield to this one.
                navMeshAgent.avoidancePriority = 10;
            }
        }

        private void GetCurrentPlayerTransform()
        {
            if (GameManager.Instance)
            {
                Player = GameManager.Instance.CurrentPlayer.transform;
            }
        }

        private void Update()
        {
            if (!GameManager.Instance.CanGamePlayResume)
                return;
            if (!Player)
                return;

            if (!navMeshAgent || !navMeshAgent.enabled)
                return;

            // Turning the agent off and on makes it try again to attach to the NavMesh. Movement
            // and shooting resume on a later frame.
            if (!navMeshAgent.isOnNavMesh)
            {
                navMeshAgent.enabled = false;
                navMeshAgent.enabled = true;
                return;
            }

            // if the AI in Go position
            if (navMeshAgent.remainingDistance < navMeshAgent.stoppingDistance)
            {
                // A trigger is set every frame while in range. With the default stopping distance
                // of 20, it fires when less than 20 units of path remain.
                animator.SetTrigger("Shooting");
                shootPlayer = true;
            }
            else
            {
                animator.SetTrigger("Moving");
                shootPlayer = false;
            }


            // Shoot Player
            if (shootPlayer && !isDead)
            {
                if (Time.time > fireRate + lastShot)
                {
                    // offset shifts the aim point away from the player's pivot, for example upward
                    // toward the body.
                    Shoot(Player.position + offset);
                    lastShot = Time.time;
                }
            }

            // Nav mesh Movement
            NavmeshMovement();
        }

        /// <summary>
        /// Function for move gameObject to player position
        /// and slowly rotate to player position
        /// </summary>
        private void NavmeshMovement()
        {
            if (navMeshAgent && navMeshAgent.isOnNavMesh)
            {
                // The destination is refreshed every frame, so the soldier keeps following a
                // moving player.
                navMeshAgent.SetDestination(Player.position);
            }

            // LookAt turns the whole transform toward the player, including pitch.
            transform.LookAt(Player.position);
        }

        /// <summary>
        /// Function for Instantiateing the Bullet
        /// Instead of instatntiate we use Some kind of pooler
        /// where the bullet before are waiting to be enable.
        /// </summary>
        /// <param name="targetPos"></param>
        public void Shoot(Vector3 targetPos)
        {
            if (ObjectPooler.Instance)
            {
                // If the "HumanBullet" pool has no free object, this shot is skipped.
                bullet = ObjectPooler.Instance.GetPooledObject("HumanBullet");
                if (bullet == null)
                { return; }
                bullet.SetActive(true);

                bullet.transform.position = GunTransform.transform.position;
                bullet.transform.parent = null;
                bullet.transform.LookAt(hit.point);

                Bullet bulletComponent = bullet.GetComponent<Bullet>();
                if (bulletComponent != null)
                {
                    // The ray runs from the gun's forward axis with unlimited range. If it hits
                    // nothing, the bullet's target fields keep their earlier values.
                    if (Physics.Raycast(GunTransform.position, GunTransform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity))
                    {
                        Debug.DrawRay(GunTransform.position, GunTransform.TransformDirection(Vector3.forward) * hit.distance, Color.yellow);
                        bulletComponent.hitPoint = hit;
                        // Bullet resets this to 10 in its OnDisable, so each shot sets its own
                        // damage.
                        bulletComponent.PlayerHealthDamagevalue = 4;
                        bulletComponent.transform.LookAt(hit.point);
                        bulletComponent.Direction = hit.point;
                    }
                }
                bullet = null;
            }
        }

        /// <summary>
        /// Function For Decreasing the health 
        /// </summary>
        /// <param name="damage"></param>
        public void DecreaseHealth(float damage)
        {
            if (isDead)
                return;

            health = health - damage;

            if (healthbar)
            {
                localScale = healthbar.transform.localScale;
                // Bar width follows health out of 100: health 60 gives an x scale of 0.6.
                localScale.x = health / 100.0f;
                healthbar.transform.localScale = localScale;
            }

            if (health < 0) health = 0;

            if (health == 0 && !isDead)
            {
                isDead = true;
                if (healthbar)
                {
                    healthbar.SetActive(false);
                }
                animator.SetTrigger("Dead");
                // DestroyThis removes the "AIArmy" tag, so Bullet stops routing player hits to
                // this soldier.
                DestroyThis();
                // ResetArmy deactivates the object after five seconds, which triggers the resets
                // in OnDisable.
                Invoke(nameof(ResetArmy), 5f);
            }

        }

        public void DestroyThis()
        {
            if (TargetManager.Instance)
            {
                TargetManager.Instance.DeathObject(LevelManager.TargetTypes.Armys);
            }
            gameObject.tag = "Untagged";
        }

        private void OnEnable()
        {
            gameObject.tag = "AIArmy";
            if (navMeshAgent) { navMeshAgent.enabled = true; }

            // The soldier is re-snapped to the NavMesh each time it is re-enabled from the pool.
            if (NavMesh.SamplePosition(transform.position, out closeHitPosition, 500f, 1))
            {
                transform.position = closeHitPosition.position;
            }
            transform.localScale = Vector3.one;
        }

        private void OnDisable()
        {
            isDead = false;
            health = 100;
            if (healthbar)
            {
                healthbar.SetActive(true);
            }
            // Called with zero damage after health is restored, to redraw the bar at full width.
            DecreaseHealth(0);
            if (navMeshAgent) { navMeshAgent.enabled = true; }
        }

        private void ResetArmy()
        {
            gameObject.SetActive(false);
        }
        private void OnAnimatorIK(int layerIndex)
        {
            // IK is applied only while shooting. LeftHandTarget and RightHandTarget must then be
            // assigned.
            if (shootPlayer)
            {
                animator.SetLookAtWeight(weightIK, bodyWeight, headWeight, eyesWeight, clampWeight);
                animator.SetLookAtPosition(Player.position + offset);

                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandWeight);
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightHandWeight);

                animator.SetIKPosition(AvatarIKGoal.LeftHand, LeftHandTarget.position);
                animator.SetIKPosition(AvatarIKGoal.RightHand, RightHandTarget.position);
            }
        }
    }
}
