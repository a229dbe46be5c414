// Stand-in for the Unity player loop (host side): scenes, the frame loop, lifecycle messages, coroutines, Invoke, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static readonly List<GameObject> objects = new List<GameObject>();          // scene objects, creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // scene behaviours, creation order
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingLevel;
        internal static AsyncOperation pendingOp;
        internal static int assetDepth;   // > 0 while building assets (views, clones before they join the scene)

        internal class PendingInvoke { public MonoBehaviour owner; public string method; public float due; }

        // ================= host API
        public static void Reset(string dataFolder)
        {
            foreach (var root in Roots.ToArray()) DestroyNow(root);
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear();
            pendingDestroys.Clear(); timedDestroys.Clear();
            pendingLevel = null; pendingOp = null;
            Time.ResetClock();
            Input.ResetState();
            Resources.ClearCache();
            Animation.ResetAll();
            Camera.ResetAll();
            AndroidJavaClass.Calls.Clear();
            AndroidJavaClass.PaymentAnswer = "OnFailed";
            Debug.Exceptions.Clear();
            Application.SetDataFolder(dataFolder);
            Application.loadedLevelName = "";
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void LoadScene(string name)
        {
            Action build;
            // A name that was never registered throws here, including when Frame applies a pending
            // level, whereas Unity only logs an error for a level that is not in the build.
            if (!scenes.TryGetValue(name, out build)) throw new ArgumentException("Scene not registered: " + name);
            pendingLevel = null;
            foreach (var root in Roots.ToArray()) if (!root.dontDestroy) DestroyNow(root);
            Application.loadedLevelName = name;
            // LoadScene itself sends no OnLevelWasLoaded after build, whereas Unity sends that
            // message to the scripts once a level has loaded.
            build();
        }

        public static IEnumerable<GameObject> Roots
        {
            get { return objects.Where(o => !o.destroyed && o.transform.m_parent == null).ToList(); }
        }

        // "Name#3": the third active object of that name or path (rows cloned from one template share a name).
        public static GameObject Find(string path)
        {
            int hash = path.LastIndexOf('#'), n;
            if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out n)) return FindObject(path, false);
            var found = FindAll(path.Substring(0, hash)).Where(go => go.activeInHierarchy).ToList();
            return n >= 1 && n <= found.Count ? found[n - 1] : null;
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Seconds(float s) { Frames((int)Math.Ceiling(s * 60f - 1e-3f)); }

        public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", 1, paused); }
        public static void ApplicationQuit() { Broadcast("OnApplicationQuit", 0, null); }

        /// <summary>
        /// Frame itself never calls OnGUI, whereas Unity's loop also runs OnGUI on enabled scripts
        /// every frame.
        /// </summary>
        public static void Frame()
        {
            Time.Step();
            if (pendingLevel != null && (pendingOp == null || pendingOp.allowSceneActivation))
            {
                var op = pendingOp; pendingOp = null;
                LoadScene(pendingLevel);
                if (op != null) { op.isDone = true; op.progress = 1f; }
            }
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.live && !mb.started) { mb.started = true; CallMessage(mb, "Start"); }
            Physics.Step();
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.live) continue;
                if (!mb.started) { mb.started = true; CallMessage(mb, "Start"); if (mb.destroyed || !mb.live) continue; }
                CallMessage(mb, "Update");
            }
            foreach (var inv in invokes.ToArray())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (Time.time < inv.due || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                var m = FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.owner, m, null);
            }
            ResumeCoroutines(false);
            Animation.Tick();
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.live && mb.started) CallMessage(mb, "LateUpdate");
            ResumeCoroutines(true);
            for (int i = 0; i < timedDestroys.Count; i++)
                if (Time.time >= timedDestroys[i].Value) { ScheduleDestroy(timedDestroys[i].Key, 0); timedDestroys.RemoveAt(i--); }
            while (pendingDestroys.Count > 0)
            {
                var list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
        }

        // Calls a method by name on every MonoBehaviour of the object (public or not, inherited too).
        public static bool Send(GameObject go, string method, object arg)
        {
            if (Object.IsNull(go)) return false;
            bool found = false;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                var m = FindMethod(c.GetType(), method, arg != null ? 1 : -1, arg != null ? arg.GetType() : null);
                if (m == null) continue;
                found = true;
                Call(c, m, arg);
            }
            return found;
        }

        // ================= lifecycle
        internal static void RefreshTree(GameObject g)
        {
            if (!g.inScene || g.destroyed) return;
            foreach (var c in g.components.ToArray()) Refresh(c);
            foreach (var child in g.transform.children.ToArray()) RefreshTree(child.go);
        }

        // Brings a component's messages in line with its object's activity: Awake once, then OnEnable/OnDisable.
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.go == null || !c.go.inScene) return;
            if (!c.awoken && c.go.activeInHierarchy)
            {
                c.awoken = true;
                CallMessage(c, "Awake");
                if (c.destroyed) return;
            }
            bool act = c.go.activeInHierarchy;
            var b = c as Behaviour;
            if (b != null && c.awoken)
            {
                bool want = act && b.m_enabled;
                if (want && !b.live) { b.live = true; CallMessage(b, "OnEnable"); }
                else if (!want && b.live) { b.live = false; CallMessage(b, "OnDisable"); }
            }
            if (!c.go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb);
        }

        static void Broadcast(string method, int argc, object arg)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.live) continue;
                var m = FindMethod(mb.GetType(), method, argc);
                if (m != null) Call(mb, m, arg);
            }
        }

        // ================= reflection
        static readonly Dictionary<(Type, string, int, Type), MethodInfo> methodCache = new Dictionary<(Type, string, int, Type), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // argc: 0 or 1 = exactly that many parameters; -1 = either, the parameterless one first. With argType, of the
        // one-parameter overloads the one that takes it.
        internal static MethodInfo FindMethod(Type type, string name, int argc, Type argType = null)
        {
            var key = (type, name, argc, argType);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                MethodInfo zero = null, one = null;
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && zero == null) zero = m;
                    if (n == 1 && (one == null || argType != null && !one.GetParameters()[0].ParameterType.IsAssignableFrom(argType))) one = m;
                }
                found = argc == 0 ? zero : argc == 1 ? one : (zero ?? one);
            }
            methodCache[key] = found;
            return found;
        }
        internal static MethodInfo FindMethod(Type type, string name, bool withArg) { return FindMethod(type, name, withArg ? 1 : -1); }

        static void CallMessage(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, 0);
            if (m != null) Call(c, m, null);
        }
        internal static void CallIfDeclared(object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m != null) Call(target, m, null);
        }

        // Calls like the engine does: an exception is logged, not thrown; a returned IEnumerator runs as a coroutine.
        internal static object Call(object target, MethodInfo m, object arg)
        {
            object r = Invoke(target, m, arg);
            var e = r as IEnumerator;
            var mb = target as MonoBehaviour;
            if (e != null && mb != null) StartCoroutine(mb, e, null);
            return r;
        }
        internal static object Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { Coerce(arg, ps[0].ParameterType) });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is FormatException) { Debug.LogException(e); }
            return null;
        }
        static object Coerce(object arg, Type type)
        {
            if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(arg)) return arg;
            if (arg is IConvertible && (type.IsPrimitive || type.IsEnum || type == typeof(string)))
                return type.IsEnum ? Enum.ToObject(type, arg) : Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
            return arg;
        }

        // ================= coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.go.inScene || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines) if (co.owner == (object)owner) co.done = true;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                object w = co.wait;
                bool due;
                if (endOfFrame) due = w is WaitForEndOfFrame;
                else if (w is WaitForEndOfFrame) due = false;
                else if (co.waitFrame >= Time.frameCount) due = false;
                else if (w is WaitForSeconds) due = Time.time >= co.waitUntil;
                else if (w is AsyncOperation) due = ((AsyncOperation)w).isDone && !(w is ResourceRequest && pendingOp != null); // async loads queue behind a held scene load, as in Unity
                else if (w is Coroutine) due = ((Coroutine)w).done;
                else due = true;
                if (due) Step(co);
            }
        }

        // ================= destruction
        internal static void ScheduleDestroy(Object obj, float t)
        {
            var go = obj as GameObject ?? (obj as Component)?.go;
            if (go != null && !go.inScene)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss: " + obj.name);
                return;
            }
            if (t > 0) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var g = o as GameObject;
            if (g != null)
            {
                var all = new List<GameObject>();
                CollectTree(g, all);
                if (g.inScene)
                {
                    foreach (var x in all)
                        foreach (var c in x.components.ToArray())
                            if (c is Behaviour b && b.live && !c.destroyed) { b.live = false; CallMessage(c, "OnDisable"); }
                    foreach (var x in all)
                        foreach (var c in x.components.ToArray())
                            if (c.awoken && !c.destroyed) CallMessage(c, "OnDestroy");
                }
                if (g.transform.m_parent != null) g.transform.m_parent.children.Remove(g.transform);
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) Kill(c);
                }
                return;
            }
            if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'. Destroy the GameObject instead."); return; }
            var comp = o as Component;
            if (comp != null)
            {
                if (comp.go.inScene)
                {
                    if (comp is Behaviour b && b.live) { b.live = false; CallMessage(comp, "OnDisable"); }
                    if (comp.awoken) CallMessage(comp, "OnDestroy");
                }
                comp.go.components.Remove(comp);
                Kill(comp);
                return;
            }
            o.destroyed = true;
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => i.owner == (object)mb); }
        }

        static void CollectTree(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var c in g.transform.children) CollectTree(c.go, all);
        }

        // ================= lookup
        internal static GameObject FindObject(string path, bool activeOnly)
        {
            var found = FindAll(path);
            foreach (var go in found) if (go.activeInHierarchy) return go;
            return activeOnly || found.Count == 0 ? null : found[0];
        }
        // Every live object at that path: a name, or a path from a root (else from any object).
        static List<GameObject> FindAll(string path)
        {
            var found = new List<GameObject>();
            var parts = path.Trim('/').Split('/');
            if (parts.Length == 1)
            {
                foreach (var go in objects) if (!go.destroyed && go.name == path) found.Add(go);
            }
            else
            {
                foreach (var root in Roots) Match(root.transform, parts, 0, found);
                if (found.Count == 0)
                    foreach (var go in objects) if (!go.destroyed && go.transform.m_parent != null) Match(go.transform, parts, 0, found);
            }
            return found;
        }
        static void Match(Transform t, string[] parts, int i, List<GameObject> found)
        {
            if (t.go.name != parts[i]) return;
            if (i == parts.Length - 1) { found.Add(t.go); return; }
            foreach (var c in t.children) Match(c, parts, i + 1, found);
        }
    }
}
