// Plain stand-in for Unity's Component, Behaviour, MonoBehaviour and coroutine yield types,
// written for this project (not Unity's code).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started;   // engine bookkeeping, never copied by Instantiate

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public NetworkView networkView { get { return owner.networkView; } }
        public Light light { get { return owner.light; } }
        public Rigidbody rigidbody { get { return owner.rigidbody; } }
        public AudioSource audio { get { return owner.audio; } }
        public Animation animation { get { return owner.animation; } }
        public Camera camera { get { return owner.camera; } }
        public Renderer renderer { get { return owner.renderer; } }
        public GUITexture guiTexture { get { return owner.guiTexture; } }
        public Collider collider { get { return owner.collider; } }

        // Hooks for engine components: attached to a scene (non-asset) object; made by cloning.
        protected internal virtual void OnCreated() { }
        protected internal virtual void OnCloned(Component original) { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        /// <summary>
        /// The setter itself only stores the flag; Unity's also calls OnEnable or OnDisable on the
        /// change.
        /// </summary>
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return routine == null ? null : owner.world.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = World.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                owner.world.Log("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return owner.world.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(string methodName) { owner.world.StopCoroutines(this, methodName); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal int frame;          // frame of the last yield: never resumed in that frame
        internal float until;        // WaitForSeconds end
        internal Coroutine waitFor;  // nested coroutine being waited on
        public bool done { get; internal set; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
