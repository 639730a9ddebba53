/*
 * Drives one civilian or police character from its distance to Player. FixedUpdate checks whether
 * the player is near and alive; if so, civilians flee and police stop and shoot at intervals. The
 * fields startMoving, moveDirection and targetTransform hold the movement state, and waypoint
 * triggers, ChangePath and this class update them. Fleeing places a pooled detour waypoint 40
 * units away from the player, then uses timed Invoke calls to crawl, stop and head for it. Damage
 * scales the health bar; at zero a death animation plays, then DestroyThis resets, deactivates and
 * reports the character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using DinoTrex.Pooling;

namespace DinoTrex.AI
{
    public class AIController : MonoBehaviour
    {
        float horizontalInput, verticalInput;
        [SerializeField]
        protected internal float moveSpeed;
        [SerializeField]
        private float rotateSpeed;
        /// <summary>
        /// Compared with a squared distance in FixedUpdate, so the default 250 reacts at about 15.8
        /// units.
        /// </summary>
        [SerializeField]
        private float playerDistance = 250f;
        [SerializeField]
        protected internal bool isWalking;
        Animator m_animator;
        public Transform targetTransform;
        /// <summary>
        /// Temporary detour waypoint from the pool. While it is set, AIWayPoint triggers leave
        /// targetTransform alone; DynamicAIWayPoint clears it when the character arrives.
        /// </summary>
        [SerializeField]
        protected internal GameObject dynamicWaypoint;
        [SerializeField]
        protected internal bool IsPolice;
        [SerializeField]
        protected internal GameObject GunTransform;
        [SerializeField]
        protected internal bool isDead;
        /// <summary>
        /// Player and playerController are assigned by AIHandler.InitAI. FixedUpdate does nothing
        /// while Player is unset.
        /// </summary>
        [SerializeField]
        protected internal Transform Player;

        protected internal PlayerController playerController;

        protected internal float distanceToPlayer;
        protected internal Vector3 distanceVectorToPlayer;
        public bool EnableDebug;
        public GameObject ChangePathObject;
        /// <summary>
        /// While true, FixedUpdate skips all player checks; DestroyThis clears it.
        /// </summary>
        [SerializeField]
        protected internal bool DinoEating;
        protected internal Vector3 moveDirection;
        public Transform HeadPoint;
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private AudioClip[] ScreamClips;
        /// <summary>
        /// Set when the police shooting pose starts, and it also switches on the IK in
        /// OnAnimatorIK.
        /// </summary>
        private bool shootPlayer;
        private float lastShot;
        [Header("Health Bar Properties")]
        public GameObject healthbar;
        GameObject bullet;
        RaycastHit hit;
        public Animator Animator
        {
            get
            {
                return m_animator;
            }
        }
        /// <summary>
        /// Hit points, 0 to 100. A head hit removes 100 and any other hit removes 20.
        /// </summary>
        private short health = 100;
        Vector3 PlayerTransformPosition;
        Vector3 tempRotation = Vector3.zero;
        /// <summary>
        /// Makes the flee sequence start only once. FixedUpdate clears it when the player is out of
        /// range and no shooting is going on.
        /// </summary>
        [SerializeField]
        protected internal bool rotateAwayfromPlayer;
        private Vector3 awayDirection;
        private Vector3 playerShootPosition;
        private Vector3 localScale;
        [SerializeField]
        protected internal bool startMoving = true;
        Vector3 playerOffset = Vector3.zero;
        private void Awake()
        {
            m_animator = GetComponent<Animator>();
            // GetBoneTransform needs a humanoid Animator. HeadPoint is both the origin of the shot
            // raycast and the part that aims at the player.
            HeadPoint = m_animator.GetBoneTransform(HumanBodyBones.Head);
            if (GetComponentInChildren<ChangePath>())
            {
                ChangePathObject = GetComponentInChildren<ChangePath>().gameObject;
            }
        }

        private void FixedUpdate()
        {
            if (DinoEating)
            {
                return;
            }

            if (Player)
            {
                playerOffset = Player.position - transform.position;
                distanceToPlayer = playerOffset.sqrMagnitude;
                // A dead player counts as out of range.
                if (distanceToPlayer <= playerDistance && !playerController.isDead)
                {
                    if (IsPolice)
                    {
                        // The first frame in range only starts the shooting animation and halts
                        // the character; shots begin on later frames.
                        if (!shootPlayer)
                        {
                            shootPlayer = true;
                            m_animator.SetTrigger("Shooting");
                            startMoving = false;
                        }
                        else if (shootPlayer && Time.time > fireRate + lastShot)
                        {
                            // Shots are spaced by fireRate. With fireRate 1 and the last shot at
                            // 10.0 s, the next one fires once Time.time passes 11.0 s.
                            Shoot(RotateTowardsPlayer());
                            lastShot = Time.time;
                        }
                    }
                    else
                    {
                        RotateAwayFromPlayer();
                    }
                }
                else if (shootPlayer && IsPolice)
                {
                    // Leaving range after shooting ends the pose and resumes walking toward
                    // targetTransform.
                    startMoving = true;
                    isWalking = true;
                    m_animator.SetTrigger("Moving");
                    RotateTowardsTarget();
                    shootPlayer = false;
                }
                else
                {
                    // Lets a civilian flee again the next time the player comes close.
                    rotateAwayfromPlayer = false;
                }
            }
        }

        public float fireRate = 1.0f;

        public void Shoot(Vector3 targetPos)
        {
            if (ObjectPooler.Instance)
            {
                bullet = ObjectPooler.Instance.GetPooledObject("HumanBullet");

                if (bullet == null)
                {
                    return;
                }

                bullet.SetActive(true);

                bullet.transform.position = GunTransform.transform.position;
                bullet.transform.parent = null;
                // Aims at PlayerTransformPosition, the point 2 units above the player stored by
                // the last RotateTowardsPlayer call.
                bullet.transform.LookAt(PlayerTransformPosition);

                Bullet controller = bullet.GetComponent<Bullet>();

                if (controller != null)
                {
                    // If the head's forward ray hits something, the bullet is given that hit and
                    // turned toward its point; otherwise it keeps facing the player.
                    if (Physics.Raycast(HeadPoint.position, HeadPoint.TransformDirection(Vector3.forward), out hit, Mathf.Infinity))
                    {
                        Debug.DrawRay(HeadPoint.position, HeadPoint.TransformDirection(Vector3.forward) * hit.distance, Color.yellow);
                        Debug.Log("Did Hit " + hit.collider.tag);
                        controller.hitPoint = hit;
                        controller.transform.LookAt(hit.point);
                        controller.Direction = hit.point;
                    }

                }

                // Only the local reference is dropped; the pooled bullet stays active.
                bullet = null;
            }
        }
        public void StopMoving()
        {
            startMoving = false;
            // Zeroing MoveSpeed stops the walk animation as well as movement.
            m_animator.SetFloat("MoveSpeed", 0f);
        }


        /// <summary>
        /// Rotates to the target transform.
        /// </summary>
        public void RotateTowardsTarget()
        {
            // LookAt would tilt the body toward a higher or lower target, so only the yaw is kept.
            // moveDirection still keeps the full 3D direction.
            transform.LookAt(targetTransform);
            tempRotation = transform.localEulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            transform.rotation = Quaternion.Euler(tempRotation);
            moveDirection = (targetTransform.position - transform.position).normalized;
        }

        /// <summary>
        /// Rotates the character away from player if not already doing so.
        /// </summary>
        public void RotateAwayFromPlayer()
        {
            if (!rotateAwayfromPlayer)
            {
                rotateAwayfromPlayer = true;
                PlayScreamingSound();

                // Unit vector from the player through this character. For a player at (0,0,0) and
                // the character at (3,0,4) it is (0.6,0,0.8), so the detour lands at (27,0,36).
                awayDirection = (Player.transform.position - transform.position).normalized;
                awayDirection *= -1f;
                transform.LookAt(Player);
                dynamicWaypoint = PoolManager.Instance.InstantiateHumanAIWayPoint();
                dynamicWaypoint.SetActive(true);
                dynamicWaypoint.transform.position = transform.position + (awayDirection * 40f);
                // The detour remembers the current path target, so the character can rejoin its
                // route after reaching the detour.
                dynamicWaypoint.GetComponent<DynamicAIWayPoint>().targetTransform = targetTransform;
                StopMoving();
                // Half the time the character falls, left or right with equal odds, and recovers
                // through timed calls. Otherwise it turns to flee at once.
                if (Random.Range(0, 2) == 1)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        m_animator.SetTrigger("FallingRight");
                    }
                    else
                    {
                        m_animator.SetTrigger("FallingLeft");
                    }

                    // The crawl starts one second after the length of the clip now playing on
                    // layer 0. The turn toward the detour follows at 7 seconds either way.
                    Invoke("OnCrawlBack", m_animator.GetCurrentAnimatorClipInfo(0)[0].clip.length + 1f);
                    Invoke("LookAtTargetWithDelay", 7f);
                }
                else
                {
                    LookAtTargetWithDelay();
                }
            }
        }

        public void OnCrawlBack()
        {
            if (dynamicWaypoint == null)
            {
                // Without a detour the crawl heads for the path target; with one, it heads for the
                // detour waypoint.
                moveDirection = (targetTransform.position - transform.position).normalized;
            }
            else
            {
                moveDirection = (dynamicWaypoint.transform.position - transform.position).normalized;
            }

            startMoving = true;

            // The crawl lasts 3 seconds, then OnFootStepsEnd stops the character again.
            Invoke("OnFootStepsEnd", 3f);
        }
        public void OnFootStepsEnd()
        {
            StopMoving();
        }
        private void LookAtTargetWithDelay()
        {
            startMoving = true;
            isWalking = false;
            // Faces 10 units along awayDirection and switches the target to the detour if there is
            // one. RotateTowardsTarget then sets the final heading and moveDirection.
            transform.LookAt(transform.position + (awayDirection * 10f));
            if (dynamicWaypoint != null)
            {
                targetTransform = dynamicWaypoint.transform;
            }

            RotateTowardsTarget();
        }
        public Vector3 RotateTowardsPlayer()
        {
            // The aim point is the player's position raised 2 units. It is stored for Shoot and
            // also returned.
            PlayerTransformPosition = Player.transform.position;
            PlayerTransformPosition.y += 2f;
            transform.LookAt(Player);
            tempRotation = transform.localEulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            transform.rotation = Quaternion.Euler(tempRotation);
            // The head bone gets the full 3D aim, while the body turns by yaw only.
            HeadPoint.transform.LookAt(PlayerTransformPosition);
            playerShootPosition = Player.transform.position;
            playerShootPosition.y += 2f;
            return playerShootPosition;
        }
        /// <summary>
        /// Called by ChangePath. It drops a detour waypoint at pos, links it to the current target
        /// and sends the character to it.
        /// </summary>
        public void InstantiatePathChanger(Vector3 pos)
        {
            dynamicWaypoint = PoolManager.Instance.InstantiateHumanAIWayPoint();
            dynamicWaypoint.transform.position = pos;
            dynamicWaypoint.SetActive(true);
            dynamicWaypoint.GetComponent<DynamicAIWayPoint>().targetTransform = targetTransform;
            targetTransform = dynamicWaypoint.transform;
            RotateTowardsTarget();
            startMoving = true;
        }

        public void DecreaseHealth(string tag)
        {
            // A head collider kills outright with 100 damage. Any other hit does 20 and stops
            // walking if the character survives.
            if (tag.Equals("AI_Head"))
            { DecreaseHealth(100); }
            else
            {
                DecreaseHealth(20);
                if (!isDead)
                {
                    isWalking = false;
                }
            }
        }
        public void DecreaseHealth(short damage)
        {
            if (isDead)
            {
                return;
            }

            // The bar's x scale is health divided by 100; for example, 100 minus 20 gives 0.8.
            health -= damage;
            if (healthbar)
            {
                localScale = healthbar.transform.localScale;
                localScale.x = health / 100f;
                healthbar.transform.localScale = localScale;
            }
            if (health < 0)
            {
                health = 0;
            }

            // Police also hide their health bar and use the "Dead" trigger. Both branches call
            // DestroyThis after 3.15 seconds.
            if (health == 0)
            {
                if (!IsPolice && !isDead)
                {
                    isDead = true;
                    m_animator.SetTrigger("DeadAnimation");
                    Invoke("DestroyThis", 3.15f);
                }
                else if (!isDead)
                {
                    isDead = true;
                    if (healthbar)
                    {
                        healthbar.SetActive(false);
                    }
                    m_animator.SetTrigger("Dead");

                    Invoke("DestroyThis", 3.15f);
                }


            }
        }

        public void DestroyThis()
        {
            // Resets the character for reuse. isDead is cleared before DecreaseHealth(0), which
            // otherwise returns early; that call redraws the bar at full scale.
            GameAIHandler.Instance.allAIHumans.Remove(this);

            health = 100;
            isDead = false;
            if (healthbar) { healthbar.SetActive(true); }
            DecreaseHealth(0);
            DinoEating = false;
            m_animator.enabled = true;
            // The object is deactivated first. Then the death is reported to TargetManager as
            // Humans for civilians and Armys for police.
            gameObject.SetActive(false);

            if (TargetManager.Instance)
            {
                if (!IsPolice)
                {
                    TargetManager.Instance.DeathObject(LevelManager.TargetTypes.Humans);
                }
                else
                {
                    TargetManager.Instance.DeathObject(LevelManager.TargetTypes.Armys);
                }
            }
        }

        private void OnDisable()
        {
            // Sets the enabled flag back to true whenever OnDisable runs.
            enabled = true;
        }
        /** Animation IK Start **/

        public float weightIK;
        public float bodyWeight;
        public float headWeight;
        public float eyesWeight;
        public float clampWeight;

        public float leftHandWeight;
        public float rightHandWeight;

        public Transform LeftHandTarget;
        public Transform RightHandTarget;

        public Vector3 offset;

        /// <summary>
        /// IK applies only while shooting. The body and head look at Player plus offset, and the
        /// hands are pulled toward LeftHandTarget and RightHandTarget with their weights.
        /// </summary>
        void OnAnimatorIK(int layerIndex)
        {
            if (shootPlayer)
            {
                m_animator.SetLookAtWeight(weightIK, bodyWeight, headWeight, eyesWeight, clampWeight);
                m_animator.SetLookAtPosition(Player.position + offset);

                m_animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandWeight);
                m_animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightHandWeight);

                m_animator.SetIKPosition(AvatarIKGoal.LeftHand, LeftHandTarget.position);
                m_animator.SetIKPosition(AvatarIKGoal.RightHand, RightHandTarget.position);
            }
        }
        public void PlayAnimation(string triggerName)
        {
            m_animator.SetTrigger(triggerName);
        }
        public void PlayScreamingSound()
        {
            // A scream that is already playing is not interrupted. Otherwise a random clip is
            // picked; the int range excludes ScreamClips.Length.
            if (!audioSource.isPlaying)
            {
                audioSource.clip = ScreamClips[Random.Range(0, ScreamClips.Length)];
                audioSource.Play();
            }
        }
    }
}
