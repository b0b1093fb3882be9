using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// This class handles all the different pools.
    /// This class is a singleton.
    /// </summary>
    [ExecuteAlways]
    public sealed class ObjectPoolerManager : MonoBehaviour
    {
        #region Variables

        private static ObjectPoolerManager _instance;

        // Dictionary<PoolTag, Queue<ObjectPool>
        private readonly Dictionary<string, Queue<GameObject>>
            _poolDictionary = new Dictionary<string, Queue<GameObject>>();

        #endregion

        #region Properties

        public static ObjectPoolerManager Instance => _instance;

        #endregion

        #region Functions

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // Awake also runs in edit mode because of ExecuteAlways, so pools are cleared before
            // the singleton is set.
            _poolDictionary.Clear();
            Singleton.Make(ref _instance, this);
        }

        /// <summary>
        /// Adds a pooler to the manager.
        /// </summary>
        /// <param name="objectPooler">Pooler to add</param>
        public void AddPooler(ObjectPooler objectPooler)
        {
            // Each pool pre-instantiates pool.size inactive copies, parented to this manager.
            foreach (var pool in objectPooler.Pools)
            {
                var objectPool = new Queue<GameObject>();

                for (int i = 0; i < pool.size; i++)
                {
                    var obj = Instantiate(pool.prefab, transform);
                    obj.SetActive(false);
                    objectPool.Enqueue(obj);
                }

                // Dictionary.Add throws if the tag already exists, so no two registered pools may
                // share a tag.
                _poolDictionary.Add(pool.tag, objectPool);
            }
        }

        /// <summary>
        /// Removes a pooler from the manager.
        /// </summary>
        /// <param name="objectPooler">Pooler to be removed</param>
        public void RemovePooler(ObjectPooler objectPooler)
        {
            foreach (var pool in objectPooler.Pools)
            {
                // Only the queue is dropped. Instances already created stay as children of this
                // manager.
                _poolDictionary.Remove(pool.tag);
            }
        }

        /// <summary>
        /// Spawns an object from a pool.
        /// </summary>
        /// <param name="poolTag">Tag of pool from object is desired.</param>
        /// <param name="position">Position where the object is going to be placed.</param>
        /// <param name="rotation">Rotation of the object.</param>
        /// <returns>The spawned object. Null if poolTag is not valid.</returns>
        public static GameObject Spawn(string poolTag, Vector3 position, Quaternion rotation)
        {
            var poolDictionary =
                _instance._poolDictionary; // It's easier to write poolDictionary than _instance._poolDictionary.
            // Returns null for an unknown tag.
            if (!poolDictionary.TryGetValue(poolTag, out var pool)) return null; // Doesn't exist.

            // Round-robin: the oldest object is taken and queued again at the back. With size 3,
            // the fourth spawn reuses the first object even if it is still active. A pool of size
            // 0 throws here.
            var spawnObject = pool.Dequeue();
            spawnObject.SetActive(true);
            spawnObject.transform.SetPositionAndRotation(position, rotation);

            // OnSpawn runs after activation and placement.
            if (spawnObject.TryGetComponent(out IPooledObject pooledObject)) pooledObject.OnSpawn();

            poolDictionary[poolTag].Enqueue(spawnObject);

            return spawnObject;
        }

        /// <summary>
        /// Spawns an object from a pool, and then returns one of its components.
        /// </summary>
        /// <param name="poolTag">Tag of pool from object is desired.</param>
        /// <param name="position">Position where the object is going to be placed.</param>
        /// <param name="rotation">Rotation of the object.</param>
        /// <typeparam name="T">Filter</typeparam>
        /// <returns>The spawned object.</returns>
        public static T Spawn<T>(string poolTag, Vector3 position, Quaternion rotation)
        {
            var spawnObject = Spawn(poolTag, position, rotation);
            // Returns default when the tag is unknown.
            return spawnObject ? spawnObject.GetComponent<T>() : default;
        }

        #endregion
    }
}
