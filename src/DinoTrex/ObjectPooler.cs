using System.Collections.Generic;
using UnityEngine;

namespace DinoTrex
{
    [System.Serializable]
    public class ObjectPoolItem
    {
        public GameObject ObjectToPool;
        public int AmountToPool;
        public bool ShouldExpand;
    }

    /// <summary>
    /// Keeps the bullets and impact effects set up in the inspector. An object counts as free while
    /// it is inactive, so callers hand objects back by deactivating them.
    /// </summary>
    public class ObjectPooler : MonoBehaviour
    {
        public static ObjectPooler Instance;

        public List<ObjectPoolItem> ItemsToPool;
        List<GameObject> pooledObjects = new List<GameObject>();

        void Awake()
        {
            Instance = this;
            foreach (ObjectPoolItem item in ItemsToPool)
            {
                for (int i = 0; i < item.AmountToPool; i++)
                {
                    AddPooledObject(item);
                }
            }
        }

        GameObject AddPooledObject(ObjectPoolItem item)
        {
            GameObject obj = Instantiate(item.ObjectToPool);
            obj.SetActive(false);
            pooledObjects.Add(obj);
            return obj;
        }

        /// <summary>
        /// Returns an inactive pooled object with this tag, a new one when its pool may grow, or
        /// null. The caller activates it.
        /// </summary>
        public GameObject GetPooledObject(string tag)
        {
            for (int i = 0; i < pooledObjects.Count; i++)
            {
                if (!pooledObjects[i].activeInHierarchy && pooledObjects[i].CompareTag(tag))
                {
                    return pooledObjects[i];
                }
            }
            foreach (ObjectPoolItem item in ItemsToPool)
            {
                if (item.ShouldExpand && item.ObjectToPool.CompareTag(tag))
                {
                    return AddPooledObject(item);
                }
            }
            return null;
        }
    }
}
