/*
 * Spawns AI cars on this object's child waypoints while the player is close, and removes them when
 * the player leaves. Awake collects the CarAIWayPoint children and Start caps the car count.
 * Update checks the player's distance every frame; on entry it registers this handler in
 * GameAIHandler.playerNearestAreaAICars and calls GenerateAI. InitAI puts each car on its own
 * random waypoint with its own random pooled prefab, and adds it to GameAIHandler.allAICars.
 */
using System.Collections.Generic;
using UnityEngine;
using DinoTrex.Pooling;
namespace DinoTrex.AI
{
    public class AICarsHandler : MonoBehaviour
    {
        /// <summary>
        /// Cars per spawn round. Start lowers it so it never exceeds the waypoint count or the AI
        /// car prefab count, and the pick loops in InitAI rely on that.
        /// </summary>
        [SerializeField]
        private int maxCarsCount;

        /// <summary>
        /// Radius around this handler in world units. Update squares it before comparing with the
        /// squared player distance, so 50 means 2500.
        /// </summary>
        [SerializeField]
        private float minDistance = 50.0f;

        private CarAIWayPoint[] _carAIWayPoints;

        private int wayPointIndex;
        private int prefabIndex;

        private Vector3 direction;
        private float sqrDistance;

        /// <summary>
        /// isInitializing stops InitAI from starting again during a round. isInitialized blocks a
        /// second round until Update clears it after the player leaves.
        /// </summary>
        private bool isInitializing;
        private bool isInitialized;

        /// <summary>
        /// Prefab indices used in the current round, so no two cars share a prefab.
        /// </summary>
        private List<int> prefabsInstantiated = new List<int>();
        private List<GameObject> instantiatedAIObjects = new List<GameObject>();

        private void Awake()
        {
            _carAIWayPoints = GetComponentsInChildren<CarAIWayPoint>();
        }

        private void Start()
        {
            // Each car needs a distinct waypoint and a distinct prefab. For example, 5 requested
            // with 4 waypoints and 3 prefabs gives 3.
            if (maxCarsCount > _carAIWayPoints.Length)
            {
                maxCarsCount = _carAIWayPoints.Length;
            }
            
            if (maxCarsCount > PoolManager.Instance.PrefabsAICar.Length)
            {
                maxCarsCount = PoolManager.Instance.PrefabsAICar.Length;
            }
        }


       
        /// <summary>
        /// Instantiating AI vehicles on their respective waypoints.
        /// </summary>
        public void InitAI()
        {
            if (isInitializing || isInitialized)
            {
                return;
            }

            isInitializing = true;

            for (int i = 0; i < _carAIWayPoints.Length ; i++)
            {
                _carAIWayPoints[i].used = false;
            }

            prefabsInstantiated.Clear();

            for (int i = 0; i < maxCarsCount; i++)
            {
                // Retries at random until an unused waypoint comes up. This only ends because the
                // count was capped to the number of waypoints.
                do
                {
                    wayPointIndex = Random.Range(0, _carAIWayPoints.Length);
                }
                while
                (_carAIWayPoints[wayPointIndex].used);

                _carAIWayPoints[wayPointIndex].used = true;


                // Same retry scheme for prefabs, bounded by the cap to the prefab count.
                do
                {
                    prefabIndex = Random.Range(0, PoolManager.Instance.PrefabsAICar.Length);
                }
                while
                        (prefabsInstantiated.Contains(prefabIndex));

                prefabsInstantiated.Add(prefabIndex);

                GameObject tmpCharacter = PoolManager.Instance.InstantiateCarAI(prefabIndex);
                AICarController tmpController = tmpCharacter.GetComponent<AICarController>();
                tmpCharacter.transform.position = _carAIWayPoints[wayPointIndex].transform.position;
                tmpCharacter.transform.rotation = Quaternion.identity;
                tmpCharacter.SetActive(true);
                // The target is set first because RotateTowardsTarget turns the car toward it.
                tmpController.target = _carAIWayPoints[wayPointIndex].TargetTransform;
                tmpController.RotateTowardsTarget();
                tmpController.startMoving = true;
                tmpController.brake = false;
                if(tmpCharacter.GetComponent<VehicleBlast>())
                {
                    tmpCharacter.GetComponent<VehicleBlast>().ResetVehicle();
                }
                instantiatedAIObjects.Add(tmpCharacter);

                GameAIHandler.Instance.allAICars.Add(tmpController);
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

            if (sqrDistance < minDistance * minDistance)
            {
                // The Contains check makes registration and GenerateAI happen once per entry into
                // the radius, not every frame.
                if (!GameAIHandler.Instance.playerNearestAreaAICars.Contains(this))
                {
                    GameAIHandler.Instance.playerNearestAreaAICars.Add(this);
                    GameAIHandler.Instance.GenerateAI();
                }
            }
            else
            {
                if (GameAIHandler.Instance.playerNearestAreaAICars.Contains(this))
                {
                    GameAIHandler.Instance.playerNearestAreaAICars.Remove(this);

                    for (int i = 0; i < instantiatedAIObjects.Count; i++)
                    {
                        GameAIHandler.Instance.allAICars.Remove(instantiatedAIObjects[i].GetComponent<AICarController>());
                        instantiatedAIObjects[i].SetActive(false);
                        instantiatedAIObjects[i].GetComponent<AICarController>().startMoving = false;
                    }


                    instantiatedAIObjects.Clear();
                    // Clearing this lets the next InitAI spawn a fresh set when the player
                    // returns.
                    isInitialized = false;
                }
            }
        }
    }
}
