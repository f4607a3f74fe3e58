// Stand-in for the Unity player loop: the host API (scenes, resources, frames), object lifecycle, messages, coroutines, Invoke and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static TextWriter Out = Console.Out;

        /// <summary>
        /// Every Step advances time by exactly this fixed 0.02 seconds and runs FixedUpdate exactly
        /// once. Unity's frame time varies, and it may run FixedUpdate zero or several times in one
        /// frame.
        /// </summary>
        internal const float FrameTime = 0.02f;
        internal static double time;
        internal static int frameCount;
        internal static bool inFrame;
        internal static int suppress;
        internal static int version;
        internal static int assetDepth;
        internal static List<GameObject> objects = new List<GameObject>();
        static List<GameObject> buildCollector;
        static int orderCounter;

        static readonly List<string> sceneNames = new List<string>();
        static readonly List<Action> sceneBuilders = new List<Action>();
        internal static int currentScene = -1;
        static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();

        static readonly Dictionary<string, Func<Object>> resourceBuilders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();

        static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly object FixedToken = new object();

        class Timed { public double due; public MonoBehaviour target; public string method; public Action action; public long seq; }
        static List<Timed> timers = new List<Timed>();
        static long timerSeq;
        static List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        static List<Action> frameActions = new List<Action>();

        // ---------------- host API ----------------

        public static void Reset()
        {
            version++;
            suppress = 0; assetDepth = 0; buildCollector = null; inFrame = false;
            foreach (GameObject go in objects) MarkDestroyed(go);
            foreach (Object o in resources.Values) if (o is GameObject g) MarkDestroyed(g);
            objects.Clear();
            sceneNames.Clear(); sceneBuilders.Clear(); currentScene = -1; pendingLoads.Clear();
            resourceBuilders.Clear(); resources.Clear();
            pendingStart.Clear(); coroutines.Clear(); timers.Clear(); pendingDestroy.Clear(); frameActions.Clear();
            time = 0; frameCount = 0; orderCounter = 0;
            // Each Reset reseeds Random with the same DefaultSeed, so runs repeat the same
            // numbers, whereas Unity seeds Random differently on each start.
            Random.InitState(Random.DefaultSeed);
            Photon.Pun.PhotonNetwork.Reset();
            Input.ResetState();
            Physics.ResetState();
            Camera.ResetState();
            EventSystems.EventSystem.ResetState();
            UI.InputField.focused = null;
            hover = null;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform t in go.transform.children) MarkDestroyed(t.gameObject);
        }

        public static void RegisterScene(string name, Action build)
        {
            sceneNames.Add(name);
            sceneBuilders.Add(build);
        }

        public static void RegisterResource(string path, Func<Object> build) => resourceBuilders[path] = build;

        internal static Object LoadResource(string path)
        {
            if (resources.TryGetValue(path, out Object o)) return o;
            if (!resourceBuilders.TryGetValue(path, out Func<Object> build)) return null;
            assetDepth++; suppress++;
            try { o = build(); }
            finally { assetDepth--; suppress--; }
            resources[path] = o;
            return o;
        }

        public static void Step()
        {
            if (inFrame) return;
            inFrame = true;
            frameCount++;
            time += FrameTime;
            try
            {
                RunPendingStarts();
                Input.BeginFrame();
                var actions = frameActions.ToArray();
                frameActions.Clear();
                foreach (Action a in actions) Guard(a);
                ForEachBehaviour(m => m.FixedUpdate);
                Physics.CheckTriggers();
                ResumeCoroutines(true);
                MouseMessages();
                ForEachBehaviour(m => m.Update);
                UI.InputField.AfterUpdate();
                ResumeCoroutines(false);
                RunTimers();
                ForEachBehaviour(m => m.LateUpdate);
                EndOfFrame();
            }
            finally { inFrame = false; }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime, MidpointRounding.AwayFromZero);
            if (frames == 0 && seconds > 0) frames = 1;
            for (int i = 0; i < frames; i++) Step();
        }

        internal static void Schedule(float delaySeconds, Action action) =>
            timers.Add(new Timed { due = time + delaySeconds, action = action, seq = ++timerSeq });

        internal static void QueueFrameAction(Action a) => frameActions.Add(a);

        // ---------------- registry ----------------

        internal static void Register(GameObject go)
        {
            go.order = ++orderCounter;
            if (assetDepth > 0) { go.isAsset = true; return; }
            objects.Add(go);
            buildCollector?.Add(go);
        }

        internal static bool NeedsRectTransform(Type t) =>
            typeof(UI.Graphic).IsAssignableFrom(t) || typeof(UI.Selectable).IsAssignableFrom(t);

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in ActiveObjects())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Objects in hierarchy order: roots in creation order, then depth first.
        internal static List<GameObject> HierarchyOrder(bool activeOnly)
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                if (t.gameObject.destroyed || (activeOnly && !t.gameObject.activeSelf)) return;
                list.Add(t.gameObject);
                foreach (Transform c in t.children) Walk(c);
            }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parentInternal == null) Walk(go.transform);
            return list;
        }

        internal static string PathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parentInternal; t != null; t = t.parentInternal) p = t.name + "/" + p;
            return p;
        }

        // ---------------- messages ----------------

        internal class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
            public MethodInfo OnMouseEnter, OnMouseOver, OnMouseExit;
            public MethodInfo OnTriggerEnter, OnTriggerExit;
        }
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        internal static Messages MessagesOf(Type t)
        {
            if (messageCache.TryGetValue(t, out Messages m)) return m;
            m = new Messages();
            foreach (FieldInfo f in typeof(Messages).GetFields())
            {
                MethodInfo mi = f.Name.StartsWith("OnTrigger") ? (FindMessage(t, f.Name, 1) ?? FindMessage(t, f.Name, 0)) : FindMessage(t, f.Name, 0);
                f.SetValue(m, mi);
            }
            messageCache[t] = m;
            return m;
        }

        static MethodInfo FindMessage(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == parameters && !mi.IsAbstract) return mi;
            return null;
        }

        // Any instance method by name at any access level; parameters -1 accepts 0 or 1.
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsAbstract) continue;
                    int n = mi.GetParameters().Length;
                    if (parameters < 0 ? n <= 1 : n == parameters) return mi;
                }
            return null;
        }

        internal static void Call(Behaviour b, MethodInfo m, params object[] args)
        {
            if (m == null) return;
            object result;
            try
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) args = null;
                result = m.Invoke(b, args);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            // Any message method that returns an IEnumerator is started as a coroutine here,
            // including Update or Awake. Unity accepts this only for messages such as Start and
            // reports an error for Update.
            if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void ForEachBehaviour(Func<Messages, MethodInfo> pick)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && mb.gameObject == go && go.activeInHierarchy)
                    {
                        MethodInfo m = pick(MessagesOf(mb.GetType()));
                        if (m != null) Call(mb, m);
                    }
                }
            }
        }

        internal static void SendToObject(GameObject go, Func<Messages, MethodInfo> pick, object arg, bool enabledOnly)
        {
            if (Object.IsNull(go)) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && (!enabledOnly || mb.isActiveAndEnabled))
                {
                    MethodInfo m = pick(MessagesOf(mb.GetType()));
                    if (m != null) Call(mb, m, arg);
                }
            }
        }

        // ---------------- lifecycle ----------------

        internal static void RefreshComponent(Component c)
        {
            if (!(c is Behaviour b) || suppress > 0 || b.destroyed) return;
            GameObject go = b.gameObject;
            if (go == null || go.isAsset || go.destroyed) return;
            MonoBehaviour mb = b as MonoBehaviour;
            if (go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                if (mb != null)
                {
                    pendingStart.Add(mb);
                    Call(mb, MessagesOf(mb.GetType()).Awake);
                    if (b.destroyed) return;
                }
            }
            bool active = go.activeInHierarchy;
            bool want = active && b.enabled && b.awoken;
            if (want && !b.enabledState)
            {
                b.enabledState = true;
                if (mb != null) Call(mb, MessagesOf(mb.GetType()).OnEnable);
            }
            else if (!want && b.enabledState)
            {
                b.enabledState = false;
                if (mb != null) Call(mb, MessagesOf(mb.GetType()).OnDisable);
            }
            if (!active && mb != null) StopCoroutines(mb);
        }

        internal static void RefreshTree(GameObject root)
        {
            version++;
            if (suppress > 0 || root.isAsset) return;
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.gameObject); foreach (Transform ch in t.children) Walk(ch); }
            Walk(root.transform);
            foreach (GameObject go in list)
                foreach (Component c in go.components.ToArray()) RefreshComponent(c);
        }

        static void RunPendingStarts()
        {
            bool progress = true;
            while (progress && pendingStart.Count > 0)
            {
                progress = false;
                var list = pendingStart;
                pendingStart = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in list)
                {
                    if (mb.destroyed || mb.started) continue;
                    if (mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        progress = true;
                        Call(mb, MessagesOf(mb.GetType()).Start);
                    }
                    else pendingStart.Add(mb);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float t) => pendingDestroy.Add((obj, time + t));

        static void EndOfFrame()
        {
            var due = pendingDestroy.Where(p => p.due <= time + 1e-6).ToList();
            pendingDestroy.RemoveAll(p => p.due <= time + 1e-6);
            foreach (var p in due) DestroyNow(p.obj);

            if (pendingLoads.Count > 0)
            {
                AsyncOperation op = pendingLoads[0];
                if (op.allowSceneActivation)
                {
                    pendingLoads.RemoveAt(0);
                    LoadSceneNow(op.sceneIndex);
                    op.Complete();
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            version++;
            if (o is GameObject go)
            {
                var list = new List<GameObject>();
                void Walk(Transform t) { list.Add(t.gameObject); foreach (Transform ch in t.children) Walk(ch); }
                Walk(go.transform);
                foreach (GameObject g in list)
                    foreach (Component c in g.components.ToArray()) DisableForDestroy(c);
                foreach (GameObject g in list)
                    foreach (Component c in g.components.ToArray()) OnDestroyMessage(c);
                go.transform.parentInternal?.children.Remove(go.transform);
                go.transform.parentInternal = null;
                foreach (GameObject g in list)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); }
            else if (o is Component c)
            {
                DisableForDestroy(c);
                OnDestroyMessage(c);
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void DisableForDestroy(Component c)
        {
            if (c is Behaviour b && b.enabledState)
            {
                b.enabledState = false;
                if (b is MonoBehaviour mb) Call(mb, MessagesOf(mb.GetType()).OnDisable);
            }
        }

        static void OnDestroyMessage(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            StopCoroutines(mb);
            CancelInvoke(mb);
            if (mb.awoken) Call(mb, MessagesOf(mb.GetType()).OnDestroy);
        }

        // ---------------- scenes ----------------

        internal static int SceneIndex(string name) => sceneNames.IndexOf(name);
        internal static string SceneName(int index) => index >= 0 && index < sceneNames.Count ? sceneNames[index] : "";

        internal static AsyncOperation RequestLoad(int index, bool sync)
        {
            if (index < 0 || index >= sceneBuilders.Count)
            {
                if (index >= 0) Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been registered");
                return null;
            }
            var op = new AsyncOperation { sceneIndex = index };
            // A synchronous load requested outside a frame builds the new scene immediately. A
            // synchronous load requested inside a frame goes ahead of queued async loads and is
            // built at that frame's end. Unity's SceneManager.LoadScene never loads immediately;
            // it loads in the next frame.
            if (sync && !inFrame) { LoadSceneNow(index); op.Complete(); return op; }
            if (sync) pendingLoads.Insert(0, op); else pendingLoads.Add(op);
            return op;
        }

        static void LoadSceneNow(int index)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentInternal == null && !go.dontDestroy) DestroyNow(go);
            hover = null;
            currentScene = index;
            var created = new List<GameObject>();
            var outer = buildCollector;
            buildCollector = created;
            suppress++;
            try { sceneBuilders[index](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { suppress--; buildCollector = outer; }
            foreach (GameObject go in created)
                if (!go.destroyed)
                    foreach (Component c in go.components.ToArray()) RefreshComponent(c);
        }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy || owner.gameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.startedFrame = frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.done = true; return; }
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            c.waitFor = null;
            c.resumeAt = -1;
            switch (y)
            {
                case WaitForSeconds w: c.resumeAt = time + w.seconds; break;
                case WaitForFixedUpdate _: c.waitFor = FixedToken; break;
                case Coroutine inner: c.waitFor = inner; break;
                case CustomYieldInstruction cy: c.waitFor = cy; break;
                case AsyncOperation op: c.waitFor = op; break;
                case IEnumerator nested:
                    c.waitFor = StartCoroutine(c.owner, nested);
                    break;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.resumeAt >= 0) return time >= c.resumeAt - 1e-6;
            switch (c.waitFor)
            {
                case null: return true;
                case Coroutine inner: return inner.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return false;
            }
        }

        static void ResumeCoroutines(bool fixedPhase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.gameObject == null || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.startedFrame == frameCount) continue;
                bool isFixed = c.waitFor == FixedToken;
                if (fixedPhase != isFixed) continue;
                if (isFixed || Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner) c.done = true;
        }

        // ---------------- Invoke and scheduled actions ----------------

        internal static void AddInvoke(MonoBehaviour target, string method, float delay) =>
            timers.Add(new Timed { due = time + delay, target = target, method = method, seq = ++timerSeq });

        internal static void CancelInvoke(MonoBehaviour target) =>
            timers.RemoveAll(t => t.target == (object)target);

        static void RunTimers()
        {
            while (true)
            {
                Timed next = null;
                foreach (Timed t in timers)
                    if (t.due <= time + 1e-6 && (next == null || t.due < next.due || (t.due == next.due && t.seq < next.seq))) next = t;
                if (next == null) return;
                timers.Remove(next);
                if (next.action != null) { Guard(next.action); continue; }
                if (next.target.destroyed) continue;
                MethodInfo m = FindMethod(next.target.GetType(), next.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + next.target.GetType().Name + "." + next.method + " couldn't be called.");
                else Call(next.target, m);
            }
        }

        // ---------------- mouse messages ----------------

        static GameObject hover;

        static void MouseMessages()
        {
            Ray ray = Camera.ScreenRay(Input.mousePosition);
            GameObject hit = null;
            if (Physics.Raycast(ray, out RaycastHit h, Mathf.Infinity, ~(1 << 2), QueryTriggerInteraction.UseGlobal)) hit = h.collider.gameObject;
            if (Object.IsNull(hover)) hover = null;
            if (hit != hover)
            {
                if (hover != null) SendToObject(hover, m => m.OnMouseExit, null, true);
                hover = hit;
                if (hover != null) SendToObject(hover, m => m.OnMouseEnter, null, true);
            }
            if (hover != null) SendToObject(hover, m => m.OnMouseOver, null, true);
        }
    }
}
