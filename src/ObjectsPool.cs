using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pool {
    /// <summary>
    /// Keeps inactive copies of a prefab per type and hands them out.
    /// </summary>
    public class ObjectsPool : Singleton<ObjectsPool> {
        public PoolSettings[] pools;

        [Serializable]
        public class PoolSettings {
            public PoolType type;
            public GameObject prefab;
            public GameObject parent;
            public int count;
        }

        private Dictionary<PoolType, List<GameObject>> items;

        /// <summary>
        /// Creates count inactive copies of each prefab under its parent.
        /// </summary>
        public void InitPool () {
            items = new Dictionary<PoolType, List<GameObject>> ();
            for (int i = 0; i < pools.Length; i++) {
                items[pools[i].type] = new List<GameObject> ();
                for (int j = 0; j < pools[i].count; j++) {
                    Create (pools[i]).SetActive (false);
                }
            }
        }

        /// <summary>
        /// An active object of the type, taken from the pool or created when all are out.
        /// </summary>
        public GameObject Give (PoolType type) {
            GameObject go = items[type].Find (o => !o.activeSelf);
            if (go == null) {
                go = Create (Array.Find (pools, p => p.type == type));
            }
            go.SetActive (true);
            ObjectPoolType pooled = go.GetComponent<ObjectPoolType> ();
            if (pooled != null) {
                pooled.OnRestoreFromPool ();
            }
            return go;
        }

        /// <summary>
        /// Puts an active object back: it is told so and deactivated. An inactive one is left as it is.
        /// </summary>
        public void Return (GameObject go) {
            if (!go.activeSelf) {
                return;
            }
            ObjectPoolType pooled = go.GetComponent<ObjectPoolType> ();
            if (pooled != null) {
                pooled.OnPutInPull ();
            }
            go.SetActive (false);
        }

        private GameObject Create (PoolSettings settings) {
            GameObject go = Instantiate (settings.prefab) as GameObject;
            if (settings.parent != null) {
                go.transform.SetParent (settings.parent.transform);
            }
            go.transform.localScale = Vector3.one;
            items[settings.type].Add (go);
            return go;
        }
    }
}
