// Plain stand-in for the Unity player itself, written for this project (not Unity's code):
// one World holds the scene objects, prefabs, clock, sub-systems, and runs the frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class World
    {
        [ThreadStatic] public static World current;   // per thread, so worlds may run side by side
        public const float FixedStep = 0.02f;

        public float time, deltaTime;
        public int frameCount;
        public InputState input;
        public ScreenState screen;
        public GuiState gui;
        public NetPeer net;
        public float fogDensity;
        public float audioVolume = 1f;
        public readonly List<string> log = new List<string>();
        public bool echo = true;
        public string loadedLevelName = "";
        public int loadedLevel = -1;
        public bool quitRequested;

        internal readonly List<GameObject> objects = new List<GameObject>();   // creation order
        internal readonly List<Component> comps = new List<Component>();       // creation order
        internal readonly List<Object> pendingDestroy = new List<Object>();
        readonly List<Coroutine> coroutines = new List<Coroutine>();
        readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        double clock, fixedClock;   // double sums, so long runs keep frame and fixed-step times exact
        bool building;
        string pendingLevel;

        public World()
        {
            input = new InputState();
            screen = new ScreenState();
            gui = new GuiState();
            net = new NetPeer(this);
        }

        public void MakeCurrent() { current = this; }

        public void Log(string line)
        {
            log.Add(line);
            if (echo) Console.WriteLine(line);
        }

        internal void LogException(string where, Exception e)
        {
            string stack = e.StackTrace ?? "";
            int nl = stack.IndexOf('\n');
            stack = (nl < 0 ? stack : stack.Substring(0, nl)).Trim();
            Log("Exception in " + where + ": " + e.GetType().Name + ": " + e.Message + (stack.Length > 0 ? " " + stack : ""));
        }

        // ---- scenes and level loads ----

        public void AddScene(string name, Action builder) { scenes.Add(new KeyValuePair<string, Action>(name, builder)); }

        public void LoadLevel(string nameOrNull, int index = -1)
        {
            string name = nameOrNull ?? (index >= 0 && index < scenes.Count ? scenes[index].Key : null);
            if (name == null || SceneIndex(name) < 0) Log("Level '" + (nameOrNull ?? index.ToString()) + "' couldn't be loaded");
            else pendingLevel = name;
        }

        int SceneIndex(string name)
        {
            for (int i = 0; i < scenes.Count; i++) if (scenes[i].Key == name) return i;
            return -1;
        }

        public void LoadLevelNow(string name)
        {
            int index = SceneIndex(name);
            if (index < 0) { Log("Level '" + name + "' couldn't be loaded"); return; }
            current = this;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parentT is null && !g.asset && !g.keepOnLoad) DestroyNow(g);
            Purge();
            net.ResetSceneViewIds();
            loadedLevelName = name;
            loadedLevel = index;
            building = true;
            try { scenes[index].Value(); }
            catch (Exception e) { LogException("scene " + name, e); }
            finally { building = false; }
            Behaviour[] awake = pendingAwake.ToArray();
            pendingAwake.Clear();
            AwakeAll(awake);
            Log("Loaded level " + name);
        }

        // ---- prefabs ----

        public GameObject CreatePrefab(string name) { return new GameObject(name, this) { asset = true }; }

        public GameObject FindPrefab(string name)
        {
            foreach (GameObject g in objects) if (g.asset && !g.destroyed && g.name == name) return g;
            return null;
        }

        // ---- the frame ----

        public void Step(float dt)
        {
            current = this;
            frameCount++;
            clock += dt;
            time = (float)clock;
            deltaTime = dt;
            input.BeginFrame();
            net.Receive();
            RunStarts();
            // There is no cap on catch-up steps, so one long dt runs every fixed step that fits. A
            // dt of 1 second gives 50 FixedUpdate calls. Unity stops at its maximum allowed
            // timestep instead.
            while (fixedClock + FixedStep <= clock + 1e-6)
            {
                fixedClock += FixedStep;
                deltaTime = FixedStep;
                Physics.Simulate(this);
                Send("FixedUpdate");
            }
            deltaTime = dt;
            Send("Update");
            RunCoroutines();
            gui.BeginFrame();
            // OnGUI is sent once per frame here. Unity calls OnGUI several times per frame, for
            // layout, for repaint and for each input event.
            Send("OnGUI");
            gui.EndFrame();
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            Purge();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadLevelNow(level);
            }
            net.SendQueued();
        }

        public void Dispose()
        {
            net.Shutdown();
            foreach (GameObject g in objects) DestroyNow(g);
            Purge();
            if (current == this) current = null;
        }

        internal void RunStarts()
        {
            // by index: objects made by a Start get theirs in the same pass
            for (int i = 0; i < comps.Count; i++)
            {
                if (comps[i] is Behaviour b && !b.started && b.awoken && !b.destroyed && b.enabled && b.owner.InScene)
                {
                    b.started = true;
                    Call(b, "Start", Array.Empty<object>());
                }
            }
        }

        void Send(string message)
        {
            foreach (Component c in comps.ToArray())
                if (c is Behaviour b && b.started && b.enabled && !b.destroyed && b.owner.InScene)
                    Call(b, message, Array.Empty<object>());
        }

        internal void AwakeAll(IEnumerable<Behaviour> list)
        {
            foreach (Behaviour b in list)
            {
                if (b.awoken || b.destroyed) continue;
                if (building) pendingAwake.Add(b);
                else if (b.owner.InScene)
                {
                    b.awoken = true;
                    Call(b, "Awake", Array.Empty<object>());
                }
            }
        }

        // ---- messages ----

        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> methods =
            new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        // Instance method by name and parameter count, public or not, inherited from script classes too.
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            return methods.GetOrAdd((type, name, argc), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.IsGenericMethodDefinition) return m;
                return null;
            });
        }

        bool Call(Component target, string method, object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), method, args.Length);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (Exception e) { LogException(target.GetType().Name + "." + method, e); }
            return true;
        }

        public static bool Invoke(MonoBehaviour target, string method, object[] args)
        {
            return !(target is null) && !target.destroyed && target.owner.world.Call(target, method, args ?? Array.Empty<object>());
        }

        public List<T> Components<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in comps) if (c is T t && !c.destroyed && c.owner.InScene) list.Add(t);
            return list;
        }

        // ---- coroutines ----

        internal Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            string name = routine.GetType().Name;   // compiler names iterators "<Method>d__N"
            int close = name.IndexOf('>');
            var c = new Coroutine { owner = owner, routine = routine, method = name.StartsWith("<") && close > 0 ? name.Substring(1, close - 1) : name };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        internal void StopCoroutines(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner) && (method == null || c.method == method)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static bool Dead(Coroutine c) { return c.done || c.owner.destroyed || c.owner.owner.destroyed; }

        // Runs the routine to its next yield and records what it waits for.
        void Resume(Coroutine c)
        {
            while (true)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { LogException(c.owner.GetType().Name + "." + c.method, e); more = false; }
                if (!more) break;
                object y = c.routine.Current;
                c.frame = frameCount;
                // Only WaitForSeconds and a Coroutine get their own timing here. Any other yielded
                // value just waits for the next frame, whereas Unity resumes after
                // WaitForFixedUpdate at the next fixed step and after WaitForEndOfFrame later in
                // the same frame.
                c.until = y is WaitForSeconds w ? time + w.seconds : 0f;
                c.waitFor = y as Coroutine;
                if (c.waitFor == null || !c.waitFor.done) return;
            }
            c.done = true;
            coroutines.Remove(c);
            // whoever waited on this one goes on at once
            foreach (Coroutine waiter in coroutines.ToArray())
                if (ReferenceEquals(waiter.waitFor, c) && !Dead(waiter)) Resume(waiter);
        }

        void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (Dead(c)) { c.done = true; continue; }
                if (c.frame >= frameCount || time + 1e-5f < c.until || (c.waitFor != null && !c.waitFor.done)) continue;
                Resume(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destruction ----

        void DestroyNow(Object o)
        {
            // Destruction here only unlinks and flags the object, with no OnDisable or OnDestroy
            // message. Unity sends both to an awoken script when it or its GameObject is
            // destroyed, including by a level load.
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                g.transform.parentT?.children.Remove(g.transform);
                Mark(g);
            }
            else if (o is Component c)
            {
                c.owner.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Mark(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform child in g.transform.children) Mark(child.gameObject);
        }

        void Purge()
        {
            objects.RemoveAll(g => g.destroyed);
            comps.RemoveAll(c => c.destroyed);
            foreach (Coroutine c in coroutines) if (Dead(c)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        // ---- cloning (Instantiate) ----

        public static Object InstantiateWith(Object original, Vector3 pos, Quaternion rot, Action<GameObject> beforeAwake)
        {
            return Clone(original, true, pos, rot, beforeAwake);
        }

        internal static Object Clone(Object original, bool posed, Vector3 pos, Quaternion rot, Action<GameObject> beforeAwake)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("Instantiate: the original is null, destroyed or not a GameObject or Component");
            World w = current ?? src.world;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = w.CopyTree(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            root.transform.localPos = posed ? pos : src.transform.position;
            root.transform.localRot = posed ? rot : src.transform.rotation;
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            foreach (var p in pairs) p.Value.OnCloned(p.Key);
            foreach (var p in pairs) p.Value.OnCreated();
            beforeAwake?.Invoke(root);
            if (root.activeInHierarchy) w.AwakeAll(root.GetComponentsInChildren<Behaviour>());
            return original is Component oc ? map[oc] : root;
        }

        GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, this) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) g.SetActive(false);
            Transform t = g.transform, st = src.transform;
            map[src] = g;
            map[st] = t;
            t.localPos = st.localPos;
            t.localRot = st.localRot;
            t.scale = st.scale;
            if (!(parent is null)) { t.parentT = parent; parent.children.Add(t); }
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.children) CopyTree(child.gameObject, t, map, pairs);
            return g;
        }

        // Scripts: public (and [SerializeField]) fields, as Unity serializes them; engine components:
        // all their own fields. Bookkeeping of Object/Component/Behaviour is never copied, except enabled.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool script = src.GetType().Assembly != typeof(Component).Assembly;
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
            for (Type t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!script || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)))
                        f.SetValue(dst, Redirect(f.GetValue(src), map));
        }

        // References into the original hierarchy point at the clone's counterparts; arrays and lists are new.
        static object Redirect(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
            if (v is Array a && a.Rank == 1)
            {
                var copy = (Array)a.Clone();
                if (typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Redirect(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(Redirect(item, map));
                return copy;
            }
            return v;
        }
    }
}
