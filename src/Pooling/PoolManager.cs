/*
 * Pools AI humans, police, cars and their waypoints. Awake builds one list per human, police and
 * car prefab and pre-creates inactive human and police instances. Each Instantiate* method returns
 * the first pooled object that is inactive in the hierarchy; if there is none, it creates one,
 * parents it under the pool, registers it and returns it inactive. An object stays reusable until
 * it is activated and becomes free again once deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DinoTrex.Pooling
{
    public class PoolManager : MonoBehaviour
    {
        [SerializeField] private GameObject[] _prefabsAIHuman;
        [SerializeField] private GameObject _prefabAIHumanWayPoint;
        [SerializeField] private GameObject[] _prefabsAICar;
        [SerializeField] private GameObject _prefabCarAIWayPoint;

        [SerializeField] private GameObject[] _prefabsAIPolice;
        /// <summary>
        /// The outer list index matches the prefab array index, so index i always refers to
        /// PrefabsAIHuman[i].
        /// </summary>
        private List<List<GameObject>> humanAIPrefabs = new List<List<GameObject>>();
        private List<GameObject> humanAIWayPoints = new List<GameObject>();
        private List<List<GameObject>> carAIPrefabs = new List<List<GameObject>>();
        protected internal List<GameObject> carAIWayPoints = new List<GameObject>();
        private List<List<GameObject>> PoliceAIPrefabs = new List<List<GameObject>>();
        public static PoolManager Instance
        {
            get;
            private set;
        }
        public GameObject[] PrefabsAIHuman { get { return _prefabsAIHuman; } }
        public GameObject[] PrefabsAICar { get { return _prefabsAICar; } }

        private void Awake()
        {
            Instance = this;

            // Every per-prefab list must exist before prefilling, because InstantiateHumanAI
            // indexes straight into humanAIPrefabs.
            for (short i = 0; i < PrefabsAIHuman.Length; i++)
            {
                humanAIPrefabs.Add(new List<GameObject>());
            }
            for (short i = 0; i < PrefabsAIHuman.Length; i++)
            {
                for (short j = 0; j < 2; j++)
                {
                    InstantiateHumanAI(i);
                }
            }

           

            for (short i = 0; i < PrefabsAIPolice.Length; i++)
            {
                PoliceAIPrefabs.Add(new List<GameObject>());
            }
            for (short i = 0; i < PrefabsAIPolice.Length; i++)
            {
                for (short j = 0; j < 2; j++)
                {
                    InstantiatePoliceAI(i);
                }
            }


            // Car lists start empty, so the first InstantiateCarAI call for each index creates an
            // instance.
            for (short i = 0; i < PrefabsAICar.Length; i++)
            {
                carAIPrefabs.Add(new List<GameObject>());
            }
        }

        /// <summary>
        /// index must be a valid prefab index. The search is a linear scan that returns the first
        /// inactive match.
        /// </summary>
        public GameObject InstantiateHumanAI(int index)
        {
            for (int i = 0; i < humanAIPrefabs[index].Count; i++)
            {
                if (!humanAIPrefabs[index][i].activeInHierarchy)
                {
                    return humanAIPrefabs[index][i];
                }
            }
            GameObject _go = Instantiate(PrefabsAIHuman[index]);
            _go.transform.SetParent(transform);

            humanAIPrefabs[index].Add(_go);
            // Deactivated after registration, so a fresh object also counts as free to the next
            // search until it is activated.
            _go.SetActive(false);
            return _go;
        }

        public GameObject InstantiateHumanAIWayPoint()
        {
            for (int i = 0; i < humanAIWayPoints.Count; i++)
            {
                if (!humanAIWayPoints[i].activeInHierarchy)
                {
                    return humanAIWayPoints[i];
                }
            }
            GameObject _go = Instantiate(_prefabAIHumanWayPoint);
            _go.transform.SetParent(transform);

            humanAIWayPoints.Add(_go);
            _go.SetActive(false);
            return _go;
        }
        public GameObject[] PrefabsAIPolice { get { return _prefabsAIPolice; } }
        public GameObject InstantiatePoliceAI(int index)
        {
            for (int i = 0; i < PoliceAIPrefabs[index].Count; i++)
            {
                if (!PoliceAIPrefabs[index][i].activeInHierarchy)
                {
                    return PoliceAIPrefabs[index][i];
                }
            }
            GameObject _go = Instantiate(PrefabsAIPolice[index]);
            _go.transform.SetParent(transform);

            PoliceAIPrefabs[index].Add(_go);
            _go.SetActive(false);
            return _go;
        }

        public GameObject InstantiateCarAI(int index)
        {
            for (int i = 0; i < carAIPrefabs[index].Count; i++)
            {
                if (!carAIPrefabs[index][i].activeInHierarchy)
                {
                    return carAIPrefabs[index][i];
                }
            }
            GameObject _go = Instantiate(PrefabsAICar[index]);
            _go.transform.SetParent(transform);

            carAIPrefabs[index].Add(_go);
            _go.SetActive(false);
            return _go;
        }
        public GameObject InstantiateCarAIWayPoint()
        {
            for (int i = 0; i < carAIWayPoints.Count; i++)
            {
                if (!carAIWayPoints[i].activeInHierarchy)
                {
                    return carAIWayPoints[i];
                }
            }
            GameObject _go = Instantiate(_prefabCarAIWayPoint);
            _go.transform.SetParent(transform);

            carAIWayPoints.Add(_go);
            _go.SetActive(false);
            return _go;
        }
    }
}
