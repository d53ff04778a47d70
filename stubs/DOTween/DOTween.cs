// Stand-in for DOTween (DG.Tweening): the DOTween entry points, the easing curves and the per-frame ticker.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static float timeScale = 1f;
        public static bool useSafeMode = true;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod;
        public static bool defaultAutoKill = true;
        public static LoopType defaultLoopType = LoopType.Restart;

        sealed class DOTweenInit : IDOTweenInit
        {
            /// <summary>
            /// Ignores both capacities and returns itself; DOTween uses them to set how many
            /// tweeners and sequences it makes room for.
            /// </summary>
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
            {
                return this;
            }
        }

        public static Sequence Sequence()
        {
            return TweenManager.Register(new Sequence());
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Register(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, TweenOpsTable.Float));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return TweenManager.Register(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, TweenOpsTable.Vector2));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Register(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, TweenOpsTable.Vector3));
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.ForEach(targetOrId, false, t => t.Kill(complete));
        }

        public static bool IsTweening(object targetOrId)
        {
            return TweenManager.tweens.Exists(t => t.active && TweenManager.Matches(t, targetOrId));
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static bool tickerAdded;

        internal static void EnsureTicker()
        {
            if (!tickerAdded)
            {
                tickerAdded = true;
                EngineLoop.AddTicker(Tick);
                EngineLoop.ResetHandlers += () => tweens.Clear();
            }
        }

        internal static T Register<T>(T t) where T : Tween
        {
            EnsureTicker();
            tweens.Add(t);
            return t;
        }

        internal static bool Matches(Tween t, object targetOrId)
        {
            return targetOrId != null && (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId));
        }

        internal static int ForEach(object targetOrId, bool all, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.active && t.sequenceParent == null && (all || Matches(t, targetOrId)))
                {
                    action(t);
                    n++;
                }
            }
            return n;
        }

        static void Tick()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null || !t.isPlaying)
                {
                    continue;
                }
                if (DOTween.useSafeMode && t.TargetDestroyed)
                {
                    t.DoKill();
                    continue;
                }
                float dt = (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale * DOTween.timeScale;
                try
                {
                    t.MoveTo(t.position + dt, true);
                }
                catch (Exception e)
                {
                    if (!DOTween.useSafeMode)
                    {
                        throw;
                    }
                    Debug.LogError("DOTween: an error inside a tween or its callback killed the tween: " + e);
                    t.DoKill();
                    continue;
                }
                if (t.active && t.isComplete && t.autoKill)
                {
                    t.DoKill();
                }
                else if (t.active && t.isComplete)
                {
                    t.isPlaying = false;
                }
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }
    }

    internal static class TweenOpsTable
    {
        internal static readonly TweenOps<float> Float = new TweenOps<float>
        {
            Lerp = (a, b, t) => a + (b - a) * t,
            Add = (a, b) => a + b,
            Distance = (a, b) => Math.Abs(b - a)
        };

        internal static readonly TweenOps<Vector2> Vector2 = new TweenOps<Vector2>
        {
            Lerp = (a, b, t) => a + (b - a) * t,
            Add = (a, b) => a + b,
            Distance = (a, b) => (b - a).magnitude
        };

        internal static readonly TweenOps<Vector3> Vector3 = new TweenOps<Vector3>
        {
            Lerp = (a, b, t) => a + (b - a) * t,
            Add = (a, b) => a + b,
            Distance = (a, b) => (b - a).magnitude
        };
    }

    internal static class EaseCurve
    {
        const float HalfPi = (float)(Math.PI / 2);
        const float Pi = (float)Math.PI;
        const float TwoPi = (float)(Math.PI * 2);

        internal static float Evaluate(Ease ease, float t, float overshoot, float period)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Pi * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Pow(t - 1f, 3) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : Pow(2f * t - 2f, 3) / 2f + 1f;
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(t - 1f, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(t - 1f, 4);
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return 1f + Pow(t - 1f, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f + 16f * Pow(t - 1f, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t))) / 2f
                        : ((float)Math.Sqrt(Math.Max(0f, 1f - Pow(2f * t - 2f, 2))) + 1f) / 2f;
                case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((overshoot + 1f) * u + overshoot) + 1f;
                }
                case Ease.InOutBack:
                {
                    float s = overshoot * 1.525f;
                    if (t < 0.5f)
                    {
                        float u = 2f * t;
                        return u * u * ((s + 1f) * u - s) / 2f;
                    }
                    float v = 2f * t - 2f;
                    return (v * v * ((s + 1f) * v + s) + 2f) / 2f;
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : OutBounce(2f * t - 1f) / 2f + 0.5f;
                case Ease.InElastic:
                case Ease.OutElastic:
                case Ease.InOutElastic:
                    return Elastic(ease, t, overshoot, period);
                default: return t;
            }
        }

        static float Pow(float v, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++)
            {
                r *= v;
            }
            return r;
        }

        static float OutBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f)
            {
                return k * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }

        static float Elastic(Ease ease, float t, float amplitude, float period)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            float p = period > 0f ? period : (ease == Ease.InOutElastic ? 0.45f : 0.3f);
            float a = amplitude;
            float s;
            if (a < 1f)
            {
                a = 1f;
                s = p / 4f;
            }
            else
            {
                s = p / TwoPi * (float)Math.Asin(1f / a);
            }
            if (ease == Ease.OutElastic)
            {
                return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / p) + 1f;
            }
            if (ease == Ease.InElastic)
            {
                float u = t - 1f;
                return -(a * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - s) * TwoPi / p));
            }
            float w = 2f * t - 1f;
            if (w < 0f)
            {
                return -0.5f * a * (float)Math.Pow(2, 10 * w) * (float)Math.Sin((w - s) * TwoPi / p);
            }
            return a * (float)Math.Pow(2, -10 * w) * (float)Math.Sin((w - s) * TwoPi / p) * 0.5f + 1f;
        }
    }
}
