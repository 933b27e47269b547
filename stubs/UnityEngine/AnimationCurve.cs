// Stand-in for UnityEngine's AnimationCurve, Keyframe and WrapMode: Hermite curve through keys with tangents (no engine here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    /// <summary>
    /// Keyframe here has only time, value and two tangents, so every segment is an unweighted cubic
    /// Hermite; Unity's Keyframe also carries inWeight, outWeight and weightedMode, and its
    /// Evaluate honours weighted tangents.
    /// </summary>
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        readonly List<Keyframe> list = new List<Keyframe>();

        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => list.ToArray();
            set
            {
                list.Clear();
                if (value != null) list.AddRange(value);
                list.Sort((p, q) => p.time.CompareTo(q.time));
            }
        }

        public int length => list.Count;

        // Straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }

        // Sets both tangents of key `index` to the slope through its neighbours; weight in -1..1 leans
        // that slope toward the previous (+1) or the next (-1) segment, 0 is the even average.
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= list.Count || list.Count < 2) return;
            float Slope(int a, int b)
            {
                float dt = list[b].time - list[a].time;
                return dt != 0f ? (list[b].value - list[a].value) / dt : 0f;
            }
            float m;
            if (index == 0) m = Slope(0, 1);
            else if (index == list.Count - 1) m = Slope(index - 1, index);
            else m = 0.5f * (1f + weight) * Slope(index - 1, index) + 0.5f * (1f - weight) * Slope(index, index + 1);
            Keyframe k = list[index];
            k.inTangent = m; k.outTangent = m;
            list[index] = k;
        }

        public float Evaluate(float time)
        {
            int n = list.Count;
            if (n == 0) return 0f;
            if (n == 1) return list[0].value;
            float t0 = list[0].time, t1 = list[n - 1].time, len = t1 - t0;
            if (time < t0) time = Wrap(preWrapMode, time, t0, len);
            else if (time > t1) time = Wrap(postWrapMode, time, t0, len);
            if (time <= t0) return list[0].value;
            if (time >= t1) return list[n - 1].value;

            int i = 1;
            while (list[i].time < time) i++;
            Keyframe a = list[i - 1], b = list[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float s = (time - a.time) / dt;
            float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value; // stepped key
            float s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * m0
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * m1;
        }

        static float Wrap(WrapMode mode, float time, float start, float len)
        {
            if (len <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, len);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, len);
            return time; // Clamp / ClampForever / Once / Default hold the end values
        }
    }
}
