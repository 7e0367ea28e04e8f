// Stand-in for DOTween (DG.Tweening): Transform tweens that advance with the frames, eased, optionally relative, with OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Unset means the default ease, OutQuad.</summary>
    public enum Ease { Unset, OutQuad, OutQuint }

    public delegate void TweenCallback();

    /// <summary>
    /// Unlike DOTween's Tweener, this one plays forward once with no delay, loops, pause or
    /// Complete call. Its Kill takes no complete argument, so a tween can only be stopped where it
    /// is.
    /// </summary>
    public class Tweener
    {
        static readonly List<Tweener> active = new List<Tweener>();
        static TweenRunner runner;

        readonly Transform target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly float duration;
        Vector3 start, end;
        bool started, relative, complete;
        float elapsed;
        Ease ease;
        AnimationCurve curve;
        TweenCallback onComplete;

        internal Tweener(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
            if (runner == null)
            {
                active.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            active.Add(this);
        }

        public Tweener SetEase(Ease ease) { this.ease = ease; curve = null; return this; }
        public Tweener SetEase(AnimationCurve curve) { this.curve = curve; return this; }
        /// <summary>The end value is taken as an offset from the value the tween starts at.</summary>
        public Tweener SetRelative() { relative = true; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
        public bool IsComplete() => complete;
        /// <summary>Stops the tween where it is, without OnComplete.</summary>
        public void Kill() => active.Remove(this);

        float Eased(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            float u = 1 - t;
            return ease == Ease.OutQuint ? 1 - u * u * u * u * u : 1 - u * u;
        }

        void Step(float dt)
        {
            if (target == null) { Kill(); return; }
            if (!started) { started = true; start = get(); if (relative) end = start + end; }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            set(start + (end - start) * Eased(t));
            if (t < 1) return;
            complete = true;
            Kill();
            onComplete?.Invoke();
        }

        internal static void StepAll(float dt) { foreach (var t in active.ToArray()) if (active.Contains(t)) t.Step(dt); }
    }

    /// <summary>The hidden "[DOTween]" object's component that advances the tweens each frame.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        void Update() => Tweener.StepAll(Time.deltaTime);
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => new Tweener(target, () => new Vector3(0, target.localPosition.y, 0),
                v => { var p = target.localPosition; p.y = v.y; target.localPosition = p; }, new Vector3(0, endValue, 0), duration);
    }
}
