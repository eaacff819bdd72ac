// Stand-in-only driver of the Unity engine's player loop (UnityEngine.EngineLoop, not a Unity API): the start program and the tests
// call Frame/Frames/RunFor to run frames (Start, FixedUpdate, physics step, Update, coroutines, LateUpdate, end of frame, deferred Destroy, Time),
// and Reset to start clean. It also holds the object lifecycle (Awake/OnEnable/OnDisable/OnDestroy) used by GameObject and Object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        public static event Action FrameUpdate;
        public static bool QuitRequested { get; internal set; }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame(deltaTime);
        }

        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.unscaledTime + seconds - deltaTime * 0.001f;
            while (Time.unscaledTime < end && !QuitRequested) Frame(deltaTime);
        }

        internal static bool inFrame;

        // The main thread's context, as in the engine: awaits resume inside a frame, and an exception that escapes
        // an async void method is logged instead of ending the process.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<KeyValuePair<SendOrPostCallback, object>> posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (posted) posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            /// <summary>
            /// Send runs the callback at once on the calling thread, whereas Unity's main-thread
            /// context, when called from another thread, queues the callback for the main thread
            /// and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void RunPosted()
            {
                while (true)
                {
                    KeyValuePair<SendOrPostCallback, object> p;
                    lock (posted)
                    {
                        if (posted.Count == 0) return;
                        p = posted.Dequeue();
                    }
                    try { p.Key(p.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        static readonly MainThreadContext context = new MainThreadContext();

        static void EnsureContext()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            EnsureContext();
            inFrame = true;
            try { RunFrame(deltaTime); }
            finally { inFrame = false; }
        }

        static void RunFrame(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            SceneManager.RunPendingLoads();
            RunStarts();
            // FixedUpdate runs exactly once and physics steps once by Time.fixedDeltaTime in every
            // frame, whatever deltaTime is, unlike Unity, which runs as many fixed steps as the
            // elapsed time calls for, possibly none.
            CallAll("FixedUpdate");
            Physics.Simulate(Time.fixedDeltaTime);
            CallAll("Update");
            FrameUpdate?.Invoke();
            context.RunPosted();
            foreach (var c in coroutines.ToArray())
                if (!c.done && !(c.waitingOn is WaitForEndOfFrame) && IsReady(c)) Advance(c);
            CallAll("LateUpdate");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.waitingOn is WaitForEndOfFrame) Advance(c);
            // Objects whose Destroy falls due are removed only after the end-of-frame coroutines,
            // so those coroutines still see objects destroyed in Update or LateUpdate, whereas
            // Unity destroys them before rendering and so before WaitForEndOfFrame resumes.
            RunPendingDestroys(false);
            Input.EndFrame();
            Time.time += Time.deltaTime;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.frameCount++;
        }

        public static void Reset()
        {
            EnsureContext();
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transformField.parentField == null) DestroyNow(go);
            foreach (var go in GameObject.all.ToArray()) if (!go.destroyed) DestroyNow(go);
            foreach (var so in ScriptableObject.live.ToArray()) DestroyNow(so);
            GameObject.all.Clear();
            ScriptableObject.live.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            QuitRequested = false;
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Resources.Clear();
            SceneManager.Reset();
            Screen.Reset();
            Application.Reset();
            Time.Reset();
            Cysharp.Threading.Tasks.UniTaskLoop.Clear();
            DG.Tweening.TweenRunner.Clear();
            GUIUtility.systemCopyBuffer = string.Empty;
            AddressableAssets.Addressables.Clear();
            Photon.Pun.PhotonNetwork.Reset();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var ready = behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList();
                if (ready.Count == 0) return;
                foreach (var b in ready)
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    CallMessage(b, "Start");
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) CallMessage(b, message);
        }

        internal static void CallMessage(Object target, string message)
        {
            var type = target.GetType();
            var key = new KeyValuePair<Type, string>(type, message);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                m = MonoBehaviour.FindMethod(type, message);
                if (m != null && m.GetParameters().Length != 0) m = null;
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb && message == "Start") mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
        }

        // ---- activation ----

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Add(mb);
            if (c.gameObjectField.lifeActive) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                CallMessage(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabledField && !mb.onEnabled && mb.gameObjectField.lifeActive)
            {
                mb.onEnabled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (stopCoroutines) StopCoroutines(mb, c => true);
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            CallMessage(mb, "OnDisable");
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now != go.lifeActive)
            {
                go.lifeActive = now;
                foreach (var c in go.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed || go.lifeActive != now) continue;
                    if (now) Activate(mb); else Deactivate(mb, true);
                }
            }
            foreach (var child in go.transformField.children.ToArray()) RefreshActivation(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || mb.destroyed || !mb.gameObjectField.lifeActive) return;
            if (mb.enabledField) Activate(mb); else Deactivate(mb, false);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunPendingDestroys(bool all)
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var due = pendingDestroy.Where(p => all || p.Value <= Time.time + 1e-6f).ToList();
                if (due.Count == 0) return;
                foreach (var p in due) pendingDestroy.Remove(p);
                foreach (var p in due) if (p.Key) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed || obj.destroying) return;
            if (obj is GameObject go) { DestroyGameObject(go); return; }
            if (obj is Transform t)
            {
                Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (obj is Component c) { DestroyComponent(c); return; }
            obj.destroying = true;
            if (obj is ScriptableObject so)
            {
                CallMessage(so, "OnDisable");
                CallMessage(so, "OnDestroy");
                ScriptableObject.live.Remove(so);
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            c.destroying = true;
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb, true);
                if (mb.awoken) CallMessage(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.gameObjectField?.components.Remove(c);
            c.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var tree = new List<GameObject>();
            Collect(go, tree);
            foreach (var g in tree) g.destroying = true;
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) Deactivate(mb, true);
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        mb.destroying = true;
                                if (mb.awoken) CallMessage(mb, "OnDestroy");
                    }
            var parent = go.transformField.parentField;
            if (parent != null) parent.children.Remove(go.transformField);
            foreach (var g in tree)
            {
                foreach (var c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) behaviours.Remove(mb);
                }
                g.lifeActive = false;
                g.destroyed = true;
                GameObject.all.Remove(g);
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.transformField.children) Collect(child.gameObject, into);
        }

        internal static void DestroyScene(Scene scene)
        {
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transformField.parentField == null && !go.dontDestroyOnLoad && go.sceneField == scene)
                    DestroyNow(go);
        }

        internal static void DestroyAllButDontDestroyOnLoad()
        {
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transformField.parentField == null && !go.dontDestroyOnLoad) DestroyNow(go);
        }

        // ---- assets (objects kept out of the scenes, like prefabs) ----

        internal static bool buildingAsset;

        internal static Object BuildAsset(Func<Object> build)
        {
            bool was = buildingAsset;
            buildingAsset = true;
            Object asset;
            try { asset = build(); }
            finally { buildingAsset = was; }
            var go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null) MarkAsset(go.transformField.root.gameObject);
            return asset;
        }

        internal static void MarkAsset(GameObject root)
        {
            root.isAsset = true;
            var tree = new List<GameObject>();
            Collect(root, tree);
            foreach (var g in tree) GameObject.all.Remove(g);
            RefreshActivation(root);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && !c.done && match(c))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
        }

        static bool IsReady(Coroutine c)
        {
            if (Time.frameCount < c.readyFrame) return false;
            var w = c.waitingOn;
            if (w is WaitForSeconds) return Time.time + 1e-5f >= c.readyTime;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void Advance(Coroutine c)
        {
            c.waitingOn = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    other.waiters.Add(c);
                }
                else if (y is AsyncOperation op && op.isDone) continue;
                c.waitingOn = y;
                c.readyFrame = inFrame ? Time.frameCount + 1 : Time.frameCount;
                if (y is WaitForSeconds wfs) c.readyTime = Time.time + wfs.seconds;
                if (y is WaitForEndOfFrame) c.readyFrame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (var w in c.waiters.ToArray())
                if (!w.done && w.waitingOn == c) Advance(w);
            c.waiters.Clear();
        }
    }
}
