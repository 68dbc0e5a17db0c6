// Plain stand-in for Unity's everyday components (lights, cameras, audio, GUI textures,
// renderers, materials, meshes, particles), written for this project; not Unity's code. They
// hold what scripts set and read; time-based state is read lazily from World.current.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // first enabled camera tagged MainCamera, else the first enabled one
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in allCameras)
                {
                    if (c.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                // Unity's Camera.main is null when no enabled camera is tagged MainCamera; this
                // stub falls back to the first enabled camera.
                return first;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                if (World.current == null) return new Camera[0];
                return World.current.Components<Camera>().FindAll(c => c.enabled).ToArray();
            }
        }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        static float Aspect(out float w, out float h)
        {
            w = World.current.screen.width;
            h = World.current.screen.height;
            return h > 0 ? w / h : 1f;
        }

        // perspective ray from the camera position through the pixel (origin bottom-left)
        public Ray ScreenPointToRay(Vector3 position)
        {
            float w, h, aspect = Aspect(out w, out h), t = TanHalf;
            var local = new Vector3((2f * position.x / w - 1f) * t * aspect, (2f * position.y / h - 1f) * t, 1f);
            // The ray starts at the camera position in this stub; Unity's starts on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * local);
        }

        // pixel coordinates; z = depth along the camera's forward axis
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w, h, aspect = Aspect(out w, out h), t = TanHalf;
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * t * aspect) + 1f) * 0.5f * w, (l.y / (z * t) + 1f) * 0.5f * h, l.z);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume
        {
            get { return World.current.audioVolume; }
            set { World.current.audioVolume = value; }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public int playCount { get; private set; }   // host-facing: how often Play was called
        bool playing;
        float start;

        public void Play() { playing = true; start = Physics.Now; playCount++; }
        public void Stop() { playing = false; }

        // a clip plays for its length; no clip or a looping one plays until Stop
        public bool isPlaying
        {
            get { return playing && (clip == null || loop || Physics.Now < start + clip.length); }
        }

        protected internal override void OnCloned(Component original) { playing = false; playCount = 0; }
    }

    public class GUILayer : Behaviour { }

    public class GUIElement : Behaviour { }

    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public Texture(string name, int width, int height) { this.name = name; this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base("", width, height) { }
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name) { this.name = name; colors["_Color"] = Color.white; }

        public Material(Material source)
        {
            name = source.name.EndsWith(" (Instance)") ? source.name : source.name + " (Instance)";
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.clear; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool castShadows = true;
        Material shared;
        bool own;   // shared is this renderer's own copy

        public Material sharedMaterial { get { return shared; } set { shared = value; own = false; } }

        // the first get copies the shared material for this renderer alone
        public Material material
        {
            get
            {
                if (!own && shared != null) { shared = new Material(shared); own = true; }
                return shared;
            }
            set { shared = value; own = true; }
        }

        public Material[] materials
        {
            // Only one material is kept, so materials has at most one entry and its setter drops
            // the rest; Unity renderers hold one per submesh.
            get { Material m = material; return m == null ? new Material[0] : new[] { m }; }
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }

        protected internal override void OnCloned(Component original) { own = false; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(0, count)); }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < positions.Length) positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return positions[index]; }

        protected internal override void OnCloned(Component original)
        {
            base.OnCloned(original);
            positions = (Vector3[])positions.Clone();
        }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public Bounds bounds;

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name + " Instance";
            verts = (Vector3[])source.verts.Clone();
            bounds = source.bounds;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }


        public void RecalculateBounds()
        {
            bounds = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in verts) bounds.Encapsulate(v);
        }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        bool own;

        public Mesh sharedMesh { get { return shared; } set { shared = value; own = false; } }

        // the first get copies the shared mesh for this filter alone
        public Mesh mesh
        {
            get
            {
                if (!own && shared != null) { shared = new Mesh(shared); own = true; }
                return shared;
            }
            set { shared = value; own = true; }
        }

        protected internal override void OnCloned(Component original) { own = false; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public int playCount { get; private set; }   // host-facing
        bool playing;
        float start;

        public void Play() { playing = true; start = Physics.Now; playCount++; }
        public void Stop() { playing = false; }
        /// <summary>
        /// Playing ends once duration has passed in this stub, with no looping; in Unity a system
        /// loops by default and keeps playing until stopped.
        /// </summary>
        public bool isPlaying { get { return playing && Physics.Now < start + duration; } }
        public bool isStopped { get { return !isPlaying; } }

        protected internal override void OnCloned(Component original) { playing = false; playCount = 0; }
    }
}
