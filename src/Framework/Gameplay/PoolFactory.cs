using System.Collections.Generic;
using UnityEngine;

namespace Framework.Gameplay
{
    // Hands out pre-made inactive instances of a prefab, else new ones; an instance handed out
    // never returns to the pool.
    public static class PoolFactory
    {
        private static readonly Dictionary<GameObject, Queue<GameObject>> _pools = new Dictionary<GameObject, Queue<GameObject>>();

        public static void WarmPool(GameObject prefab, int size)
        {
            if (!_pools.TryGetValue(prefab, out var pool))
                _pools[prefab] = pool = new Queue<GameObject>(size);

            for (int i = 0; i < size; i++)
            {
                var obj = Object.Instantiate(prefab);
                obj.SetActive(false);
                pool.Enqueue(obj);
            }
        }

        public static T Spawn<T>(GameObject prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            return Spawn(prefab, null, position, rotation).GetComponent<T>();
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            return Spawn(prefab, null, position, rotation);
        }

        public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
        {
            GameObject obj = null;
            if (_pools.TryGetValue(prefab, out var pool))
            {
                // Instances warmed in an earlier scene were destroyed with it.
                while (obj == null && pool.Count > 0)
                    obj = pool.Dequeue();
            }

            if (obj == null)
                obj = Object.Instantiate(prefab, position, rotation);

            obj.transform.SetParent(parent, true);
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return obj;
        }
    }
}
