// Stand-in for Unity's Animator, AnimatorStateInfo, AnimationCurve and Keyframe: parameters and the state the code (Play) or host sets (EngineHost.SetAnimatorState); state time advances with frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal sealed class Layer { public string name; public AnimatorStateInfo current; public AnimatorStateInfo? next; }

        /// <summary>
        /// Parameters are only stored here: any name is accepted, and nothing reads them to drive
        /// transitions. Unity, by contrast, warns about parameter names the controller lacks and
        /// evaluates transitions from the values.
        /// </summary>
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        internal readonly List<Layer> layers = new List<Layer> { new Layer { name = "Base Layer" } };

        public float speed { get; set; } = 1f;
        public int layerCount => layers.Count;

        /// <summary>CRC-32 of the name, as Unity hashes state, tag and parameter names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        T Get<T>(int id) => parameters.TryGetValue(id, out var v) && v is T t ? t : default(T);
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => layers[layerIndex].current;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => layers[layerIndex].next ?? default(AnimatorStateInfo);
        public bool IsInTransition(int layerIndex) => layers[layerIndex].next != null;
        /// <summary>Enters the state ("Layer.State", or a state of the layer) at normalizedTime; the state the layer is in keeps its length, tag and loop, another lasts 1 s.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            // A layer of -1 always falls back to the base layer here, whereas Unity plays the
            // first state with that name it finds on any layer.
            var l = layers[Math.Max(layer, 0)];
            var path = stateName.Contains(".") ? stateName : l.name + "." + stateName;
            var state = l.current.fullPath == path ? l.current : new AnimatorStateInfo(path, "", 1f, false);
            state.normalizedTime = normalizedTime;
            l.current = state;
            l.next = null;
        }

        internal void Advance(float dt)
        {
            foreach (var l in layers)
            {
                l.current.Advance(dt * speed);
                if (l.next is AnimatorStateInfo n) { n.Advance(dt * speed); l.next = n; }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string fullPath, tag;
        internal AnimatorStateInfo(string fullPath, string tag, float length, bool loop)
        {
            this.fullPath = fullPath; this.tag = tag ?? ""; this.length = length; this.loop = loop; normalizedTime = 0f;
        }
        public int fullPathHash => Animator.StringToHash(fullPath);
        public int tagHash => Animator.StringToHash(tag);
        public float normalizedTime { get; internal set; }
        public float length { get; }
        public bool loop { get; }
        internal void Advance(float dt) { if (length > 0f && fullPath != null) normalizedTime += dt / length; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Hermite curve through its keys (tangents per key; an infinite tangent holds the value); clamped outside the keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (time > k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
