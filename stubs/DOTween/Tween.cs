// Stand-in for DOTween (DG.Tweening): Tween, Tweener, TweenerCore and Sequence, driven by position in time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public object target;
        public float easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
        public float easePeriod = DOTween.defaultEasePeriod;
        public TweenCallback onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill;

        internal TweenCallback onStart;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = DOTween.defaultLoopType;
        internal Ease easeType = DOTween.defaultEaseType;
        internal UnityEngine.AnimationCurve customEase;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal bool isRelative, isSpeedBased, isIndependentUpdate;
        internal bool active = true, isPlaying = true, started, isComplete;
        internal Sequence sequenceParent;
        // Time since the tween began, delay included.
        internal float position;
        internal int completedLoops;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
        }

        internal bool TargetDestroyed
        {
            get
            {
                var o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        internal virtual void Startup() { }

        internal abstract void ApplyAt(int loopIndex, float timeInLoop, bool fire);

        internal virtual void ResetToStart()
        {
            position = 0f;
            completedLoops = 0;
            isComplete = false;
            if (started)
            {
                ApplyAt(0, 0f, false);
            }
        }

        // Moves the tween to a time (delay included), applying values and firing the callbacks crossed.
        internal void MoveTo(float to, bool fire)
        {
            if (to < 0f)
            {
                to = 0f;
            }
            position = to;
            if (!started && to < delay)
            {
                return;
            }
            if (!started)
            {
                if (TargetDestroyed)
                {
                    return;
                }
                started = true;
                Startup();
                if (fire)
                {
                    onStart?.Invoke();
                    onPlay?.Invoke();
                }
                if (!active)
                {
                    return;
                }
            }
            float t = Math.Max(0f, to - delay);
            int loopIndex, done;
            float inLoop;
            bool end;
            if (duration <= 0f)
            {
                end = loops >= 0;
                done = end ? loops : 0;
                loopIndex = Math.Max(0, done - 1);
                inLoop = 0f;
            }
            else if (loops >= 0 && t >= duration * loops)
            {
                end = true;
                done = loops;
                loopIndex = loops - 1;
                inLoop = duration;
            }
            else
            {
                end = false;
                loopIndex = (int)(t / duration);
                inLoop = t - loopIndex * duration;
                done = loopIndex;
            }
            ApplyAt(loopIndex, duration <= 0f ? 0f : inLoop, fire);
            if (!fire)
            {
                completedLoops = done;
                isComplete = end;
                return;
            }
            onUpdate?.Invoke();
            for (int i = completedLoops; i < done && active; i++)
            {
                onStepComplete?.Invoke();
            }
            completedLoops = done;
            if (end && !isComplete)
            {
                isComplete = true;
                onComplete?.Invoke();
            }
            else if (!end)
            {
                isComplete = false;
            }
        }

        internal float EasedFraction(float p)
        {
            if (customEase != null)
            {
                return customEase.Evaluate(p);
            }
            return EaseCurve.Evaluate(easeType, p, easeOvershootOrAmplitude, easePeriod);
        }

        internal void DoComplete()
        {
            if (!active || sequenceParent != null)
            {
                return;
            }
            float to = loops < 0 ? delay + duration * (completedLoops + 1) : FullDuration;
            MoveTo(to, true);
            if (active && isComplete && autoKill)
            {
                DoKill();
            }
        }

        internal virtual void DoKill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            isPlaying = false;
            onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void Apply(float eased, int increment);

        internal override void ApplyAt(int loopIndex, float timeInLoop, bool fire)
        {
            float p = duration > 0f ? timeInLoop / duration : 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1)
            {
                p = 1f - p;
            }
            if (TargetDestroyed)
            {
                return;
            }
            Apply(EasedFraction(p), loopType == LoopType.Incremental ? loopIndex : 0);
        }
    }

    // A tweener whose start and values come from delegates (punch, shake, ...).
    internal sealed class FuncTweener : Tweener
    {
        internal Action startup;
        internal Action<float> apply;

        internal override void Startup()
        {
            startup?.Invoke();
        }

        internal override void Apply(float eased, int increment)
        {
            apply(eased);
        }
    }

    public sealed class Sequence : Tween
    {
        internal sealed class Item
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
        }

        internal readonly List<Item> items = new List<Item>();
        internal float lastTweenInsertTime;
        // Position inside the current loop; -1 before the first step.
        float seqTime = -1f;
        int lastLoop = -1;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void AddItem(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at)
            {
                i--;
            }
            items.Insert(i, item);
            float end = item.tween != null ? item.at + item.tween.FullDuration : item.at;
            if (end > duration)
            {
                duration = end;
            }
        }

        internal bool Accepts(Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this || started)
            {
                if (t != null && t.sequenceParent != null)
                {
                    UnityEngine.Debug.LogWarning("DOTween: a tween already nested in a Sequence can't be added again");
                }
                return false;
            }
            t.sequenceParent = this;
            t.isPlaying = false;
            t.autoKill = false;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            return true;
        }

        internal override void ApplyAt(int loopIndex, float timeInLoop, bool fire)
        {
            float cycle = duration;
            if (easeType != Ease.Linear && cycle > 0f)
            {
                timeInLoop = EasedFraction(timeInLoop / cycle) * cycle;
            }
            if (loopIndex > Math.Max(lastLoop, 0))
            {
                for (int k = Math.Max(lastLoop, 0); k < loopIndex; k++)
                {
                    bool back = loopType == LoopType.Yoyo && (k & 1) == 1;
                    MoveChildren(back ? 0f : cycle, fire);
                    if (loopType != LoopType.Yoyo)
                    {
                        RewindChildren();
                    }
                }
            }
            else if (loopIndex < lastLoop && loopType != LoopType.Yoyo)
            {
                RewindChildren();
            }
            lastLoop = loopIndex;
            bool backwards = loopType == LoopType.Yoyo && (loopIndex & 1) == 1;
            MoveChildren(backwards ? cycle - timeInLoop : timeInLoop, fire);
        }

        void MoveChildren(float to, bool fire)
        {
            float from = seqTime;
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    var item = items[i];
                    if (item.tween == null)
                    {
                        if (fire && item.at > from && item.at <= to)
                        {
                            item.callback?.Invoke();
                        }
                        continue;
                    }
                    float local = to - item.at;
                    var tw = item.tween;
                    if ((local < 0f && !tw.started) || (tw.isComplete && local >= tw.FullDuration))
                    {
                        continue;
                    }
                    tw.MoveTo(Math.Min(Math.Max(local, 0f), tw.FullDuration), fire);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    var tw = items[i].tween;
                    if (tw != null && tw.started)
                    {
                        tw.MoveTo(Math.Min(Math.Max(to - items[i].at, 0f), tw.FullDuration), fire);
                    }
                }
            }
            seqTime = to;
        }

        void RewindChildren()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].tween?.ResetToStart();
            }
            seqTime = -1f;
        }

        internal override void ResetToStart()
        {
            RewindChildren();
            lastLoop = -1;
            position = 0f;
            completedLoops = 0;
            isComplete = false;
        }

        internal override void DoKill()
        {
            if (!active)
            {
                return;
            }
            base.DoKill();
            foreach (var item in items)
            {
                if (item.tween != null && item.tween.active)
                {
                    item.tween.active = false;
                    item.tween.onKill?.Invoke();
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    // Value operations for one tweened type; Lerp is unclamped so overshooting eases work.
    internal sealed class TweenOps<T>
    {
        internal Func<T, T, float, T> Lerp;
        internal Func<T, T, T> Add;
        internal Func<T, T, float> Distance;
    }

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T1 startValue;
        public T2 endValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        public TPlugOptions plugOptions;
        internal TweenOps<T1> ops;
        T1 endActual;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenOps<T1> ops)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.ops = ops;
        }

        internal override void Startup()
        {
            startValue = getter();
            // The end value is cast straight from T2 to T1, so this stub works only when both are
            // the same type and fails when they differ. DOTween's plugins convert between
            // differing types, such as a Vector3 end value for a Quaternion tween.
            T1 end = (T1)(object)endValue;
            endActual = isRelative ? ops.Add(startValue, end) : end;
            if (isSpeedBased)
            {
                duration = duration > 0f ? ops.Distance(startValue, endActual) / duration : 0f;
            }
        }

        internal override void Apply(float eased, int increment)
        {
            T1 a = startValue;
            T1 b = endActual;
            if (increment > 0)
            {
                a = ops.Lerp(startValue, endActual, increment);
                b = ops.Lerp(startValue, endActual, increment + 1);
            }
            setter(ops.Lerp(a, b, eased));
        }
    }
}
