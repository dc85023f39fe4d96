using System.Collections.Generic;
using UnityEngine;

namespace Assets.Dranolio.PanObjectPool
{
    /// <summary>
    /// Keeps recycled instances of prefabs, inactive under a kept object, and hands them out again
    /// on the next Spawn of the same prefab.
    /// </summary>
    public class PanObjectPoolManager : MonoBehaviour
    {
        #region Properties

        private static PanObjectPoolManager _instance;

        /// <summary>
        /// Recycled, inactive instances by prefab.
        /// </summary>
        private static readonly Dictionary<GameObject, Stack<GameObject>> PooledObjects = new Dictionary<GameObject, Stack<GameObject>>();

        /// <summary>
        /// The prefab of every instance the pool has spawned.
        /// </summary>
        private static readonly Dictionary<GameObject, GameObject> SpawnedObjects = new Dictionary<GameObject, GameObject>();

        private static PanObjectPoolManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("_PanObjectPool");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<PanObjectPoolManager>();
                }
                return _instance;
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Returns an active instance of the prefab under the parent (at the prefab's local position
        /// when none is given), reusing a recycled one when there is one.
        /// </summary>
        public static T Spawn<T>(T prefab, Transform parent, Vector3? localPosition) where T : Component
        {
            var prefabObject = prefab.gameObject;
            GameObject obj = null;

            Stack<GameObject> pooled;
            if (PooledObjects.TryGetValue(prefabObject, out pooled))
            {
                // Instances destroyed with their scene are dropped.
                while (obj == null && pooled.Count > 0)
                {
                    obj = pooled.Pop();
                }
            }

            if (obj == null)
            {
                obj = Instantiate(prefabObject);
            }

            SpawnedObjects[obj] = prefabObject;

            var prefabTransform = prefabObject.transform;
            var objTransform = obj.transform;
            objTransform.SetParent(parent, false);
            objTransform.localPosition = localPosition ?? prefabTransform.localPosition;
            objTransform.localRotation = prefabTransform.localRotation;
            objTransform.localScale = prefabTransform.localScale;
            obj.SetActive(true);

            return obj.GetComponent<T>();
        }

        /// <summary>
        /// Deactivates a spawned instance and keeps it for the next Spawn of its prefab; an object
        /// the pool did not spawn is destroyed.
        /// </summary>
        public static void Recycle<T>(T obj) where T : Component
        {
            var go = obj.gameObject;

            GameObject prefabObject;
            if (!SpawnedObjects.TryGetValue(go, out prefabObject))
            {
                Destroy(go);
                return;
            }
            SpawnedObjects.Remove(go);

            Stack<GameObject> pooled;
            if (!PooledObjects.TryGetValue(prefabObject, out pooled))
            {
                pooled = new Stack<GameObject>();
                PooledObjects.Add(prefabObject, pooled);
            }

            go.SetActive(false);
            go.transform.SetParent(Instance.transform, false);
            pooled.Push(go);
        }

        #endregion Public Methods
    }
}
