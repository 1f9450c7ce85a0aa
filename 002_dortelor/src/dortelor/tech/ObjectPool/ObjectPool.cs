/*
 * Keeps reusable instances of Unity prefab components in per-prefab pools, so game code can take
 * and return objects instead of instantiating and destroying them. A lazily created singleton
 * MonoBehaviour holds three dictionaries keyed by Component: each prefab's LifetimeRules, its
 * stack of idle instances, and a map from every handed-out clone back to its prefab. CreatePool or
 * CreatePoolFromList must run first; they register the rules, make a parent transform and fill the
 * stack through SpawnForPool. Spawn pops an idle instance and Recycle pushes it back, while the
 * Expand and Fill methods grow a pool up to maxSize, at once or one per frame.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

namespace dortelor.tech.ObjectPool
{
    public class ObjectPool : MonoBehaviour
    {
        /// <summary>
        /// Per-prefab settings, stored by _CreatePool and then shared by every later call for that
        /// prefab; requestedPoolSize is the planned size that ExpandPool raises and checks against
        /// maxSize, while actualSize counts instances really created and only feeds their names.
        /// </summary>
        public class LifetimeRules 
        {
            public int requestedPoolSize;
            public int maxSize;
            public int actualSize;
            public PrefabOnCreateFn prefabOnCreate;
            public PrefabOnSpawnFn prefabOnSpawn;
            public PrefabOnRecycleFn prefabOnRecycle;
            public bool spawnAsActive;
            /// <summary>
            /// spawnAsActive is applied when Spawn hands an object out, poolAsActive when an object
            /// is created for the pool or recycled into it.
            /// </summary>
            public bool poolAsActive;
            /// <summary>
            /// Assigned by _CreatePool when the pool is first registered, so any value set by the
            /// caller is overwritten.
            /// </summary>
            public Transform parent;
        }
        
        public enum OperationType
        {
            Create,
            Spawn,
            Recycle,
            Clear
        };

        static void AddToLog(Component obj, OperationType type)
        {
        }

        /// <summary>
        /// OnCreate, OnAdd, OnRecycle and OnClear are called at the matching stage of an object's
        /// life and each forwards to AddToLog with its OperationType.
        /// </summary>
        public static void OnCreate(Component obj)
        {
            AddToLog(obj, OperationType.Create);
        }
        public static void OnAdd(Component obj)
        {
            AddToLog(obj, OperationType.Spawn);
            
        }
        public static void OnRecycle(Component obj)
        {
            AddToLog(obj, OperationType.Recycle);
        }
        public static void OnClear()
        {
            AddToLog(null, OperationType.Clear);  
        }

        /// <summary>
        /// Matches the shape of Object.Instantiate(Object, Vector3, Quaternion), so that method
        /// group can be passed directly, as CreatePool and ExpandPool do; CreatePoolFromList swaps
        /// in a function that returns existing objects instead.
        /// </summary>
        public delegate Object instantiateFunc(Object prefab, Vector3 pos, Quaternion rot);
        public delegate T spawnFunc<T>(T prefab, Transform parent, instantiateFunc f) where T : Component;

        public delegate void PrefabOnCreateFn(Component go);
        public delegate void PrefabOnSpawnFn(Component go);
        public delegate void PrefabOnRecycleFn(Component go);

        static ObjectPool _instance;

        /// <summary>
        /// Lazily finds an active GameObject named "_ObjectPool" or creates one with a disabled
        /// Canvas, then attaches the pool component and puts it on the "ObjectPool" layer; every
        /// static method goes through this, so the first call of any of them builds the pool
        /// object.
        /// </summary>
        public static ObjectPool instance {
            get {
                if (_instance == null) {
                    GameObject g = GameObject.Find("_ObjectPool");
                    if (g == null) {
                        g = new GameObject("_ObjectPool", typeof(Canvas));
                    }
                    g.GetComponent<Canvas>().enabled = false;
                    g.transform.localPosition = Vector3.zero;
                    _instance = g.AddMissingComponent<ObjectPool>();

                    g.layer = LayerMask.NameToLayer("ObjectPool");

                    g.SetActive(true);
                }

                return _instance;
            }
        }

        /// <summary>
        /// Only read by Recycle, where it silences the assert raised for objects that are not
        /// currently handed out.
        /// </summary>
        public static bool IsRebooting { get; set; }

        /// <summary>
        /// Keys in all three dictionaries are components, so the exact prefab component passed to
        /// CreatePool must be passed again to Spawn, Count, DestroyPool and the rest.
        /// </summary>
        Dictionary<Component, LifetimeRules> prefabLifetimeRules = new Dictionary<Component, LifetimeRules>();

        /// <summary>
        /// Prefab to its stack of idle, ready-to-spawn instances; a spawned object is absent from
        /// its stack until recycled.
        /// </summary>
        Dictionary<Component, Stack<Component>> objectLookup = new Dictionary<Component, Stack<Component>>();
        Dictionary<Component, Component> prefabLookup = new Dictionary<Component, Component>();

        // Keeps track of instantiated clones we passed out.
        public static Dictionary<Component, Component> PrefabLookup { get { return instance.prefabLookup; } }

        /// <summary>
        /// Destroys every idle instance, the GameObject of each prefab key, and every handed-out
        /// clone together with its mapped prefab, then empties all three dictionaries, so
        /// CreatePool is needed again before any further Spawn.
        /// </summary>
        static public void Clear()
        {
            foreach (KeyValuePair<Component, Stack<Component>> prefabKeys in instance.objectLookup) {
                foreach (Component c in prefabKeys.Value) {
                    Destroy(c.gameObject);
                }
                prefabKeys.Value.Clear();

                Destroy(prefabKeys.Key.gameObject);
            }
            instance.objectLookup.Clear();

            foreach (var kvPair in instance.prefabLookup) {
                Destroy(kvPair.Value.gameObject);
                Destroy(kvPair.Key.gameObject);
            }
            instance.prefabLookup.Clear();

            instance.prefabLifetimeRules.Clear();
        }

        /// <summary>
        /// Returns quietly when the prefab has no pool; otherwise destroys its idle instances, its
        /// handed-out clones and its parent object, and drops its rules.
        /// </summary>
        public static void DestroyPool<T>(T prefab) where T : Component
        {
            Stack<Component> objects;
            instance.objectLookup.TryGetValue(prefab, out objects);

            if (objects == null)
                return;

            foreach (Component c in objects) {
                Destroy(c.gameObject);
            }
            objects.Clear();

            instance.objectLookup.Remove(prefab);

            // ToArray takes a snapshot first, because removing entries from prefabLookup while the
            // lazy Where query is still enumerating it would throw.
            KeyValuePair<Component, Component>[] keyValuePair = instance.prefabLookup.Where(f => f.Value == prefab).ToArray();
            foreach (KeyValuePair<Component, Component> kv in keyValuePair) {
                Destroy(kv.Value.gameObject);
                Destroy(kv.Key.gameObject);

                instance.prefabLookup.Remove(kv.Key);
            }

            Destroy(instance.prefabLifetimeRules[prefab].parent.gameObject);
            instance.prefabLifetimeRules.Remove(prefab);
        }

        /// <summary>
        /// Adopts already existing objects as pool members instead of cloning: requestedPoolSize
        /// becomes items.Count, so the _CreatePool loop calls the lambda once per item and i walks
        /// the list; with three items the calls return items[0], items[1], items[2]. Position and
        /// rotation arguments are ignored.
        /// </summary>
        static public void CreatePoolFromList<T>(T prefab, LifetimeRules rules, List<T>items) where T : Component
        {
            rules.requestedPoolSize = items.Count;
            int i = 0;

            instantiateFunc instanceFunc = (prefabObject, pos, rot) => {
                return items[i++];
            };

            _CreatePool(prefab, rules, instanceFunc);
        }

        static public void CreatePool<T>(T prefab, LifetimeRules rules) where T : Component
        {
            _CreatePool(prefab, rules, Object.Instantiate);
        }

        /// <summary>
        /// On the first call for a prefab this registers the empty stack, the rules and a "Pool_"
        /// parent under the pool object; on a repeated call the new rules object is not stored, and
        /// only its requestedPoolSize decides how many more instances are created.
        /// </summary>
        static void _CreatePool<T>(T prefab, LifetimeRules rules, instantiateFunc instantiate) where T : Component
        {
            string poolname = "Pool_" + prefab.name;

            if (instance.objectLookup.ContainsKey(prefab) == false) {
                instance.objectLookup.Add(prefab, new Stack<Component>());
                instance.prefabLifetimeRules.Add(prefab, rules);

                rules.parent = new GameObject(poolname).transform;
                rules.parent.parent = instance.transform;
            }

            for (int i = 0; i < rules.requestedPoolSize; i++) {
                Profile.StartProfile(poolname);

                SpawnForPool(prefab, rules.parent, instantiate);

                Profile.EndProfile();
            }
        }

        /// <summary>
        /// Grows the pool straight to its maxSize in one frame; for example, maxSize 10 with
        /// requestedPoolSize 4 creates 6 instances.
        /// </summary>
        static public bool FillPool<T>(T prefab) where T : Component
        {
            int expandAmount = GetPoolExpandAmount(prefab);

            return ExpandPool(prefab, expandAmount);
        }

        static public IEnumerator FillPoolAsync<T>(T prefab, System.Action<int> onPoolFilled) where T : Component
        {
            int amount = GetPoolExpandAmount(prefab);

            // Runs the per-frame expansion on the pool's own MonoBehaviour and resumes the caller
            // only after it finishes.
            yield return _instance.StartCoroutine(ExpandPoolAsync(prefab, amount, onPoolFilled));
        }

        public static int GetPoolExpandAmount<T>(T prefab) where T : Component
        {
            LifetimeRules rules = instance.prefabLifetimeRules[prefab];

            // Can be zero or negative when the pool is already at or over maxSize; ExpandPoolAsync
            // then does nothing.
            int expandBy = rules.maxSize - rules.requestedPoolSize;

            return expandBy;
        }

        // This expands one by one so it doesnt spike the game
        public static IEnumerator ExpandPoolAsync<T>(T prefab, int expandAmount, System.Action<int> onPoolFilled) where T : Component
        {
            // For an amount of 3 the callback receives 2, 1 and 0, with one new instance per
            // frame.
            int toSpawn = expandAmount;

            while (toSpawn > 0) {
                // A pool already at maxSize does not grow, which ends the loop.
                if (ExpandPool(prefab, 1)) {
                    --toSpawn;

                    if (onPoolFilled != null) {
                        onPoolFilled(toSpawn);
                    }
                } else {
                    break;
                }

                yield return null;
            }
        }

        static public bool ExpandPool<T>(T prefab, int expandAmount) where T : Component
        {
            bool expandedOk = false;

            if (instance.objectLookup.ContainsKey(prefab)) {
                LifetimeRules rules = instance.prefabLifetimeRules[prefab];
                // The whole request is rejected, with nothing created, if it would pass maxSize:
                // requestedPoolSize 8, maxSize 10 accepts 2 but refuses 3.
                if (rules.requestedPoolSize + expandAmount <= rules.maxSize) {
                    string poolname = "ExpandPool_" + prefab.name;

                    for (int i = 0; i < expandAmount; i++) {
                        Profile.StartProfile(poolname);

                        // Always clones with Object.Instantiate, even for pools first built from a
                        // list.
                        SpawnForPool(prefab, rules.parent, Object.Instantiate);

                        Profile.EndProfile();
                    }
                    rules.requestedPoolSize += expandAmount;
                    // True when the pool grew, up to and including maxSize.
                    expandedOk = rules.requestedPoolSize <= rules.maxSize;
                } else {
                    global::Debug.Assert(false, "ObjectPool.ExpandPool Too Many Elements.  Can not expand pool " + prefab.name);
                }
            } else {
                global::Debug.Assert(false, "ObjectPool.ExpandPool Pool Not Created.  Can not expand pool " + prefab.name);
            }

            return expandedOk;
        }


        /// <summary>
        /// Spawns from a pool a new instance of the specified prefab
        /// </summary>
        static public T Spawn<T>(T prefab) where T : Component
        {
            // Spawned objects are recorded in prefabLookup, which Recycle needs to find the pool
            // they belong to.
            if (instance.objectLookup.ContainsKey(prefab)) {
                T obj = null;

                // Remove items that have since been destroyed, but havent been removed from the pool.
                Stack<Component> components = instance.objectLookup[prefab];
                if (components.Count > 0) {
                    // Stack entries whose GameObject was destroyed compare equal to null under
                    // Unity's overloaded operator, so they are popped and discarded until a live
                    // one turns up or the stack is empty.
                    while (obj == null && components.Count > 0) {
                        obj = components.Pop() as T;
                    }

                    if (obj != null) {
                        // The spawn callback runs before the active state is set, so it sees the
                        // object still in its pooled active state.
                        if (instance.prefabLifetimeRules[prefab].prefabOnSpawn != null) {
                            instance.prefabLifetimeRules[prefab].prefabOnSpawn(obj);
                        }

                        obj.gameObject.SetActive(instance.prefabLifetimeRules[prefab].spawnAsActive);

                        // Note:  The object will not remember its prefab when unloaded. If you want that you must save it yourself.
                        // In addition, when reloaded the prefab (or othe way to determine it) must be known when recycling/destroying
                        instance.prefabLookup.Add(obj, prefab);
                        OnAdd(obj);

                        return obj;
                    } 
                }
                // Also reached when the stack held only destroyed objects.
                if (instance.prefabLifetimeRules[prefab].requestedPoolSize < instance.prefabLifetimeRules[prefab].maxSize) {
                    ExpandPool(prefab, 1);

                    // only one deep recursion should happen here
                    return Spawn(prefab);
                }

                global::Debug.Assert(false, "Pool out of items. " + prefab.name);

                return null;
            }

            // Pool not created yet!
            global::Debug.Assert(false, "Pool not created.  Call CreatePool first." + prefab.name);

            // Without a pool, a plain clone is returned; it is not entered in prefabLookup, so
            // recycling it later hits the not-in-pool assert.
            T go = Object.Instantiate(prefab);
            OnAdd(go);
            return go;
        }

        /// <summary>
        /// Needs the prefab's LifetimeRules to be registered already, since the indexer throws
        /// otherwise; the parent argument is not used, and the clone goes under the stored rules'
        /// parent.
        /// </summary>
        static public T SpawnForPool<T>(T prefab, Transform parent, instantiateFunc instantiate = null) where T : Component
        {
            if (instance.objectLookup.ContainsKey(prefab) == false) {
                instance.objectLookup.Add(prefab, new Stack<Component>());
            }

            LifetimeRules rules = instance.prefabLifetimeRules[prefab];

            // The prefab itself is activated, so clones made by Object.Instantiate start active
            // while prefabOnCreate runs, before they are set to poolAsActive.
            prefab.gameObject.SetActive(true);

            if (instantiate == null) {
                instantiate = Object.Instantiate;
            }

            T obj = instantiate(prefab, Vector3.zero, Quaternion.identity) as T;

            obj.transform.SetParent(rules.parent);

            // Counting before naming makes names start at 1: the third instance of a prefab named
            // Bullet becomes "Bullet(PoolItem3)".
            rules.actualSize++;
            obj.name = prefab.name + "(PoolItem" + rules.actualSize + ")";

            if (rules.prefabOnCreate != null) {
                rules.prefabOnCreate(obj);
            }

            obj.gameObject.SetActive(instance.prefabLifetimeRules[prefab].poolAsActive);

            instance.objectLookup[prefab].Push(obj);

            OnCreate(obj);

            return obj;
        }

        /// <summary>
        /// Recycles an object, storing it in the pool to be spawned again in the future
        /// </summary>
        static public void Recycle<T>(T obj) where T : Component
        {
            // Removing the object from prefabLookup means a second Recycle of the same object
            // takes the else branch, so an object can sit in its stack only once through this
            // path.
            if (instance.prefabLookup.ContainsKey(obj)) {
                Component prefab = instance.prefabLookup[obj];

                instance.objectLookup[prefab].Push(obj);
                instance.prefabLookup.Remove(obj);

                LifetimeRules rules = instance.prefabLifetimeRules[prefab];

                obj.gameObject.SetActive(instance.prefabLifetimeRules[prefab].poolAsActive);

                obj.transform.SetParent(rules.parent);

                OnRecycle(obj);

                // The recycle callback runs last, after the object is back in the stack,
                // reparented and set to its pooled active state.
                if (rules.prefabOnRecycle != null) {
                    rules.prefabOnRecycle(obj);
                }
            } else {
                if (IsRebooting == false) { 
                    global::Debug.Assert(false, "Object not in pool. " + obj.name + "\n");
                }
            }
                
        }

        /// <summary>
        /// Keys are gathered into a list first because Recycle removes entries from prefabLookup,
        /// which would break the live enumerator; the comparison is by reference to the given
        /// prefab.
        /// </summary>
        static public void RecycleAll<T>(T prefabKey) where T : Component
        {
            List<Component> componentsToDisable = new List<Component>();
            Dictionary<Component, Component>.Enumerator enumerator = instance.prefabLookup.GetEnumerator();
            while (enumerator.MoveNext()) {
                KeyValuePair<Component, Component> value = enumerator.Current;
                {
                    if (prefabKey == value.Value) {
                        componentsToDisable.Add(value.Key);
                    }
                }
            }
                       

            for (int i = 0; i < componentsToDisable.Count; i++) {
                Recycle(componentsToDisable[i]);
            }
        }

        static public void RecycleAll()
        {
            List<Component> componentsToDisable = new List<Component>();
            Dictionary<Component, Component>.Enumerator enumerator = instance.prefabLookup.GetEnumerator();
            while (enumerator.MoveNext()) {
                KeyValuePair<Component, Component> value = enumerator.Current;
                {
                    componentsToDisable.Add(value.Key);
                }
            }

            for (int i = 0; i < componentsToDisable.Count; i++) {
                // Before each call this checks again that the object is still handed out, so an
                // entry already returned earlier in the loop does not reach Recycle's not-in-pool
                // assert.
                if (instance.prefabLookup.ContainsKey(componentsToDisable[i])) {
                    Recycle(componentsToDisable[i]);
                }
            }
        }

        public static List<T> GetAllOfType<T>() where T:Component
        {
            List<T> result = new List<T>();
            GetAllOfType(result);
            return result;
        }

        /// <summary>
        /// Pools are matched by the prefab key's type, and only idle instances in their stacks are
        /// added, not objects currently spawned; results are appended to the given list without
        /// clearing it.
        /// </summary>
        public static void GetAllOfType<T>(List<T> result) where T : Component
        {
            var tKeys = instance.objectLookup.Keys.Where(p => p is T).ToList();
            if (tKeys.Count > 0) {
                foreach (var tKey in tKeys) {
                    if (instance.objectLookup[tKey].Count > 0) {
                        foreach (var v in instance.objectLookup[tKey]) {
                            result.Add(v as T);
                        }
                    }
                }
            }
        }

        public static int Count<T>(T prefab) where T : Component
        {
            // Counts only idle instances waiting in the stack, including any destroyed ones not
            // yet skipped by Spawn.
            return instance.objectLookup.ContainsKey(prefab) ? instance.objectLookup[prefab].Count : 0;
        }

        public static bool Exists<T>(T prefab) where T : Component
        {
            return instance.objectLookup.ContainsKey(prefab);
        }

        /// <summary>
        /// Looks in prefabLookup, whose keys are spawned clones, so this is true for an object
        /// currently handed out rather than for a prefab.
        /// </summary>
        public static bool PrefabExists<T>(T prefab) where T : Component
        {
            return instance.prefabLookup.ContainsKey(prefab);
        }

        IEnumerator _InvokeDelegate(System.Action aAction, float fDelay)
        {
            yield return new WaitForSeconds(fDelay);
            aAction();
        }

        /// <summary>
        /// Runs the action after fDelay seconds of scaled game time as a coroutine on the pool
        /// object, so it stops if that object is disabled or destroyed first.
        /// </summary>
        public void InvokeDelegate(System.Action aAction, float fDelay)
        {
            StartCoroutine(_InvokeDelegate(aAction, fDelay));
        }

    }
}
