// Not a Unity type: the host's side of the engine stand-in. It owns the scene, sends the messages,
// runs the player loop one frame at a time and acts for the user (pause, quit, GUI clicks, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal sealed class InvokeEntry { public MonoBehaviour target; public string method; public double due; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        internal static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<string> SceneNames = new List<string>();
        static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        static readonly List<string> clicks = new List<string>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        const float DefaultDeltaTime = 1f / 30f;

        public static float DeltaTime { get; set; } = DefaultDeltaTime;
        public static bool QuitRequested { get; internal set; }
        public static bool Paused { get; private set; }
        public static string ActiveScene { get; private set; }
        public static IList<string> OpenedUrls { get; } = new List<string>();
        /// <summary>Captions drawn by GUI.Label/Box/Button/Window in the last OnGUI pass.</summary>
        public static IList<string> GuiTexts { get; } = new List<string>();

        public static void Reset()
        {
            foreach (var g in Objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            foreach (var co in Coroutines) co.done = true;
            Objects.Clear(); Behaviours.Clear(); Coroutines.Clear(); Invokes.Clear(); pendingDestroys.Clear();
            lock (clicks) clicks.Clear();
            lock (OpenedUrls) OpenedUrls.Clear();
            GuiTexts.Clear();
            QuitRequested = Paused = false;
            ActiveScene = null;
            DeltaTime = DefaultDeltaTime;
            Time.ResetClock();
            Screen.SetResolution(1280, 720, false);
            GUI.skin = null;
            Application.LoadSettings();
            PlayerPrefs.Reload();
            ResetDevices();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        public static void RunFrame()
        {
            // A frame sends Update, LateUpdate and OnGUI once each, with no FixedUpdate or physics
            // step. Unity can run FixedUpdate several times in a frame and calls OnGUI once per
            // GUI event.
            Time.Advance();
            StartPending();
            SendToEnabled("Update", true);
            ResumeCoroutines(false);
            RunInvokes();
            SendToEnabled("LateUpdate", true);
            GuiTexts.Clear();
            SendToEnabled("OnGUI", false);
            lock (clicks) clicks.Clear();
            ResumeCoroutines(true);
            ProcessDestroys();
            FinishFrame();
        }

        public static void Pause() { Paused = true; SendToActive("OnApplicationPause", true); }
        public static void Resume() { Paused = false; SendToActive("OnApplicationPause", false); }

        public static void Quit()
        {
            foreach (var mb in Behaviours.ToArray()) if (mb.awoken && !mb.destroyed) Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            foreach (var g in Objects.Where(g => g.transform.parentT == null).ToArray()) DestroyNow(g);
            pendingDestroys.Clear(); Coroutines.Clear(); Invokes.Clear();
        }

        /// <summary>A click on the button with that caption in the next OnGUI pass; a click no button takes is lost.</summary>
        public static void ClickGuiButton(string caption) { lock (clicks) clicks.Add(caption); }
        internal static bool TakeClick(string caption) { lock (clicks) return clicks.Remove(caption); }

        public static void RegisterScene(string name, Action build)
        {
            SceneBuilders[name] = build;
            if (!SceneNames.Contains(name)) SceneNames.Add(name);
        }

        /// <summary>Destroys the objects not marked DontDestroyOnLoad nor DontSave (as HideAndDontSave), runs the scene's builder (none: empty scene), wakes the
        /// new objects (Awake/OnEnable in creation order, once the whole scene exists, as Unity does), sends OnLevelWasLoaded.</summary>
        public static void LoadScene(string name)
        {
            // The old scene is torn down and the new one is built and woken before this method
            // returns. Unity's LoadScene finishes only in the next frame.
            foreach (var g in Objects.Where(g => g.transform.parentT == null && !g.dontDestroyOnLoad && (g.hideFlags & HideFlags.DontSave) != HideFlags.DontSave).ToArray()) DestroyNow(g);
            ActiveScene = name;
            if (SceneBuilders.TryGetValue(name, out var build))
            {
                buildingScene = true;
                try { build(); } finally { buildingScene = false; }
                foreach (var g in Objects.ToArray())
                    if (g.activeInHierarchy) foreach (var c in g.components.ToArray()) Activate(c);
            }
            SendToActive("OnLevelWasLoaded", SceneNames.IndexOf(name));
        }

        static void StartPending()
        {
            MonoBehaviour[] pending;
            while ((pending = Behaviours.Where(b => b.on && !b.started).ToArray()).Length > 0)
                foreach (var mb in pending)
                    if (mb.on && !mb.started && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
        }

        static void SendToEnabled(string message, bool startedOnly)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb.on && !mb.destroyed && (mb.started || !startedOnly)) Send(mb, message);
        }

        static void SendToActive(string message, params object[] args)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, message, args);
        }

        // Messages: found by name on the script's own classes, public or private, like Unity.
        static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition));
            return methods[(type, name)] = list.ToArray();
        }

        internal static object Call(MonoBehaviour mb, string name, object[] args, out bool found)
        {
            var ms = Methods(mb.GetType(), name);
            var m = ms.FirstOrDefault(x => x.GetParameters().Length == args.Length) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
            found = m != null;
            if (m == null) return null;
            try { return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null); }
            catch (Exception e) { Debug.LogException(e, mb); return null; }
        }

        internal static bool Send(MonoBehaviour mb, string name, params object[] args)
        {
            var result = Call(mb, name, args, out bool found);
            // Any message whose method returns an IEnumerator starts a coroutine here, Update and
            // LateUpdate included. Unity runs only some messages, such as Start, as coroutines.
            if (result is IEnumerator routine && !mb.destroyed) StartCoroutine(mb, routine, name);
            return found;
        }

        static bool buildingScene;

        internal static void Activate(Component c)
        {
            if (c.destroyed || buildingScene) return;
            if (!c.awoken) { c.awoken = true; if (c is MonoBehaviour mb) Send(mb, "Awake"); }
            if (c is Behaviour b && !b.destroyed && b.enabledFlag && !b.on && b.go.activeInHierarchy)
            {
                b.on = true;
                if (b is MonoBehaviour m) Send(m, "OnEnable");
            }
        }

        internal static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.on) { b.on = false; if (b is MonoBehaviour m) Send(m, "OnDisable"); }
        }

        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            var nodes = root.Subtree().ToArray();
            var before = nodes.Select(n => n.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < nodes.Length; i++)
            {
                var n = nodes[i];
                bool now = n.activeInHierarchy;
                if (now == before[i]) continue;
                foreach (var c in n.components.ToArray())
                {
                    if (n.activeInHierarchy != now) break;
                    if (now) Activate(c); else Deactivate(c);
                }
                if (!now) StopCoroutines(co => co.owner.go == n);
            }
        }

        internal static void DestroyLater(Object obj, float t) => pendingDestroys.Add((obj, Time.t + t));

        static void ProcessDestroys()
        {
            List<(Object obj, double due)> due;
            while ((due = pendingDestroys.Where(p => p.due <= Time.t + 1e-6).ToList()).Count > 0)
            {
                pendingDestroys.RemoveAll(p => p.due <= Time.t + 1e-6);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (o is GameObject g)
            {
                var nodes = g.Subtree().ToArray();
                foreach (var c in nodes.SelectMany(n => n.components).ToArray()) Deactivate(c);
                foreach (var c in nodes.SelectMany(n => n.components).ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                g.transform.parentT?.children.Remove(g.transform);
                foreach (var n in nodes) { n.destroyed = true; foreach (var c in n.components) c.destroyed = true; }
            }
            else if (o is Component c)
            {
                Deactivate(c);
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
            Objects.RemoveAll(x => x.destroyed);
            Behaviours.RemoveAll(x => x.destroyed);
            Invokes.RemoveAll(x => x.target.destroyed);
            StopCoroutines(co => co.owner.destroyed);
        }

        // Coroutines: run to the first yield at once, then resume in the frame's coroutine or end-of-frame step.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, name);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                co.frame = Time.frameCount; co.endOfFrame = false; co.until = null;
                switch (top.Current)
                {
                    case WaitForSeconds w: var due = Time.t + w.seconds; co.until = () => Time.t + 1e-6 >= due; return;
                    case WaitForEndOfFrame _: co.endOfFrame = true; return;
                    case Coroutine c: co.until = () => c.done; return;
                    case AsyncOperation op: co.until = () => op.isDone; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        static void Finish(Coroutine co) { co.done = true; Coroutines.Remove(co); }

        internal static void StopCoroutines(Func<Coroutine, bool> which) { foreach (var co in Coroutines.Where(which).ToArray()) Finish(co); }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.done || co.endOfFrame != endOfFrame || !endOfFrame && co.frame >= Time.frameCount) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { Finish(co); continue; }
                try { if (co.until != null && !co.until()) continue; }
                catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); continue; }
                Step(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
        {
            if (Methods(mb.GetType(), method).Length == 0) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            Invokes.Add(new InvokeEntry { target = mb, method = method, due = Time.t + time });
        }

        static void RunInvokes()
        {
            foreach (var i in Invokes.ToArray())
            {
                if (!Invokes.Contains(i) || i.due > Time.t + 1e-6) continue;
                Invokes.Remove(i);
                if (!i.target.destroyed) Send(i.target, i.method);
            }
        }
    }
}
