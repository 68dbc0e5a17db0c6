// Plain stand-in for Unity's UnityEngine.Object, written for this project (not Unity's code).
using System;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return World.Clone(original, true, position, rotation, null);
        }

        public static Object Instantiate(Object original)
        {
            return World.Clone(original, false, Vector3.zero, Quaternion.identity, null);
        }

        // GameObjects and components go at the end of their world's frame; other objects at once.
        public static void Destroy(Object obj)
        {
            // Destroying a Transform returns silently here, whereas Unity refuses it and logs an
            // error.
            if (obj == null || obj is Transform) return;
            World w = obj is GameObject g ? g.world : obj is Component c ? c.gameObject.world : null;
            // Unity delays all Destroy calls past the current Update; here a worldless object is
            // null immediately.
            if (w == null) obj.destroyed = true;
            else if (!w.pendingDestroy.Contains(obj)) w.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.keepOnLoad = true;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }
}
