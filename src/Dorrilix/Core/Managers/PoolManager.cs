/*
 * Hands out pooled instances of prefabs, one pool per prefab reference. SpawnObject reuses the
 * first container of that prefab not marked used, or instantiates a new one; it then activates the
 * item and marks it used. ReleaseObject searches every pool for the clone, deactivates it and
 * marks its container free. WarmPool fills a pool ahead of time with inactive copies, and every
 * pool lookup first drops containers whose item no longer exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pooling;

namespace Dorrilix.Core.Managers
{
    /// <summary>
    /// Keeps inactive copies of a prefab to hand out instead of instantiating one each time.
    /// Copies destroyed with their scene are dropped from the pool.
    /// </summary>
    public static class PoolManager
    {
        private static Dictionary<GameObject, List<ObjectPoolContainer<GameObject>>> pools = new Dictionary<GameObject, List<ObjectPoolContainer<GameObject>>>();

        public static void WarmPool(GameObject prefab, int count)
        {
            for (int i = 0; i < count; i++)
            {
                CreateContainer(prefab);
            }
        }

        public static GameObject SpawnObject(GameObject prefab)
        {
            // With no free container, the pool grows by one, so a pool never refuses a spawn.
            var container = GetPool(prefab).FirstOrDefault(c => !c.Used) ?? CreateContainer(prefab);
            container.Consume();
            container.Item.SetActive(true);
            return container.Item;
        }

        public static void ReleaseObject(GameObject clone)
        {
            var container = pools.Values.SelectMany(p => p).FirstOrDefault(c => c.Item == clone);
            if (container == null)
            {
                Debug.LogWarning("No pool contains object " + clone.name);
                return;
            }
            clone.SetActive(false);
            container.Release();
        }

        private static List<ObjectPoolContainer<GameObject>> GetPool(GameObject prefab)
        {
            if (!pools.ContainsKey(prefab))
            {
                pools[prefab] = new List<ObjectPoolContainer<GameObject>>();
            }
            // Unity makes a destroyed object compare equal to null, so copies destroyed with their
            // scene leave the list here before they could be handed out.
            pools[prefab].RemoveAll(c => c.Item == null);
            return pools[prefab];
        }

        private static ObjectPoolContainer<GameObject> CreateContainer(GameObject prefab)
        {
            var container = new ObjectPoolContainer<GameObject>();
            container.Item = Object.Instantiate(prefab);
            container.Item.SetActive(false);
            GetPool(prefab).Add(container);
            return container;
        }
    }
}
