// Replacement for DOTween (DG.Tweening): time-driven tweens advanced each frame by a hidden runner, with DORotate, eases and loops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only two of the library's rotate modes exist here; DOTween also has FastBeyond360 and
    /// WorldAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }
    /// <summary>
    /// Only Linear and OutQuad exist in this stub, while DOTween offers many more eases; OutQuad is
    /// the default in both.
    /// </summary>
    public enum Ease { Linear, OutQuad }

    public abstract class Tween
    {
        internal readonly UnityEngine.Object target;
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        readonly Action<float, int> apply;   // (eased progress in the loop, loop index)
        double elapsed;
        bool playing = true;
        public bool active { get; private set; } = true;

        internal Tween(UnityEngine.Object target, float duration, Action<float, int> apply)
        {
            this.target = target; this.duration = duration; this.apply = apply;
            TweenRunner.Add(this);
        }

        public float fullPosition
        {
            get { return (float)elapsed; }
            set { Goto(value); }
        }

        public bool IsActive() => active;
        public bool IsPlaying() => active && playing;
        public float Duration(bool includeLoops = true) =>
            !includeLoops ? duration : loops < 0 ? float.PositiveInfinity : duration * loops;

        public Tween Play() { playing = true; return this; }
        public Tween Pause() { playing = false; return this; }

        public void Kill(bool complete = false)
        {
            if (complete && active && loops >= 0) Goto(Duration(true));
            active = false;
        }

        internal void Advance(float dt)
        {
            if (!active || !playing) return;
            if (duration <= 0) { apply(Evaluate(ease, 1), 0); active = false; return; }
            Goto(elapsed + dt);
            if (elapsed >= Duration(true)) active = false;
        }

        void Goto(double p)
        {
            if (!active) return;
            elapsed = Math.Min(Math.Max(0, p), Duration(true));
            if (duration <= 0) { apply(Evaluate(ease, 1), 0); return; }
            int loop = (int)Math.Floor(elapsed / duration);
            double local = elapsed - loop * (double)duration;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; local = duration; }
            apply(Evaluate(ease, (float)(local / duration)), loop);
        }

        internal static float Evaluate(Ease e, float t) => e == Ease.OutQuad ? t * (2 - t) : t;
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action<float, int> apply) : base(target, duration, apply) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion start = target.rotation;
            Vector3 added = Vector3.zero;
            return new Tweener(target, duration, (e, loop) =>
            {
                if (mode == RotateMode.Fast)
                {
                    target.rotation = Quaternion.SlerpUnclamped(start, Quaternion.Euler(endValue), e);
                    return;
                }
                // The additive mode keeps adding on every loop: loop n ends at (n + 1) * endValue.
                Vector3 total = endValue * (loop + e), delta = total - added;
                added = total;
                target.localRotation = target.localRotation * Quaternion.Euler(delta);
            });
        }
    }

    // Hidden engine-loop driver: one DontDestroyOnLoad object whose Update advances every live tween.
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tweens.Add(t);
        }

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.target == null) t.Kill();
                t.Advance(Time.deltaTime);
                if (!t.active) tweens.Remove(t);
            }
        }

        void OnDestroy()
        {
            if (instance != this) return;
            foreach (Tween t in tweens) t.Kill();
            tweens.Clear();
            instance = null;
        }
    }
}
