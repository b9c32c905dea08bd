// Stand-in for Pool Manager (PathologicalGames): named SpawnPools of prefab instances, reused instead of destroyed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>The registry of SpawnPools by poolName.</summary>
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        /// <summary>Makes a GameObject "&lt;poolName&gt;Pool" holding a new SpawnPool.</summary>
        public SpawnPool Create(string poolName)
        {
            var go = new GameObject(poolName + "Pool");
            SpawnPool pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            pools[poolName] = pool;
            return pool;
        }

        public bool ContainsKey(string poolName)
        {
            return pools.ContainsKey(poolName);
        }

        public bool TryGetValue(string poolName, out SpawnPool spawnPool)
        {
            return pools.TryGetValue(poolName, out spawnPool);
        }

        public SpawnPool this[string poolName]
        {
            get { return pools[poolName]; }
        }

        /// <summary>Destroys the pool's GameObject and every instance it made (spawned ones too); false if no such pool.</summary>
        public bool Destroy(string poolName)
        {
            if (!pools.TryGetValue(poolName, out SpawnPool pool)) return false;
            pools.Remove(poolName);
            if (pool != null) Object.Destroy(pool.gameObject);
            return true;
        }

        public void DestroyAll()
        {
            foreach (SpawnPool pool in pools.Values)
                if (pool != null) Object.Destroy(pool.gameObject);
            pools.Clear();
        }
    }

    /// <summary>
    /// Settings and instances for one prefab. With limitInstances the pool never holds more than
    /// limitAmount instances (limitFIFO reuses the oldest spawned one); with cullDespawned, spare
    /// despawned instances above cullAbove are destroyed cullDelay seconds later.
    /// </summary>
    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public bool limitInstances = false;
        public int limitAmount = 100;
        public bool limitFIFO = false;
        public bool cullDespawned = false;
        public int cullAbove = 50;
        public int cullDelay = 60;
        public int cullMaxPerPass = 5;

        internal SpawnPool spawnPool;
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();
        internal float cullTime = -1f;

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        internal int TotalCount => spawned.Count + despawned.Count;

        internal Transform NewInstance()
        {
            var go = (GameObject)Object.Instantiate(prefab.gameObject);
            Transform inst = go.transform;
            inst.name = prefab.name + (TotalCount + 1).ToString("000");
            inst.SetParent(spawnPool.group, false);
            go.SetActive(false);
            despawned.Add(inst);
            return inst;
        }

        internal Transform Spawn(Vector3 pos, Quaternion rot, bool placed)
        {
            Transform inst = null;
            while (despawned.Count > 0 && inst == null)
            {
                inst = despawned[0];
                despawned.RemoveAt(0);
            }
            if (inst == null)
            {
                if (limitInstances && TotalCount >= limitAmount)
                {
                    if (!limitFIFO || spawned.Count == 0) return null;
                    spawnPool.Despawn(spawned[0]);
                    inst = despawned[despawned.Count - 1];
                    despawned.RemoveAt(despawned.Count - 1);
                }
                else
                {
                    inst = NewInstance();
                    despawned.Remove(inst);
                }
            }
            spawned.Add(inst);
            inst.SetParent(spawnPool.group, false);
            if (placed)
            {
                inst.position = pos;
                inst.rotation = rot;
            }
            inst.gameObject.SetActive(true);
            return inst;
        }

        internal void Cull()
        {
            int culled = 0;
            while (TotalCount > cullAbove && despawned.Count > 0 && culled < cullMaxPerPass)
            {
                Transform inst = despawned[0];
                despawned.RemoveAt(0);
                if (inst != null) Object.Destroy(inst.gameObject);
                culled++;
            }
            cullTime = TotalCount > cullAbove && despawned.Count > 0 ? Time.time + cullDelay : -1f;
        }
    }

    /// <summary>Lookup of the pool's prefabs by prefab name.</summary>
    public class PrefabsDict
    {
        internal readonly Dictionary<string, Transform> byName = new Dictionary<string, Transform>();

        public bool ContainsKey(string prefabName)
        {
            return byName.ContainsKey(prefabName);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public readonly PrefabsDict prefabs = new PrefabsDict();

        readonly List<PrefabPool> prefabPools = new List<PrefabPool>();
        Transform groupTransform;

        /// <summary>Parent of the pooled instances: a child "&lt;poolName&gt;Group" of this pool's object.</summary>
        public Transform group
        {
            get
            {
                if (groupTransform == null)
                {
                    groupTransform = new GameObject(poolName + "Group").transform;
                    groupTransform.SetParent(transform, false);
                }
                return groupTransform;
            }
        }

        /// <summary>Number of instances currently spawned (not despawned).</summary>
        public int Count
        {
            get
            {
                int n = 0;
                foreach (PrefabPool p in prefabPools)
                {
                    p.spawned.RemoveAll(t => t == null);
                    n += p.spawned.Count;
                }
                return n;
            }
        }

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (prefabPool == null || prefabPool.prefab == null || FindPool(prefabPool.prefab) != null) return;
            prefabPool.spawnPool = this;
            prefabPools.Add(prefabPool);
            prefabs.byName[prefabPool.prefab.name] = prefabPool.prefab;
            for (int i = prefabPool.TotalCount; i < prefabPool.preloadAmount; i++) prefabPool.NewInstance();
        }

        /// <summary>Spawns by prefab name; null if this pool has no such prefab or it is at its limit.</summary>
        public Transform Spawn(string prefabName)
        {
            if (!prefabs.byName.TryGetValue(prefabName, out Transform prefab)) return null;
            return FindPool(prefab).Spawn(Vector3.zero, Quaternion.identity, false);
        }

        /// <summary>
        /// Spawns prefab at pos/rot. A prefab new to this pool gets a PrefabPool that culls spare
        /// instances above cullAbove after cullDelay seconds, cullMaxPerPass at a time.
        /// </summary>
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, int cullAbove, int cullDelay, int cullMaxPerPass)
        {
            PrefabPool pool = FindPool(prefab);
            if (pool == null)
            {
                pool = new PrefabPool(prefab)
                {
                    preloadAmount = 0,
                    cullDespawned = true,
                    cullAbove = cullAbove,
                    cullDelay = cullDelay,
                    cullMaxPerPass = cullMaxPerPass,
                };
                CreatePrefabPool(pool);
            }
            return pool.Spawn(pos, rot, true);
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, group);
        }

        /// <summary>
        /// Deactivates the instance and moves it under parent, out of wherever the caller had put
        /// it. An object this pool did not spawn is still detached and deactivated.
        /// </summary>
        public void Despawn(Transform instance, Transform parent)
        {
            if (instance == null) return;
            instance.gameObject.SetActive(false);
            instance.SetParent(parent != null ? parent : group, false);
            foreach (PrefabPool p in prefabPools)
            {
                if (!p.spawned.Remove(instance)) continue;
                p.despawned.Add(instance);
                if (p.cullDespawned && p.cullTime < 0f && p.TotalCount > p.cullAbove)
                    p.cullTime = Time.time + p.cullDelay;
                return;
            }
            Debug.LogWarning(string.Format("SpawnPool {0}: {1} was not spawned by this pool", poolName, instance.name));
        }

        public void DespawnAll()
        {
            foreach (PrefabPool p in prefabPools)
                foreach (Transform inst in p.spawned.ToArray())
                    Despawn(inst);
        }

        PrefabPool FindPool(Transform prefab)
        {
            foreach (PrefabPool p in prefabPools)
                if (p.prefab == prefab) return p;
            return null;
        }

        void Update()
        {
            foreach (PrefabPool p in prefabPools)
                if (p.cullTime >= 0f && Time.time >= p.cullTime) p.Cull();
        }

        /// <summary>A destroyed pool destroys every instance it made, the spawned ones too, wherever they were put.</summary>
        void OnDestroy()
        {
            foreach (PrefabPool p in prefabPools)
                foreach (Transform inst in p.spawned.Concat(p.despawned))
                    if (inst != null) Object.Destroy(inst.gameObject);
        }
    }
}
