// Plain stand-in for Unity's legacy Animation and its Animator, written for this project; not
// Unity's code. Nothing is posed: clips are names with lengths, played by time, and an Animator
// is its parameters plus host-described layers, states and curves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;               // the default clip
        public bool playAutomatically = true;
        List<AnimationClip> clips = new List<AnimationClip>();
        AnimationClip current;
        float start, created;
        bool started, hasCreated;

        public void AddClip(AnimationClip clip) { if (clip != null && !clips.Contains(clip)) clips.Add(clip); }

        public bool Play()
        {
            if (clip == null) return false;
            Begin(clip);
            return true;
        }

        public bool Play(string animation)
        {
            AnimationClip c = Find(animation);
            if (c == null)
            {
                Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            Begin(c);
            return true;
        }

        /// <summary>
        /// CrossFade switches to the clip at once in this stub, whereas Unity blends into it over a
        /// fade time.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        public bool isPlaying
        {
            get
            {
                Resolve();
                // A clip counts as playing only until its length has passed, whatever its wrap
                // mode; in Unity a looping clip keeps playing until stopped.
                return current != null && Physics.Now < start + current.length;
            }
        }

        public bool IsPlaying(string name) { return isPlaying && current.name == name; }

        // a scene animation with playAutomatically plays its default clip from its creation
        protected internal override void OnCreated() { created = Physics.Now; hasCreated = true; }

        protected internal override void OnCloned(Component original)
        {
            clips = new List<AnimationClip>(clips);
            current = null;
            started = false;
            created = Physics.Now;
            hasCreated = true;
        }

        void Resolve()
        {
            if (started || !hasCreated || !playAutomatically || clip == null) return;
            current = clip;
            start = created;
            started = true;
        }

        void Begin(AnimationClip c) { current = c; start = Physics.Now; started = true; }

        AnimationClip Find(string name)
        {
            foreach (AnimationClip c in clips) if (c != null && c.name == name) return c;
            return clip != null && clip.name == name ? clip : null;
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// Only the name hash is kept in this stub; Unity's AnimatorStateInfo also reports such
        /// things as normalized time and length.
        /// </summary>
        public int nameHash;

        internal AnimatorStateInfo(string layer, string state)
        {
            nameHash = Animator.StringToHash(layer + "." + state);
        }
    }

    public class Animator : Behaviour
    {
        sealed class Layer
        {
            public string name;
            public float weight;
            public List<string[]> states = new List<string[]>();   // { state, bool parameter }
        }

        sealed class Curve { public string parameter, whileFloat; public float period, start; }

        public float speed = 1f;
        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        List<Layer> layers = new List<Layer> { new Layer { name = "Base Layer", weight = 1f } };
        List<Curve> curves = new List<Curve>();

        // stable 32-bit FNV-1a of the characters
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
            return unchecked((int)h);
        }

        public void SetFloat(string name, float value)
        {
            float old = Raw(name);
            floats[name] = value;
            if (old == 0f && value != 0f)
            {
                foreach (Curve c in curves) if (c.whileFloat == name) c.start = Physics.Now;
            }
        }

        // a curve parameter is 1 in the first half of each period, 0 in the second, while its
        // driving float is non-zero
        public float GetFloat(string name)
        {
            Curve c = curves.Find(k => k.parameter == name);
            if (c == null) return Raw(name);
            if (Math.Abs(Raw(c.whileFloat)) <= 0f || c.period <= 0f) return 0f;
            return Mathf.Repeat(Physics.Now - c.start, c.period) < c.period * 0.5f ? 1f : 0f;
        }

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool b; return bools.TryGetValue(name, out b) && b; }
        public int layerCount { get { return layers.Count; } }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex >= 0 && layerIndex < layers.Count) layers[layerIndex].weight = weight;
        }

        // the layer's first state whose bool parameter is true, else "<layer>.Idle"
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (layerIndex < 0 || layerIndex >= layers.Count) return default(AnimatorStateInfo);
            Layer l = layers[layerIndex];
            // This stub picks a state from bool parameters alone, with no transitions or exit
            // times, unlike Unity, which runs the controller's state machine.
            foreach (string[] s in l.states) if (GetBool(s[1])) return new AnimatorStateInfo(l.name, s[0]);
            return new AnimatorStateInfo(l.name, "Idle");
        }

        public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
        public void SetLookAtWeight(float weight) { lookAtWeight = weight; }

        // host-facing description of the controller; "Base Layer" exists from the start
        public int AddLayer(string layerName)
        {
            int i = layers.FindIndex(l => l.name == layerName);
            if (i >= 0) return i;
            layers.Add(new Layer { name = layerName });
            return layers.Count - 1;
        }

        public void AddState(int layer, string stateName, string boolParameter)
        {
            layers[layer].states.Add(new[] { stateName, boolParameter });
        }

        public void AddCurve(string parameter, string whileFloat, float period)
        {
            curves.RemoveAll(c => c.parameter == parameter);
            curves.Add(new Curve { parameter = parameter, whileFloat = whileFloat, period = period, start = Physics.Now });
        }

        protected internal override void OnCloned(Component original)
        {
            floats = new Dictionary<string, float>(floats);
            bools = new Dictionary<string, bool>(bools);
            layers = layers.ConvertAll(l => new Layer { name = l.name, weight = l.weight, states = new List<string[]>(l.states) });
            curves = curves.ConvertAll(c => new Curve { parameter = c.parameter, whileFloat = c.whileFloat, period = c.period, start = c.start });
        }

        float Raw(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
    }
}
