// Stand-in for the Unity player's internals (Unity is not on this machine): the scene's objects, the
// lifecycle, messages by name, the frame loop, coroutines, Instantiate and scene loading.
//
// Note for the other stand-ins: every Component has `internal virtual void OnEngineEnable() {}` and
// `internal virtual void OnEngineDisable() {}`. The engine calls OnEngineEnable when the component becomes
// effectively enabled (its object active in the hierarchy and, for a Behaviour, enabled) just before OnEnable,
// and OnEngineDisable just after OnDisable (deactivation, disabling, scene unload, Reset).
// Object.Instantiate copies public and [SerializeField] fields (not [NonSerialized], not delegates); a field
// holding a plain class is copied only when that class is [Serializable]; other fields keep the clone's
// constructor values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(int frame, Action action)> later = new List<(int, Action)>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Animator> animators = new List<Animator>();
        static readonly List<AsyncOperation> loadOps = new List<AsyncOperation>();
        static string pendingScene, clickLabel;
        static List<string> guiLabels = new List<string>(), guiDrawing;
        static int frame, suspended;
        static double fixedTime;
        internal static GameObject constructing;

        public static Func<string, bool> SceneBuilder;
        public static string ActiveScene { get; private set; }
        public static IReadOnlyList<GameObject> Roots => roots;
        public static bool QuitRequested;
        public static IReadOnlyCollection<string> GuiLabels => guiLabels;

        public static void ClickGui(string label) => clickLabel = label;
        public static void Later(Action a) => later.Add((frame, a));

        // ---- scenes ----

        public static bool LoadScene(string name)
        {
            foreach (var r in roots.ToArray()) if (!r.keepOnLoad) DestroyNow(r);
            ActiveScene = name;
            suspended++;
            bool ok;
            try { ok = SceneBuilder != null && SceneBuilder(name); }
            finally { suspended--; }
            foreach (var r in roots.ToArray()) if (!r.destroyed && r.activeInHierarchy) Activate(r);
            return ok;
        }

        internal static void QueueLoad(string name, AsyncOperation op)
        {
            pendingScene = name;
            if (op != null) loadOps.Add(op);
        }

        public static void Reset()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); later.Clear();
            cameras.Clear(); animators.Clear(); loadOps.Clear();
            pendingScene = null; clickLabel = null; guiLabels = new List<string>(); ActiveScene = null;
            QuitRequested = false; suspended = 0; fixedTime = 0;
            Time.timeScale = 1f;
            Input.Reset();
            Physics2D.Reset();
            DigitalRuby.Tween.TweenFactory.Clear();
        }

        // ---- the frame ----

        public static void Frame(float dt)
        {
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.time += Time.deltaTime;
            try
            {
                RunStarts();
                float scaled = Time.deltaTime, step = Time.fixedDeltaTime;
                fixedTime += scaled;
                // Unlike Unity, which limits how much fixed-step catch-up one frame may do through
                // Time.maximumDeltaTime, this loop has no cap: a long frame runs as many
                // FixedUpdate and Physics2D steps as the accumulated scaled time holds.
                while (step > 0 && fixedTime >= step - 1e-5)
                {
                    fixedTime -= step;
                    Time.deltaTime = step;
                    foreach (var b in Live()) if (b.started) Call(b, "FixedUpdate");
                    Guard(null, "Physics2D.Simulate", () => Physics2D.Simulate(step));
                }
                Time.deltaTime = scaled;
                RunStarts();
                foreach (var b in Live()) if (b.started) Call(b, "Update");
                RunCoroutines();
                foreach (var a in animators.ToArray()) Guard(a, "clip events", a.Tick);
                Guard(null, "TweenFactory.Tick", DigitalRuby.Tween.TweenFactory.Tick);
                var due = later.Where(l => l.frame < frame).ToList();
                later.RemoveAll(l => l.frame < frame);
                foreach (var l in due) Guard(null, "Later", l.action);
                foreach (var b in Live()) if (b.started) Call(b, "LateUpdate");
                guiDrawing = new List<string>();
                // OnGUI runs once per frame here, with no event to tell passes apart, whereas
                // Unity calls it at least twice per frame (a layout and a repaint pass, plus one
                // per input event).
                foreach (var b in Live()) Call(b, "OnGUI");
                guiLabels = guiDrawing; guiDrawing = null; clickLabel = null;
                // As in Unity, an async load takes frames: progress 0.45, then 0.9 (loaded, awaiting activation), then it activates.
                if (pendingScene != null && loadOps.Any(op => op.progress < 0.9f))
                    foreach (var op in loadOps) op.progress = Math.Min(0.9f, op.progress + 0.45f);
                else if (pendingScene != null)
                {
                    string s = pendingScene; pendingScene = null;
                    var ops = loadOps.ToArray(); loadOps.Clear();
                    LoadScene(s);
                    foreach (var op in ops) { op.progress = 1f; op.isDone = true; }
                }
            }
            finally { Input.EndFrame(); }
        }

        static IEnumerable<MonoBehaviour> Live() => behaviours.ToArray().Where(b => b.engineEnabled && !b.destroyed);

        static void RunStarts()
        {
            foreach (var b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }
        }

        // For GUI.Button: records the label and answers a pending ClickGui once.
        internal static bool GuiButton(string label)
        {
            guiDrawing?.Add(label);
            if (guiDrawing == null || label != clickLabel) return false;
            clickLabel = null;
            return true;
        }

        // ---- objects and hierarchy ----

        internal static void AddRoot(GameObject go) => roots.Add(go);
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static int RootIndex(GameObject go) => roots.IndexOf(go);

        // Every live object, parents first, in hierarchy order.
        internal static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.gameObject); foreach (var c in t.children) Walk(c); }
            foreach (var r in roots) if (!r.destroyed) Walk(r.transform);
            return list;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(RectTransform))
            {
                // Unity replaces the plain Transform with a RectTransform.
                var old = go.transform;
                var rt = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
                rt.parentT = old.parentT;
                rt.children.AddRange(old.children);
                foreach (var c in rt.children) c.parentT = rt;
                if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
                go.AddTransform(rt);
                old.destroyed = true;
                return rt;
            }
            var comp = Create(go, type);
            if (suspended == 0 && go.activeInHierarchy) ActivateComponent(comp);
            return comp;
        }

        static Component Create(GameObject go, Type type)
        {
            var saved = constructing;
            constructing = go;
            Component comp;
            try { comp = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException; }
            finally { constructing = saved; }
            comp.gameObject = go;
            go.components.Add(comp);
            if (comp is MonoBehaviour mb) behaviours.Add(mb);
            if (comp is Camera cam) cameras.Add(cam);
            return comp;
        }

        // Called after activeSelf or the parent changed; `was` is activeInHierarchy before the change.
        internal static void HierarchyActiveChanged(GameObject go, bool was)
        {
            if (suspended > 0 || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (suspended > 0 || b.destroyed || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) ActivateComponent(b); else DeactivateComponent(b);
        }

        // The object became active in the hierarchy: Awake and OnEnable, object by object, parents first.
        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                ActivateComponent(c);
            }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeInHierarchy) Activate(t.gameObject);
        }

        static void ActivateComponent(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (!c.awakened && c is Behaviour)
            {
                c.awakened = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            if (c.engineEnabled || !c.gameObject.activeInHierarchy || (c is Behaviour b && !b.enabled)) return;
            c.engineEnabled = true;
            Guard(c, "OnEngineEnable", c.OnEngineEnable);
            if (c is MonoBehaviour) Call(c, "OnEnable");
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray()) DeactivateComponent(c);
            foreach (var co in coroutines) if (co.owner.gameObject == go) co.done = true;
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) Deactivate(t.gameObject);
        }

        static void DeactivateComponent(Component c)
        {
            if (!c.engineEnabled) return;
            c.engineEnabled = false;
            if (c is MonoBehaviour) Call(c, "OnDisable");
            Guard(c, "OnEngineDisable", c.OnEngineDisable);
        }

        // OnDisable for what was enabled, OnDestroy for what was awake, then the objects are gone.
        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            var all = new List<GameObject>();
            void Walk(Transform t) { all.Add(t.gameObject); foreach (var c in t.children) Walk(c); }
            Walk(go.transform);
            foreach (var o in all)
                foreach (var c in o.components.ToArray())
                {
                    if (c.awakened && c is MonoBehaviour) Call(c, "OnDestroy");
                    c.destroyed = true;
                    Forget(c);
                }
            foreach (var o in all) o.destroyed = true;
            var p = go.transform.parentT;
            if (p != null) p.children.Remove(go.transform); else roots.Remove(go);
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb) { behaviours.Remove(mb); foreach (var co in coroutines) if (co.owner == mb) co.done = true; }
            if (c is Camera cam) cameras.Remove(cam);
            if (c is Animator a) animators.Remove(a);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            var t = go.transform;
            while (t.parentT != null) t = t.parentT;
            t.gameObject.keepOnLoad = true;
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string, int), (MethodInfo, int)> methods = new Dictionary<(Type, string, int), (MethodInfo, int)>();

        // The method of that name with at most maxParams parameters on the runtime type or its bases (private
        // too); the most derived declaration wins.
        static (MethodInfo m, int n) Find(Type type, string name, int maxParams)
        {
            if (methods.TryGetValue((type, name, maxParams), out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= maxParams && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name, maxParams)] = (m, m == null ? 0 : m.GetParameters().Length);
        }

        // Lifecycle messages take no parameters; sent messages may take the argument.
        static void Call(Component c, string message, object arg = null, int maxParams = 0)
        {
            var (m, n) = Find(c.GetType(), message, maxParams);
            if (m == null) return;
            try { m.Invoke(c, n == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Log(c, message, e.InnerException); }
        }

        // Sends the message to every MonoBehaviour on the object, enabled or not (as Unity does for
        // collision and trigger messages); a method with no parameter is called without the argument.
        public static void Send(GameObject go, string message, object arg = null)
        {
            if (go == null) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Call(c, message, arg, 1);
        }

        static void Guard(Object o, string what, Action a)
        {
            try { a(); }
            catch (Exception e) { Log(o, what, e); }
        }

        // Unity logs an exception thrown by a script and goes on with the frame.
        static void Log(Object o, string what, Exception e)
            => Console.Error.WriteLine($"Exception in {(o is null ? "" : o.GetType().Name + ".")}{what}: {e}");

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, frame = frame };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try { if (!co.routine.MoveNext()) co.done = true; }
            catch (Exception e) { co.done = true; Log(co.owner, "coroutine", e); }
        }

        // `yield return` anything = resume in the next frame, after Update.
        static void RunCoroutines()
        {
            // Every yielded value is treated alike, unlike Unity, where WaitForSeconds waits for
            // its scaled time, WaitForEndOfFrame resumes after rendering, and a yielded Coroutine
            // or IEnumerator waits for that routine to finish.
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.frame < frame) { co.frame = frame; Step(co); }
            coroutines.RemoveAll(co => co.done);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            // Only a GameObject can be cloned here: any other original fails this cast with an
            // InvalidCastException, whereas Unity's Instantiate also accepts a component and
            // returns the matching component of the copied object.
            var source = (GameObject)original;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            suspended++;
            try
            {
                root = CloneObject(source, null, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
            }
            finally { suspended--; }
            if (suspended == 0 && root.activeInHierarchy) Activate(root);
            return map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            if (src.transform is RectTransform srt)
            {
                var rt = (RectTransform)AddComponent(go, typeof(RectTransform));
                rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
            }
            var t = go.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            if (parent != null) { roots.Remove(go); t.parentT = parent; parent.children.Add(t); }
            map[src] = go; map[src.transform] = t;
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed) map[c] = Create(go, c.GetType());
            foreach (var child in src.transform.children) CloneObject(child.gameObject, t, map);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields as Unity picks them: public or [SerializeField], not static/readonly/[NonSerialized]/delegates,
        // declared below the engine's own base classes.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), true)) && !fi.IsInitOnly && !fi.IsNotSerialized
                        && !typeof(Delegate).IsAssignableFrom(fi.FieldType))
                        list.Add(fi);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var fi in SerializedFields(from.GetType()))
                if (TryCopy(fi.GetValue(from), map, depth, out var v)) fi.SetValue(to, v);
        }

        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (depth > 8) return false;
            var type = v.GetType();
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) if (TryCopy(arr.GetValue(i), map, depth + 1, out var e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(TryCopy(item, map, depth + 1, out var e) ? e : null);
                result = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !(v is Delegate))
            {
                var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
