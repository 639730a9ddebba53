/*
 * Scene-wide singleton that moves all registered AI humans and cars from a single Update. On Start
 * it calls InitAI on every handler in the two nearby-area lists, then sets startMoving on each car
 * in allAICars. Each frame HumansMovement moves every live, started, non-eating human along its
 * moveDirection. A human switches to half-speed walking once it is more than 35 units from the
 * current player. CarsMovement moves each started car that is not braking and eases it toward its
 * rotateDirection. FindParabolaPath is a standalone helper that samples a quadratic Bezier curve.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace DinoTrex.AI
{
    public class GameAIHandler : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so if more than one handler exists, the last one to wake wins.
        /// </summary>
        public static GameAIHandler Instance { get; private set; }


        [SerializeField]
        private Vector3[] _directions;


        public Vector3[] Directions { get { return _directions; } }

        public List<AIHandler> playerNearestAreaAI = new List<AIHandler>();
        public List<AICarsHandler> playerNearestAreaAICars = new List<AICarsHandler>();

        [SerializeField]
        protected internal List<AIController> allAIHumans = new List<AIController>();

        [SerializeField]
        protected internal List<AICarController> allAICars = new List<AICarController>();


        /// <summary>
        /// This is compared against a squared distance, so it is squared before use: 35 × 35 =
        /// 1225, which is a 35-unit radius.
        /// </summary>
        private short maxDistanceWhileShooting = 35;

        private void Awake()
        {
            Instance = this;
        }


        private void Start()
        {
            // startMoving is only set after initialisation, and CarsMovement skips every car whose
            // startMoving is false.
            GenerateAI();

            foreach (AICarController vehicle in allAICars)
            {
                vehicle.startMoving = true;
            }
        }

        public void GenerateAI()
        {
            if (playerNearestAreaAI.Count != 0)
            {
                foreach (AIHandler aiHandler in playerNearestAreaAI)
                {
                    aiHandler.InitAI();
                }
            }

            if (playerNearestAreaAICars.Count != 0)
            {
                foreach (AICarsHandler carsHandler in playerNearestAreaAICars)
                {
                    carsHandler.InitAI();
                }
            }
        }


        // Update is called once per frame

        private void Update()
        {
            HumansMovement();
            CarsMovement();
        }


        private void HumansMovement()
        {
            // Null entries are skipped, not removed, so the list keeps its size.
            for (int i = 0; i < allAIHumans.Count; i++)
            {
                if (allAIHumans[i] == null) continue;

                if (allAIHumans[i].isDead) continue;

                if (!allAIHumans[i].startMoving) continue;

                if (allAIHumans[i].DinoEating) continue;


                // Once a human is walking, this check no longer runs for it, and nothing in this
                // method sets isWalking back to false. Example: a human 40 units away gives
                // sqrMagnitude 1600 > 1225, so it starts walking.
                if (!allAIHumans[i].isWalking && GameManager.Instance.CurrentPlayer)
                {
                    allAIHumans[i].distanceVectorToPlayer = allAIHumans[i].transform.position - GameManager.Instance.CurrentPlayer.transform.position;
                    allAIHumans[i].distanceToPlayer = allAIHumans[i].distanceVectorToPlayer.sqrMagnitude;
                    if (allAIHumans[i].distanceToPlayer > (maxDistanceWhileShooting * maxDistanceWhileShooting))
                    {
                        allAIHumans[i].isWalking = true;
                    }
                }

                if (allAIHumans[i].isWalking)
                {
                    // Walking moves at half of moveSpeed with animator MoveSpeed 1, so moveSpeed 6
                    // gives 3 units per second. The other branch moves at full speed with
                    // MoveSpeed 2.
                    allAIHumans[i].transform.position += (allAIHumans[i].moveDirection * (allAIHumans[i].moveSpeed / 2.0f) * Time.deltaTime);
                    allAIHumans[i].Animator.SetFloat("MoveSpeed", 1f);
                }
                else
                {
                    allAIHumans[i].transform.position += (allAIHumans[i].moveDirection * (allAIHumans[i].moveSpeed) * Time.deltaTime);
                    allAIHumans[i].Animator.SetFloat("MoveSpeed", 2f);
                }
            }
        }

        private void CarsMovement()
        {
            for (int i = 0; i < allAICars.Count; i++)
            {
                if (allAICars[i] == null) continue;
                if (!allAICars[i].startMoving) continue;
                // A braking car neither moves nor turns during that frame.
                if (!allAICars[i].brake)
                {
                    allAICars[i].transform.position += (allAICars[i].moveDirection * allAICars[i].speed * Time.deltaTime);
                    // The Slerp factor of deltaTime × 2 eases the car toward rotateDirection over
                    // several frames instead of snapping to it.
                    allAICars[i].transform.rotation = Quaternion.Slerp(allAICars[i].transform.rotation, allAICars[i].rotateDirection, Time.deltaTime * 2);
                }
            }
        }


        /// <summary>
        /// Samples a quadratic Bezier curve at t = 0.2, 0.4, 0.6, 0.8 and 1.0, returning 5 points;
        /// the start point at t = 0 is left out and the last point is end itself.
        /// </summary>
        public Vector3[] FindParabolaPath(Vector3 start, Vector3 middle, Vector3 end)
        {
            // Calculate quadratic bezier path

            List<Vector3> path = new List<Vector3>();
            for (int j = 1; j <= 5; j++)
            {
                float t = j * 0.2f;
                // Worked example with start (0,0,0), middle (0,10,0) and end (10,0,0) at t = 0.2:
                // the weights are 0.64, 0.32 and 0.04, which gives (0.4, 3.2, 0).
                Vector3 d = Mathf.Pow(1 - t, 2) * start + 2 * (1 - t) * t * middle + Mathf.Pow(t, 2) * end;
                path.Add(d);

            }

            return path.ToArray();
        }

    }
}
