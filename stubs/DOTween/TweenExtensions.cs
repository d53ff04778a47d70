// Stand-in for DOTween (DG.Tweening): the settings and control extension methods on Tween and Sequence.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            t.customEase = null;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.easeOvershootOrAmplitude = overshoot;
            return t.SetEase(ease);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = Math.Max(0f, delay);
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (!t.started)
            {
                t.loops = loops == 0 ? 1 : (loops < 0 ? -1 : loops);
            }
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (!t.started)
            {
                t.isRelative = isRelative;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Insert(s.duration, t);
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s.Accepts(t))
            {
                s.lastTweenInsertTime = atPosition;
                s.AddItem(new Sequence.Item { at = atPosition, tween = t });
            }
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (!s.started)
            {
                s.duration += interval;
            }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s.InsertCallback(s.duration, callback);
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (!s.started && callback != null)
            {
                s.AddItem(new Sequence.Item { at = atPosition, callback = callback });
            }
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && t.sequenceParent == null && !t.isPlaying)
            {
                t.isPlaying = true;
                if (t.started)
                {
                    t.onPlay?.Invoke();
                }
            }
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active || t.sequenceParent != null)
            {
                return;
            }
            if (complete)
            {
                t.DoComplete();
            }
            t.DoKill();
        }

        /// <summary>
        /// DOTween itself returns a YieldInstruction from a coroutine it starts; this stub instead
        /// returns a CustomYieldInstruction that Unity polls each frame, and it stops waiting as
        /// soon as the tween is killed or completes.
        /// </summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTween(() => t.active && !t.isComplete);
        }
    }

    internal sealed class WaitForTween : CustomYieldInstruction
    {
        readonly Func<bool> wait;

        internal WaitForTween(Func<bool> wait)
        {
            this.wait = wait;
        }

        public override bool keepWaiting
        {
            get { return wait(); }
        }
    }
}
