// Stand-in for Unity's player loop. It calls Awake, Start, Update and OnDestroy in Unity's order,
// runs coroutines and Invoke, applies Destroy at the end of the frame and copies objects for
// Instantiate. The host program calls RunFrame and asks IsBusy to run until the game is idle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 1f / 60f;

        internal static bool buildingPrefab;
        internal static bool buildingScene;
        static bool inFrame;
        static long creationCounter;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Routine> endOfFrame = new List<Routine>();
        static readonly List<Delayed> invokes = new List<Delayed>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Action> endOfFrameActions = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<Type, int> executionOrders = new Dictionary<Type, int>();

        public static int FrameCount { get; private set; }

        /// <summary>
        /// True while Starts, coroutines, invokes or end-of-frame work (destroys, scene loads)
        /// wait.
        /// </summary>
        public static bool IsBusy
        {
            get
            {
                return routines.Count > 0 || invokes.Count > 0 || toDestroy.Count > 0 || endOfFrameActions.Count > 0
                    || behaviours.Any(b => !b.started && b.awoken && b.enabled && b.gameObject.activeInHierarchy);
            }
        }

        class Routine
        {
            public MonoBehaviour Owner;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public Coroutine Handle;
            public object Waiting;
            public int ResumeFrame;
            public float ResumeTime;
        }

        class Delayed
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
        }

        #region Registration
        internal static void Register(GameObject go)
        {
            go.creationIndex = ++creationCounter;
            go.sceneName = SceneManager.CurrentSceneName();
            objects.Add(go);
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            if (!buildingScene && behaviour.gameObject.activeInHierarchy) Awake(behaviour);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(g => !g.isDestroyed).ToList();
        }

        static int ExecutionOrder(MonoBehaviour behaviour)
        {
            Type type = behaviour.GetType();
            if (!executionOrders.TryGetValue(type, out int order))
            {
                var attribute = (DefaultExecutionOrder)type.GetCustomAttribute(typeof(DefaultExecutionOrder), true);
                order = executionOrders[type] = attribute == null ? 0 : attribute.order;
            }
            return order;
        }

        /// <summary>
        /// Behaviours with the same execution order run in creation order here; Unity guarantees no
        /// order among them.
        /// </summary>
        static List<MonoBehaviour> Ordered()
        {
            return behaviours.Where(b => !b.isDestroyed)
                .OrderBy(ExecutionOrder).ThenBy(b => b.gameObject.creationIndex).ToList();
        }

        /// <summary>
        /// Awakes the behaviours under an object that has become active, for those whose Awake
        /// waited.
        /// </summary>
        internal static void Activated(GameObject go)
        {
            if (buildingScene) return;
            foreach (MonoBehaviour b in Ordered().Where(b => !b.awoken && b.gameObject.activeInHierarchy && IsUnder(b.transform, go.transform)))
            {
                Awake(b);
            }
        }

        static bool IsUnder(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent) if (t == ancestor) return true;
            return false;
        }

        internal static void AwakePending()
        {
            foreach (MonoBehaviour b in Ordered().Where(b => !b.awoken && b.gameObject.activeInHierarchy)) Awake(b);
        }

        static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            SendMessage(behaviour, "Awake");
        }
        #endregion

        #region Messages
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                methods[key] = found;
            }
            return found;
        }

        static void SendMessage(Component target, string name)
        {
            MethodInfo method = FindMethod(target.GetType(), name, 0);
            if (method != null) Call(target, method);
        }

        internal static object Call(object target, MethodInfo method, params object[] arguments)
        {
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
        #endregion

        #region Frame
        /// <summary>
        /// One frame: Starts due, Updates, coroutines, invokes, then the end-of-frame work.
        /// </summary>
        public static void RunFrame()
        {
            inFrame = true;
            FrameCount++;
            // Each frame advances a fixed 1/60 s scaled by timeScale, where Unity measures the
            // real time between frames; at time scale 1, a one-second wait takes about 60 frames.
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Ordered())
            {
                if (!b.started && b.awoken && !b.isDestroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
            }
            // Only Start and Update are sent each frame; LateUpdate, FixedUpdate, OnEnable and
            // OnDisable, which Unity also calls, are never sent in this stub.
            foreach (MonoBehaviour b in Ordered())
            {
                if (b.started && !b.isDestroyed && b.enabled && b.gameObject.activeInHierarchy) SendMessage(b, "Update");
            }
            foreach (Routine r in routines.ToList())
            {
                if (routines.Contains(r) && r.Waiting == null && r.ResumeFrame <= FrameCount && Time.time >= r.ResumeTime) Step(r);
            }
            foreach (Delayed d in invokes.Where(d => Time.time >= d.Time).ToList())
            {
                invokes.Remove(d);
                if (!d.Owner.isDestroyed)
                {
                    MethodInfo method = FindMethod(d.Owner.GetType(), d.Method, 0);
                    // A method name that matches nothing is skipped silently, whereas Unity logs
                    // an error that the method couldn't be called.
                    if (method != null) Call(d.Owner, method);
                }
            }

            List<Routine> waiting = endOfFrame.ToList();
            endOfFrame.Clear();
            foreach (Routine r in waiting.Where(routines.Contains))
            {
                r.Waiting = null;
                Step(r);
            }
            while (toDestroy.Count > 0)
            {
                Object target = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(target);
            }
            List<Action> actions = endOfFrameActions.ToList();
            endOfFrameActions.Clear();
            actions.ForEach(a => a());

            Input.EndFrame();
            Rewired.ReInput.EndFrame();
            inFrame = false;
        }

        /// <summary>
        /// Runs the action at the end of the frame, or now when no frame is running.
        /// </summary>
        internal static void AtEndOfFrame(Action action)
        {
            if (inFrame) endOfFrameActions.Add(action);
            else action();
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator enumerator)
        {
            var handle = new Coroutine();
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name));
                handle.isDone = true;
                return handle;
            }
            var routine = new Routine { Owner = owner, Handle = handle };
            routine.Stack.Push(enumerator);
            routines.Add(routine);
            Step(routine);
            return handle;
        }

        internal static void StopCoroutine(Coroutine handle)
        {
            Routine routine = routines.FirstOrDefault(r => r.Handle == handle);
            if (routine != null) Finish(routine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines.Where(r => r.Owner == (Object)owner).ToList()) Finish(r);
        }

        static void Step(Routine r)
        {
            while (true)
            {
                if (r.Owner.isDestroyed || !r.Owner.gameObject.activeInHierarchy || r.Stack.Count == 0)
                {
                    Finish(r);
                    return;
                }
                IEnumerator top = r.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(r);
                    return;
                }
                if (!moved)
                {
                    r.Stack.Pop();
                    continue;
                }

                object current = top.Current;
                r.ResumeFrame = FrameCount + 1;
                r.ResumeTime = 0;
                if (current is WaitForEndOfFrame)
                {
                    r.Waiting = current;
                    endOfFrame.Add(r);
                    return;
                }
                if (current is WaitForSeconds wait)
                {
                    r.ResumeTime = Time.time + wait.seconds;
                    return;
                }
                if (current is Coroutine inner)
                {
                    if (inner.isDone) continue;
                    r.Waiting = inner;
                    return;
                }
                if (current is IEnumerator nested)
                {
                    r.Stack.Push(nested);
                    continue;
                }
                // Any other yielded value, including null and an AsyncOperation that is not done,
                // resumes the routine next frame; Unity keeps a routine that yields an
                // AsyncOperation waiting until the operation completes.
                return;
            }
        }

        static void Finish(Routine r)
        {
            if (routines.Remove(r)) Ended(r);
        }

        static void Ended(Routine r)
        {
            endOfFrame.Remove(r);
            r.Handle.isDone = true;
            foreach (Routine waiter in routines.Where(w => w.Waiting == r.Handle).ToList())
            {
                waiter.Waiting = null;
                Step(waiter);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new Delayed { Owner = owner, Method = method, Time = Time.time + delay });
        }
        #endregion

        #region Destroy
        internal static void Destroy(Object target, bool immediate)
        {
            if (ReferenceEquals(target, null) || target.isDestroyed) return;
            if (immediate) DestroyNow(target);
            else if (!toDestroy.Contains(target)) toDestroy.Add(target);
        }

        static void DestroyNow(Object target)
        {
            if (target.isDestroyed) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.isDestroyed = true;
                go.transform.isDestroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (target is Transform t)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses that
                // with an error and destroys nothing.
                DestroyNow(t.gameObject);
            }
            else if (target is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                target.isDestroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform) return;
            if (c is MonoBehaviour b)
            {
                if (b.awoken) SendMessage(b, "OnDestroy");
                StopCoroutines(b);
                invokes.RemoveAll(d => d.Owner == (Object)b);
                behaviours.Remove(b);
            }
            c.isDestroyed = true;
        }

        /// <summary>
        /// Destroys at once every object of the scenes the filter names. Their coroutines end
        /// first, so none of them is resumed while the scene goes.
        /// </summary>
        internal static void DestroyScenes(Func<string, bool> sceneFilter)
        {
            List<GameObject> roots = objects.Where(g => g.transform.parent == null && sceneFilter(g.sceneName)).ToList();
            List<Routine> unloaded = routines.Where(r => roots.Any(g => IsUnder(r.Owner.transform, g.transform))).ToList();
            routines.RemoveAll(unloaded.Contains);
            unloaded.ForEach(Ended);
            foreach (GameObject go in roots)
            {
                DestroyNow(go);
            }
        }
        #endregion

        #region Instantiate
        /// <summary>
        /// Copies the hierarchy, then each component's serialized fields, pointing references
        /// inside the copied hierarchy at the copies.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            bool wasBuildingPrefab = buildingPrefab;
            buildingPrefab = false;
            GameObject copy = CloneStructure(original, null, map);
            buildingPrefab = wasBuildingPrefab;
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component source && !(source is Transform)) CopyFields(source, pair.Value, map);
            }
            copy.name = original.name + "(Clone)";
            Activated(copy);
            return copy;
        }

        static GameObject CloneStructure(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name, false) { tag = original.tag, layer = original.layer };
            copy.activeField = original.activeField;
            map[original] = copy;
            map[original.transform] = copy.transform;
            Transform source = original.transform;
            copy.transform.localPositionField = source.localPositionField;
            copy.transform.localEulerAnglesField = source.localEulerAnglesField;
            copy.transform.localScaleField = source.localScaleField;
            if (source is RectTransform rect) ((RectTransform)copy.transform).pivot = rect.pivot;
            if (parent != null)
            {
                copy.transform.parentField = parent;
                parent.children.Add(copy.transform);
            }
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                component.go = copy;
                copy.components.Add(component);
                map[c] = component;
                if (component is MonoBehaviour b) behaviours.Add(b);
            }
            foreach (Transform child in source.children) CloneStructure(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsStatic && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))
                && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType);
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (!type.IsInterface && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false));
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f)) yield return f;
                }
            }
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object copied) ? copied : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsValueType) return value;
            object instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map);
            return instance;
        }
        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool isDone;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
