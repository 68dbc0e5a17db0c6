// Plain stand-in for Unity's GameObject, written for this project (not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly World world;
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, keepOnLoad;   // asset: flagged prefab root; keepOnLoad: DontDestroyOnLoad
        bool active = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, World.current ?? throw new InvalidOperationException("No current World")) { }

        internal GameObject(string name, World w)
        {
            this.name = name;
            world = w;
            transform = new Transform();
            Attach(transform);
            w.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            world.comps.Add(c);
        }

        public bool isAsset { get { return transform.root.gameObject.asset; } }
        internal bool InScene { get { return !destroyed && !isAsset && activeInHierarchy; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Turning an object off only clears the flag here; Unity also calls OnDisable on the
        /// object's enabled behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value && activeInHierarchy && !isAsset) world.AwakeAll(GetComponentsInChildren<Behaviour>());
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!isAsset)
            {
                c.OnCreated();
                if (activeInHierarchy && c is Behaviour b) world.AwakeAll(new[] { b });
            }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        // Self first, then children depth first; inactive objects are skipped unless asked.
        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy) return null;
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T t) list.Add(t);
            foreach (Transform child in transform.children) child.gameObject.Collect(list, includeInactive);
        }

        // "name" searches every active scene object; "a/b/c" walks a path from a root.
        public static GameObject Find(string nameOrPath)
        {
            // Trim drops a leading slash, so "/a" matches any active object named a, not only a
            // root object as in Unity.
            string[] parts = nameOrPath.Trim('/').Split('/');
            foreach (GameObject g in World.current.objects)
            {
                if (!g.InScene || g.name != parts[0] || (parts.Length > 1 && !(g.transform.parent is null))) continue;
                if (parts.Length == 1) return g;
                Transform t = g.transform.Find(nameOrPath.Trim('/').Substring(parts[0].Length + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag no object carries simply gives null here, with no check that the tag is
            // defined; Unity throws for an undefined tag.
            foreach (GameObject g in World.current.objects) if (g.tag == tag && g.InScene) return g;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            // A tag no object carries gives an empty array here, with no check that the tag is
            // defined; Unity throws for an undefined tag.
            foreach (GameObject g in World.current.objects) if (g.tag == tag && g.InScene) list.Add(g);
            return list.ToArray();
        }

        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
    }
}
