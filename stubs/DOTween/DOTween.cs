// Stand-in for DOTween (DG.Tweening, DG.Tweening.Core): tweens of local x/y position, scale, LookAt
// rotation, Material and TMP colour/alpha and DOTween.To floats, advanced once a frame over scaled time
// with DOTween's ease formulas (default OutQuad); Kill, WaitForCompletion, SetEase.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    /// <summary>
    /// Only four of DOTween's eases are defined here, with the same numeric values as in DOTween,
    /// which has many more.
    /// </summary>
    public enum Ease
    {
        InOutSine = 4,
        OutQuad = 6,
        OutCubic = 9,
        OutQuart = 12
    }

    public class Tween
    {
        /// <summary>The Object tweened (Transform, Material, Graphic); null for DOTween.To.</summary>
        internal UnityEngine.Object target;
        internal bool hasTarget;
        /// <summary>What made it, e.g. "DOLocalMoveX".</summary>
        internal string kind;
        internal float duration;
        internal float elapsed;
        internal Ease ease = DOTween.defaultEase;
        internal bool isComplete;
        internal bool isKilled;
        /// <summary>Applies the eased fraction (0..1; exactly 1 at the end) to the target.</summary>
        internal Action<float> apply;

        internal Tween()
        {
        }

        /// <summary>Still running: neither complete nor killed.</summary>
        internal bool isActive
        {
            get { return !isComplete && !isKilled; }
        }

        public override string ToString()
        {
            string state = isComplete ? "complete" : isKilled ? "killed" : "running";
            string on = hasTarget ? " " + (UnityEngine.Object.IsNull(target) ? "<destroyed>" : target.name) : "";
            return kind + on + " " + elapsed.ToString("0.###") + "/" + duration + " " + ease + " " + state;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    public static class DOTween
    {
        internal const Ease defaultEase = Ease.OutQuad;
        const float endEpsilon = 1e-5f;

        static readonly List<Tween> liveTweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            // The start value is read here, when the tween is created. DOTween reads it at the
            // tween's startup, on its first update.
            float start = getter();
            return (Tweener)Add(new Tweener(), null, "DOTween.To", duration, t => setter(Lerp(start, endValue, t)));
        }

        internal static Tween Add(Tween tween, UnityEngine.Object target, string kind, float duration, Action<float> apply)
        {
            tween.target = target;
            tween.hasTarget = !ReferenceEquals(target, null);
            tween.kind = kind;
            tween.duration = Mathf.Max(0f, duration);
            tween.apply = apply;
            liveTweens.Add(tween);
            return tween;
        }

        internal static void Kill(Tween tween)
        {
            if (tween == null || !tween.isActive)
            {
                return;
            }
            tween.isKilled = true;
            liveTweens.Remove(tween);
        }

        /// <summary>Advances every running tween by dt (scaled seconds); called once a frame.</summary>
        internal static void Step(float dt)
        {
            foreach (var tween in liveTweens.ToArray())
            {
                if (!tween.isActive)
                {
                    liveTweens.Remove(tween);
                    continue;
                }
                if (tween.hasTarget && tween.target == null)
                {
                    Kill(tween);
                    continue;
                }
                tween.elapsed += dt;
                bool end = tween.elapsed >= tween.duration - endEpsilon;
                if (end)
                {
                    tween.elapsed = tween.duration;
                }
                try
                {
                    tween.apply(end ? 1f : Evaluate(tween.ease, tween.elapsed, tween.duration));
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    Kill(tween);
                    continue;
                }
                if (end && tween.isActive)
                {
                    tween.isComplete = true;
                    liveTweens.Remove(tween);
                }
            }
        }

        /// <summary>DOTween's ease curves: the eased fraction at time t of duration d.</summary>
        internal static float Evaluate(Ease ease, float t, float d)
        {
            if (d <= 0f)
            {
                return 1f;
            }
            float x = t / d;
            switch (ease)
            {
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * x) - 1f);
                case Ease.OutCubic:
                    x -= 1f;
                    return x * x * x + 1f;
                case Ease.OutQuart:
                    x -= 1f;
                    return -(x * x * x * x - 1f);
                default:
                    return -x * (x - 2f);
            }
        }

        internal static float Lerp(float a, float b, float t)
        {
            return t >= 1f ? b : a + (b - a) * t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return t >= 1f ? b : new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return t >= 1f ? b : new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static void Reset()
        {
            foreach (var tween in liveTweens)
            {
                tween.isKilled = true;
            }
            liveTweens.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.x;
            return (Tweener)DOTween.Add(new Tweener(), target, "DOLocalMoveX", duration, t =>
            {
                var p = target.localPosition;
                p.x = DOTween.Lerp(start, endValue, t);
                target.localPosition = p;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.y;
            return (Tweener)DOTween.Add(new Tweener(), target, "DOLocalMoveY", duration, t =>
            {
                var p = target.localPosition;
                p.y = DOTween.Lerp(start, endValue, t);
                target.localPosition = p;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            return (Tweener)DOTween.Add(new Tweener(), target, "DOScale", duration, t =>
            {
                target.localScale = DOTween.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// Unlike DOTween's DOLookAt, this has no axis-constraint or up parameters. It always looks
        /// with Vector3.up, and the end rotation is fixed from the positions at the time of the
        /// call.
        /// </summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            var start = target.rotation;
            var dir = towards - target.position;
            var end = dir.sqrMagnitude > 1e-10f ? Quaternion.LookRotation(dir, Vector3.up) : start;
            return (Tweener)DOTween.Add(new Tweener(), target, "DOLookAt", duration, t =>
            {
                target.rotation = t >= 1f ? end : Quaternion.Lerp(start, end, t);
            });
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            var start = target.color;
            return (Tweener)DOTween.Add(new Tweener(), target, "DOColor", duration, t =>
            {
                target.color = DOTween.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            float start = target.color.a;
            return (Tweener)DOTween.Add(new Tweener(), target, "DOFade", duration, t =>
            {
                var c = target.color;
                c.a = DOTween.Lerp(start, endValue, t);
                target.color = c;
            });
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            var start = target.color;
            return (Tweener)DOTween.Add(new Tweener(), target, "DOColor", duration, t =>
            {
                target.color = DOTween.Lerp(start, endValue, t);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// DOTween's Kill takes an optional complete flag that can jump the tween to its end before
        /// killing it. This stub has no such flag, so the target is left at its current value.
        /// </summary>
        public static void Kill(this Tween t)
        {
            DOTween.Kill(t);
        }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            if (t == null)
            {
                throw new NullReferenceException("WaitForCompletion called on a null tween");
            }
            return new TweenCompletionWait(t);
        }
    }

    /// <summary>Yielded by WaitForCompletion: waits while the tween is neither complete nor killed.</summary>
    sealed class TweenCompletionWait : YieldInstruction
    {
        readonly Tween tween;

        internal TweenCompletionWait(Tween tween)
        {
            this.tween = tween;
        }

        internal override bool KeepWaiting
        {
            get { return tween.isActive; }
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static partial void StepTweens()
        {
            DG.Tweening.DOTween.Step(Time.deltaTime);
        }

        static partial void ResetTweens()
        {
            DG.Tweening.DOTween.Reset();
        }
    }
}
