// Stand-in for Path-o-logical's PoolManager (PathologicalGames.PoolManager, SpawnPool): pools really keep their
// instances: Spawn reuses a despawned instance of the same prefab or instantiates one under the pool, Despawn
// deactivates it and keeps it for the next Spawn.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    // The pools by name. A pool the scenes would hold is a blank placeholder here: asking for a pool that isn't
    // there makes an empty one of that name that lives across scenes.
    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                if (!pools.TryGetValue(poolName, out var pool) || pool == null)
                {
                    var owner = new GameObject(poolName);
                    Object.DontDestroyOnLoad(owner);
                    pool = owner.AddComponent<SpawnPool>();
                    pool.poolName = poolName;
                    pools[poolName] = pool;
                }
                return pool;
            }
        }

        internal void Add(SpawnPool pool)
        {
            pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            if (pools.TryGetValue(pool.poolName, out var known) && known == pool) pools.Remove(pool.poolName);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        private readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        private readonly List<Transform> spawned = new List<Transform>();
        private readonly List<Transform> despawned = new List<Transform>();

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = name;
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, false, Vector3.zero, Quaternion.identity);
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab.transform, true, pos, rot);
        }

        // The pool's prefabs come from its inspector list, which isn't here: a name it doesn't know yet is the pool's
        // child of that name (a prefab its scene file holds), else a blank placeholder prefab of that name.
        public Transform Spawn(string prefabName)
        {
            if (!prefabs.TryGetValue(prefabName, out var prefab) || prefab == null) prefab = transform.Find(prefabName);
            if (prefab == null)
            {
                var blank = new GameObject(prefabName);
                blank.SetActive(false);
                blank.transform.SetParent(transform, false);
                prefab = blank.transform;
            }
            return Spawn(prefab);
        }

        private Transform Spawn(Transform prefab, bool placed, Vector3 pos, Quaternion rot)
        {
            prefabs[prefab.name] = prefab;
            despawned.RemoveAll(t => t == null);
            var instance = despawned.Find(t => prefabOf[t] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
                instance.SetParent(transform, false);
                instance.localPosition = prefab.localPosition;
                instance.localRotation = prefab.localRotation;
                instance.localScale = prefab.localScale;
            }
            else
            {
                instance = Instantiate(prefab, transform, false);
                instance.name = prefab.name + (spawned.Count + despawned.Count + 1).ToString("000");
                prefabOf[instance] = prefab;
            }
            if (placed)
            {
                instance.position = pos;
                instance.rotation = rot;
            }
            spawned.Add(instance);
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (instance == null || !spawned.Remove(instance)) return;
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }

        public void Despawn(Transform instance, Transform parent)
        {
            Despawn(instance);
            instance.SetParent(parent, false);
        }

        public void DespawnAll()
        {
            spawned.RemoveAll(t => t == null);
            foreach (var instance in spawned.ToArray()) Despawn(instance);
        }
    }
}
