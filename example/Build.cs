// Host helpers shared by the scene builders: objects, components and blank placeholder art
// (textures, materials, clips, sounds and meshes have names and sizes only, no content).
using UnityEngine;

namespace GlowHost
{
    /// <summary>
    /// Each component helper adds the component to the object it is given and returns it, so
    /// callers can set one more field inline, as in `.loop = true` or `.enabled = false`.
    /// </summary>
    public static class Build
    {
        public static GameObject Obj(string name, GameObject parent = null)
        {
            return Obj(name, parent, Vector3.zero);
        }

        // Parented first (a child of a prefab is an asset at once), then given its local pose.
        public static GameObject Obj(string name, GameObject parent, Vector3 localPos)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            // Assigning transform.parent keeps the world pose, so the local position, rotation and
            // scale are written afterwards; with a null parent the object stays at the root and
            // localPos is its world position.
            go.transform.localPosition = localPos;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        public static Texture Tex(string name, int w = 64, int h = 64)
        {
            return new Texture(name, w, h);
        }

        public static Material Mat(string name)
        {
            return new Material(name);
        }

        public static AnimationClip Clip(string name, float length)
        {
            return new AnimationClip { name = name, length = length };
        }

        public static AudioSource Sound(GameObject go, string clipName, float length = 1f)
        {
            // Each call adds a further AudioSource, so repeated calls on one object stack sources
            // in call order; the clip carries only a name and a length.
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = new AudioClip { name = clipName, length = length };
            return source;
        }

        public static MeshRenderer Mesh(GameObject go, string materialName, bool enabled = true)
        {
            // Every call makes a new cube and, through Mat, a new material, so two renderers never
            // share one unless a caller overwrites sharedMaterial afterwards; enabled false leaves
            // the renderer off.
            go.AddComponent<MeshFilter>().sharedMesh = Cube();
            MeshRenderer r = go.AddComponent<MeshRenderer>();
            r.sharedMaterial = Mat(materialName);
            r.enabled = enabled;
            return r;
        }

        public static SkinnedMeshRenderer Skin(GameObject go, string materialName)
        {
            SkinnedMeshRenderer r = go.AddComponent<SkinnedMeshRenderer>();
            r.sharedMesh = Cube();
            r.sharedMaterial = Mat(materialName);
            return r;
        }

        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        public static Light Light(GameObject go, float intensity = 1f, float range = 10f)
        {
            Light light = go.AddComponent<Light>();
            light.intensity = intensity;
            light.range = range;
            return light;
        }

        // A blank unit cube: 8 corner vertices.
        static UnityEngine.Mesh Cube()
        {
            var v = new Vector3[8];
            for (int i = 0; i < 8; i++)
                v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
            var mesh = new UnityEngine.Mesh { name = "Cube", vertices = v };
            // The bounds come from the eight corners: centre at the origin, size 1 on each axis.
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
