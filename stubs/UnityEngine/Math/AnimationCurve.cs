// Stand-in for Unity's AnimationCurve, Keyframe and WrapMode: keys evaluated with Hermite interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public sealed class AnimationCurve
    {
        readonly List<Keyframe> m_Keys = new List<Keyframe>();
        readonly List<bool> m_Auto = new List<bool>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public WrapMode preWrapMode { get; set; } = WrapMode.Clamp;
        public WrapMode postWrapMode { get; set; } = WrapMode.Clamp;

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys.Clear();
                if (value != null) m_Keys.AddRange(value);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
                m_Auto.Clear();
                m_Auto.AddRange(new bool[m_Keys.Count]);
            }
        }
        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];

        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe(time, value));
            if (i >= 0) { m_Auto[i] = true; SmoothAutoKeys(); }
            return i;
        }

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            m_Auto.Insert(i, false);
            return i;
        }

        void SmoothAutoKeys()
        {
            int n = m_Keys.Count;
            for (int i = 0; i < n; i++)
            {
                if (!m_Auto[i]) continue;
                int a = Math.Max(i - 1, 0), b = Math.Min(i + 1, n - 1);
                var k = m_Keys[i];
                k.inTangent = k.outTangent = a == b ? 0f : (m_Keys[b].value - m_Keys[a].value) / (m_Keys[b].time - m_Keys[a].time);
                m_Keys[i] = k;
            }
        }

        public int MoveKey(int index, Keyframe key)
        {
            RemoveKey(index);
            return AddKey(key);
        }

        public void RemoveKey(int index) { m_Keys.RemoveAt(index); m_Auto.RemoveAt(index); }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float t0 = m_Keys[0].time, t1 = m_Keys[n - 1].time, len = t1 - t0;
            if (len > 0f)
            {
                if (time < t0) time = Wrap(time, t0, len, preWrapMode);
                else if (time > t1) time = Wrap(time, t0, len, postWrapMode);
            }
            if (time <= t0) return m_Keys[0].value;
            if (time >= t1) return m_Keys[n - 1].value;
            int k = 0;
            while (k < n - 2 && time >= m_Keys[k + 1].time) k++;
            return Hermite(m_Keys[k], m_Keys[k + 1], time);
        }

        static float Wrap(float time, float start, float len, WrapMode mode)
        {
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, len);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, len);
            return time;
        }

        static float Hermite(Keyframe a, Keyframe b, float time)
        {
            float dt = b.time - a.time;
            if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float t = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
    }
}
