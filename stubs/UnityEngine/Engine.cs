// Part of the engine stand-in: the runtime behind Unity 4's object model (scene registry, lifecycle,
// messages, Instantiate, Destroy, Invoke, coroutines) and EngineHost, the small host API (not Unity API)
// with which the example and the tests do the engine's part. Its members are described where they stand.
//
// One frame (EngineHost.Step): time advances; pending Starts; FixedUpdate (every 0.02 s of scaled time);
// Update; due Invokes; coroutines waiting on null/true/WaitForSeconds/WWW/AsyncOperation;
// LateUpdate; coroutines waiting on WaitForEndOfFrame; due Destroys; a pending LoadLevel.
// A coroutine that yields a WWW resumes on the next frame with the response in: that frame blocks
// until the request has finished (or timed out), so runs stay deterministic.
// Exceptions thrown by scripts are logged (Debug.LogException) and kept in EngineHost.Errors, and the
// frame goes on, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// EngineHost drives Engine, whose static lists and maps hold the objects, scripts, invokes,
    /// coroutines, pending destroys and pending level, so everything in one process shares them
    /// until Reset empties them. Messages reach scripts by name through reflection: Find looks up
    /// the method and caches it per type and name, and Call, used by the frame, the lifecycle and
    /// Send, runs it and starts a coroutine when it returns an IEnumerator. Activation flows
    /// through Attach, Awaken, EnabledChanged and Propagate, and EnabledChanged queues
    /// not-yet-started scripts for the next RunStarts.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>Exceptions thrown by scripts (and Debug.LogException) since the last Reset.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Called with the level name whenever Application.LoadLevel(Async) loads a level.</summary>
        public static Action<string> SceneLoader;
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;

        /// <summary>Destroys every object (calling OnDisable/OnDestroy), clears PlayerPrefs in memory,
        /// registered assets, input, invokes and coroutines; time to 0, timeScale 1, no scene name.</summary>
        public static void Reset()
        {
            foreach (var go in Engine.objects.ToArray())
                if (go.transform.parent == null) Engine.DestroyNow(go);
            Engine.objects.Clear(); Engine.behaviours.Clear(); Engine.pendingStart.Clear();
            Engine.invokes.Clear(); Engine.coroutines.Clear(); Engine.toDestroy.Clear();
            Engine.pendingLevel = null; Engine.pendingLevelOp = null; Engine.assets.Clear(); Engine.loaded.Clear();
            PlayerPrefs.Clear();
            Time.Reset();
            Input.Reset();
            Random.seed = 0;
            Application.loadedLevelName = "";
            SceneLoader = null;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Language = SystemLanguage.English;
            Social.Reset(); AndroidJavaObject.Calls.Clear(); Handheld.Reset();
            AudioListener.pause = false; AudioListener.volume = 1f;
            Errors.Clear();
        }

        /// <summary>Runs one frame of dt seconds (unscaled; Time.deltaTime is dt * timeScale).</summary>
        public static void Step(float dt = 1f / 60f) { Engine.Frame(dt); }

        /// <summary>Steps frames of dt until `seconds` of unscaled time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4));
            for (int i = 0; i < frames; i++) Step(dt);
        }

        /// <summary>Sends a message to every script on the object, as the engine does for OnTriggerEnter2D,
        /// OnClick and so on (private methods too; the argument is passed only if the method takes one).</summary>
        public static void Send(GameObject target, string message, object arg = null)
        {
            foreach (var c in target.comps.OfType<MonoBehaviour>().ToArray()) Engine.Call(c, message, arg);
        }

        /// <summary>OnApplicationFocus to every active script.</summary>
        public static void Focus(bool focus) { Engine.CallAll("OnApplicationFocus", focus); }

        // Input for the next frame.
        public static void MouseDown(int button = 0) { Input.Press("mouse" + button); }
        public static void MouseUp(int button = 0) { Input.Release("mouse" + button); }
        public static void MousePosition(Vector3 position) { Input.mousePositionField = position; }
        public static void KeyDown(KeyCode key) { Input.Press(key.ToString()); }

        /// <summary>Resources.Load(path) returns this asset (a prefab made by Prefab, an AudioClip, a TextAsset...).</summary>
        public static void Register(string path, Object asset) { Engine.assets[path] = asset; }

        /// <summary>A GameObject outside the scene (as a prefab asset is): no lifecycle, not found by Find;
        /// children parented under it and components added to it are part of the prefab.
        /// Object.Instantiate(prefab) makes a live copy in the scene.</summary>
        public static GameObject Prefab(string name = "Prefab")
        {
            Engine.makingAsset = true;
            try { return new GameObject(name); }
            finally { Engine.makingAsset = false; }
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(); // Resources.Load answers, one per path and type
        internal static bool makingAsset, inFrame;
        internal static string pendingLevel;
        internal static AsyncOperation pendingLevelOp;
        static int suspend; // >0 while Instantiate builds a clone: lifecycle waits until it's whole

        internal class InvokeEntry { public MonoBehaviour target; public string method; public float at; }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.ToArray().Where(g => !g.destroyed && !g.transform.root.gameObject.asset);
        }

        // ---------------- frame ----------------
        internal static void Frame(float dt)
        {
            inFrame = true;
            try
            {
                Time.Advance(dt);
                Input.BeginFrame();
                if (pendingLevelOp != null) { var op = pendingLevelOp; pendingLevelOp = null; LoadLevelNow(op.level); op.isDone = true; }
                RunStarts();
                Time.fixedAccum += Time.deltaTime;
                // Catch-up steps have no cap, unlike Unity, which limits them with
                // Time.maximumDeltaTime, so a single Step of 1 s runs FixedUpdate about once for
                // every 0.02 s it holds.
                while (Time.fixedAccum >= Time.fixedDeltaTime && Time.timeScale > 0f)
                {
                    Time.fixedAccum -= Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try { CallStarted("FixedUpdate"); } finally { Time.inFixed = false; }
                }
                CallStarted("Update");
                RunInvokes();
                RunCoroutines(false);
                CallStarted("LateUpdate");
                RunCoroutines(true);
                RunDestroys();
                if (pendingLevel != null) { var l = pendingLevel; pendingLevel = null; LoadLevelNow(l); }
            }
            finally { inFrame = false; Input.EndFrame(); }
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in list)
                {
                    if (mb.destroyed || mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
        }

        static void CallStarted(string method)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled && Find(mb.GetType(), method, false) != null)
                    Call(mb, method, null);
        }

        internal static void CallAll(string method, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled) Call(mb, method, arg);
        }

        // ---------------- messages by name ----------------
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

        /// <summary>The method the engine would call: declared on the type or a base (private too),
        /// preferring the overload that fits whether an argument is given.</summary>
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            if (!methodCache.TryGetValue(key, out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
                methodCache[key] = found = list.ToArray();
            }
            return found.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? found.FirstOrDefault();
        }

        /// <summary>Calls a message on a script; an IEnumerator result runs as a coroutine. False if it has no such method.</summary>
        internal static bool Call(MonoBehaviour mb, string method, object arg)
        {
            var m = Find(mb.GetType(), method, arg != null);
            if (m == null) return false;
            var r = Invoke(mb, m, arg);
            if (r is IEnumerator e) StartCoroutine(mb, e);
            return true;
        }

        internal static object Invoke(MonoBehaviour mb, string method, object arg)
        {
            var m = Find(mb.GetType(), method, arg != null);
            if (m == null) { Debug.LogError("Method " + method + " not found on " + mb.GetType().Name); return null; }
            return Invoke(mb, m, arg);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }

        internal static void Report(Exception e) { Debug.LogException(e); }

        // ---------------- components and lifecycle ----------------
        internal static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var t = types.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
                if (t != null) return t;
            }
            throw new ArgumentException("AddComponent: no component type named " + name);
        }

        internal static Component Attach(GameObject go, Component c)
        {
            c.go = go;
            go.comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (suspend == 0 && go.activeInHierarchy) Awaken(mb);
            }
            return c;
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake", null);
            if (!mb.destroyed && mb.enabledField && mb.go.activeInHierarchy) EnabledChanged(mb, true);
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool on)
        {
            if (on)
            {
                if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
                Call(mb, "OnEnable", null);
            }
            else Call(mb, "OnDisable", null);
        }

        /// <summary>After an object's activeSelf or parent changed: Awake/OnEnable or OnDisable down its hierarchy.</summary>
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (suspend > 0 || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            Propagate(go, now);
        }

        static void Propagate(GameObject go, bool on)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (on)
                {
                    if (!mb.awoken) Awaken(mb);
                    else if (mb.enabledField) EnabledChanged(mb, true);
                }
                else
                {
                    if (mb.awoken && mb.enabledField) EnabledChanged(mb, false);
                    StopCoroutines(co => co.owner == mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeField) Propagate(child.gameObject, on);
        }

        // ---------------- destroy ----------------
        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (!inFrame && !(obj is GameObject) && !(obj is Component)) { obj.destroyed = true; return; }
            toDestroy.Add(obj);
        }

        static void RunDestroys()
        {
            var due = toDestroy.ToList();
            toDestroy.Clear();
            foreach (var o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Propagate(go, false);
                KillTree(go);
                go.transform.parentField?.children.Remove(go.transform);
                go.transform.parentField = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { if (mb.isActiveAndEnabled && mb.awoken) EnabledChanged(mb, false); Kill(mb); }
                c.go?.comps.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void KillTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) KillTree(child.gameObject);
            foreach (var c in go.comps.ToArray())
            {
                if (c is MonoBehaviour mb) Kill(mb);
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Kill(MonoBehaviour mb)
        {
            StopCoroutines(co => co.owner == mb);
            invokes.RemoveAll(i => i.target == mb);
            if (mb.awoken) Call(mb, "OnDestroy", null);
            mb.destroyed = true;
            behaviours.Remove(mb);
        }

        // ---------------- instantiate ----------------
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            suspend++;
            try
            {
                clone = CloneTree(srcGo, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            }
            finally { suspend--; }
            clone.name = srcGo.name + "(Clone)";
            clone.transform.lp = position ?? srcGo.transform.position;
            clone.transform.lr = rotation ?? srcGo.transform.rotation;
            if (clone.activeInHierarchy) Propagate(clone, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeField = src.activeField };
            map[src] = go;
            var st = src.transform; var t = go.transform;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            map[st] = t;
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                Component nc;
                if (c.GetType().Assembly == typeof(Object).Assembly && !(c is MonoBehaviour))
                {
                    nc = (Component)c.ShallowCopy();
                    (nc as Renderer)?.Cloned();
                }
                else nc = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = nc;
                Attach(go, nc);
            }
            foreach (var child in st.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentField = t;
                t.children.Add(cg.transform);
            }
            return go;
        }

        /// <summary>Copies what the engine serializes: public fields (not [NonSerialized]) and [SerializeField]
        /// ones, up to MonoBehaviour; references into the cloned hierarchy are re-pointed to the copies.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).enabledField = b.enabledField;
            if (!(src is MonoBehaviour)) return;
            for (var t = src.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in SerializedFields(t))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType));
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && t.GetGenericArguments().Length == 0;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array arr)
            {
                var a = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) a.SetValue(CopyValue(arr.GetValue(i), map, depth), i);
                return a;
            }
            if (v is IList list && t.IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in list) l.Add(CopyValue(e, map, depth));
                return l;
            }
            if (depth > 7) return null;
            var copy = Activator.CreateInstance(t, true);
            for (var ct = t; ct != null && ct != typeof(object); ct = ct.BaseType)
                foreach (var f in SerializedFields(ct)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }

        // ---------------- invoke ----------------
        internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add(new InvokeEntry { target = mb, method = method, at = Time.time + delay });
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || inv.at > Time.time) continue;
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                invokes.Remove(inv);
                Invoke(inv.target, inv.method, null);
            }
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var co in coroutines.Where(c => which(c)).ToArray()) { co.done = true; coroutines.Remove(co); }
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more || co.done) { Finish(co); return; }
            object y = co.routine.Current;
            co.frame = Time.frameCount;
            if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            co.waitingOn = y;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { Finish(co); continue; }
                object y = co.waitingOn;
                bool ready;
                // Any other yielded value, a nested Coroutine included, resumes on the next frame,
                // unlike Unity, which waits for a yielded Coroutine to finish.
                if (y is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (y is WaitForSeconds) ready = Time.time >= co.resumeAt;
                else if (y is WWW www) ready = www.WaitDone();
                else if (y is AsyncOperation op) ready = op.isDone;
                else ready = co.frame < Time.frameCount;
                if (ready) Advance(co);
            }
        }

        // ---------------- levels ----------------
        internal static void LoadLevel(string name, AsyncOperation op)
        {
            if (op != null) { op.level = name; pendingLevelOp = op; return; }
            if (inFrame) pendingLevel = name;
            else LoadLevelNow(name);
        }

        static void LoadLevelNow(string name)
        {
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroy).ToArray()) DestroyNow(go);
            toDestroy.RemoveAll(o => o.destroyed);
            Application.loadedLevelName = name;
            EngineHost.SceneLoader?.Invoke(name);
        }
    }
}
