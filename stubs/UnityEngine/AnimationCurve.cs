// Stand-in for Unity's UnityEngine.AnimationCurve (and its Keyframe).
using System;

namespace UnityEngine
{
    /// <summary>One point of an AnimationCurve: the value at a time. Tangents are not kept (the curve is linear).</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// A curve through keys. Unlike Unity (Hermite splines with tangents), this one goes in straight lines from key
    /// to key. Before the first key it holds the first value, after the last the last value; with no keys it is 0.
    /// The keys need not be sorted.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() { keys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            // The nearest key at or before time, and the nearest key after it; one pass, so unsorted keys work.
            int before = -1, after = -1, first = 0, last = 0;
            for (int i = 0; i < keys.Length; i++)
            {
                float t = keys[i].time;
                if (t < keys[first].time) first = i;
                if (t >= keys[last].time) last = i;
                if (t <= time && (before < 0 || t >= keys[before].time)) before = i;
                if (t > time && (after < 0 || t < keys[after].time)) after = i;
            }
            if (before < 0) return keys[first].value;
            if (after < 0) return keys[last].value;
            Keyframe a = keys[before], b = keys[after];
            float f = (time - a.time) / (b.time - a.time);
            return a.value + (b.value - a.value) * f;
        }
    }
}
