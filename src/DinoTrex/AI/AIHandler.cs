/*
 * Spawns civilians, or police when IsPolicePath is set, on random distinct child waypoints while
 * the player is in range, and removes them when the player leaves. Start caps the count by the
 * number of waypoints and matching prefabs. On entry, Update registers this handler in
 * GameAIHandler.playerNearestAreaAI and calls GenerateAI. InitAI takes pooled characters, resets
 * the per-use state of each AIController and aims it at its waypoint's target. It then adds it to
 * GameAIHandler.allAIHumans. GetRandomPoint gives other code a waypoint of this handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DinoTrex.Pooling;
namespace DinoTrex.AI
{
    public class AIHandler : MonoBehaviour
    {

        /// <summary>
        /// Characters per spawn round. Start caps it so each character gets its own waypoint and
        /// its own prefab.
        /// </summary>
        [SerializeField]
        private int maxAICount;

        /// <summary>
        /// Selects the police prefab list, in both Start and InitAI, in place of the civilian one.
        /// </summary>
        [SerializeField]
        private bool IsPolicePath;
        /// <summary>
        /// Squared before comparison in Update, so 50 means a squared distance of 2500.
        /// </summary>
        [SerializeField]
        private float minCloseDistance = 50.0f;

        private AIWayPoint[] _wayPoints;

        private int wayPointIndex;
        private int prefabIndex;

        private Vector3 direction;
        private float sqrDistance;

        private bool isInitializing;
        private bool isInitialized;

        private List<int> prefabsInstantiated = new List<int>();
        private List<GameObject> instantiatedAIObjects = new List<GameObject>();

        private void Awake()
        {
            _wayPoints = GetComponentsInChildren<AIWayPoint>();
        }

        private void Start()
        {
            // With 6 waypoints, 4 civilian prefabs and 10 requested, the count ends at 4.
            if (maxAICount > _wayPoints.Length)
            {
                maxAICount = _wayPoints.Length;
            }

            if (!IsPolicePath)
            {
                if (maxAICount > PoolManager.Instance.PrefabsAIHuman.Length)
                {
                    maxAICount = PoolManager.Instance.PrefabsAIHuman.Length;
                }
            }
            else
            {
                if (maxAICount > PoolManager.Instance.PrefabsAIPolice.Length)
                {
                    maxAICount = PoolManager.Instance.PrefabsAIPolice.Length;
                }
            }
        }

        /// <summary>
        /// Instantiating AI on their respective waypoints.
        /// </summary>
        public void InitAI()
        {
            // The flags block a second round until Update clears isInitialized after the player
            // leaves.
            if (isInitializing || isInitialized)
            {
                return;
            }

            isInitializing = true;

            for (int i = 0; i < _wayPoints.Length; i++)
            {
                _wayPoints[i].used = false;
            }

            prefabsInstantiated.Clear();

            for (int i = 0; i < maxAICount; i++)
            {
                // Retries until a free waypoint comes up. It ends only because the count never
                // exceeds the waypoint count.
                do
                {
                    wayPointIndex = Random.Range(0, _wayPoints.Length);
                }
                while
                (_wayPoints[wayPointIndex].used);
                
                _wayPoints[wayPointIndex].used = true;
                // Prefab retry against the list for this path type, bounded by the cap from Start.
                do
                {
                    if (!IsPolicePath)
                    {
                        prefabIndex = Random.Range(0, PoolManager.Instance.PrefabsAIHuman.Length);
                    }
                    else
                    {
                        prefabIndex = Random.Range(0, PoolManager.Instance.PrefabsAIPolice.Length);
                    }
                }
                while
                        (prefabsInstantiated.Contains(prefabIndex));


                prefabsInstantiated.Add(prefabIndex);

                GameObject tmpCharacter = null;
                if (!IsPolicePath)
                {
                    tmpCharacter = PoolManager.Instance.InstantiateHumanAI(prefabIndex);
                }
                else
                {
                    tmpCharacter = PoolManager.Instance.InstantiatePoliceAI(prefabIndex);
                }

                tmpCharacter.transform.position = _wayPoints[wayPointIndex].transform.position;
                tmpCharacter.transform.rotation = Quaternion.identity;
                tmpCharacter.SetActive(true);
                AIController tmpController = tmpCharacter.GetComponent<AIController>();
                tmpController.targetTransform = _wayPoints[wayPointIndex].TargetTransform;
                // AIController.FixedUpdate needs these player references before it reacts to the
                // player.
                tmpController.Player = GameManager.Instance.CurrentPlayer.transform;
                tmpController.playerController = GameManager.Instance.CurrentPlayer;
                tmpController.RotateTowardsTarget();

                // Re-enables the ChangePath obstacle sensor if the character has one.
                if (tmpController.ChangePathObject)
                {
                    tmpController.ChangePathObject.SetActive(true);
                }

                tmpController.startMoving = true;
                tmpController.DinoEating = false;
                // Any detour left on the character is deactivated and dropped, so path waypoints
                // can steer it again.
                if (tmpController.dynamicWaypoint)
                {
                    tmpController.dynamicWaypoint.SetActive(false);
                }
                tmpController.dynamicWaypoint = null;
                tmpController.rotateAwayfromPlayer = false;

                instantiatedAIObjects.Add(tmpCharacter);


                // Restores unit scale and a non-kinematic Rigidbody, whatever state the object had
                // before.
                tmpCharacter.transform.localScale = Vector3.one;
                tmpCharacter.GetComponent<Rigidbody>().isKinematic = false;
                GameAIHandler.Instance.allAIHumans.Add(tmpController);
            }

            isInitializing = false;
            isInitialized = true;
        }


        private void Update()
        {

            if (GameManager.Instance.CurrentPlayer == null)
            {
                return;
            }

            direction = GameManager.Instance.CurrentPlayer.transform.position - transform.position;
            sqrDistance = direction.sqrMagnitude;

            // Registration and GenerateAI happen once per entry; the Contains check stops them
            // repeating every frame.
            if (sqrDistance < minCloseDistance * minCloseDistance)
            {
                if (!GameAIHandler.Instance.playerNearestAreaAI.Contains(this))
                {
                    GameAIHandler.Instance.playerNearestAreaAI.Add(this);
                    GameAIHandler.Instance.GenerateAI();
                }
            }
            else
            {
                if (GameAIHandler.Instance.playerNearestAreaAI.Contains(this))
                {
                    GameAIHandler.Instance.playerNearestAreaAI.Remove(this);

                    // Unregisters and deactivates every character this handler spawned. Then it
                    // clears isInitialized so the next entry spawns a new set.
                    for (int i = 0; i < instantiatedAIObjects.Count; i++)
                    {
                        GameAIHandler.Instance.allAIHumans.Remove(instantiatedAIObjects[i].GetComponent<AIController>());
                        instantiatedAIObjects[i].SetActive(false);
                        instantiatedAIObjects[i].GetComponent<AIController>().startMoving = false;
                    }


                    instantiatedAIObjects.Clear();
                    isInitialized = false;
                }
            }
        }



        /// <summary>
        /// Returns a random waypoint of this handler.
        /// </summary>
        public AIWayPoint GetRandomPoint()
        {
            // Picks uniformly from all waypoints, whether used or not.
            return _wayPoints[Random.Range(0, _wayPoints.Length)];
        }


    }
}
