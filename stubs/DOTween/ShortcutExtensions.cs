// Stand-in for DOTween (DG.Tweening): shortcut tweens on Transform, RectTransform, UI graphics, sprites,
// materials and audio sources.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    internal static class Shortcut
    {
        internal static TweenerCore<Vector3, Vector3, VectorOptions> V3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, AxisConstraint axis = AxisConstraint.None, bool snapping = false)
        {
            DOSetter<Vector3> setter = set;
            if (axis != AxisConstraint.None || snapping)
            {
                setter = v =>
                {
                    if (snapping)
                    {
                        v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
                    }
                    if (axis != AxisConstraint.None)
                    {
                        Vector3 cur = get();
                        if (axis == AxisConstraint.X) cur.x = v.x;
                        else if (axis == AxisConstraint.Y) cur.y = v.y;
                        else if (axis == AxisConstraint.Z) cur.z = v.z;
                        v = cur;
                    }
                    set(v);
                };
            }
            var t = DOTween.To(get, setter, end, duration);
            t.plugOptions.axisConstraint = axis;
            t.plugOptions.snapping = snapping;
            t.target = target;
            return t;
        }

        internal static TweenerCore<Vector2, Vector2, VectorOptions> V2(object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration, AxisConstraint axis = AxisConstraint.None, bool snapping = false)
        {
            DOSetter<Vector2> setter = set;
            if (axis != AxisConstraint.None || snapping)
            {
                setter = v =>
                {
                    if (snapping)
                    {
                        v = new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y));
                    }
                    if (axis != AxisConstraint.None)
                    {
                        Vector2 cur = get();
                        if (axis == AxisConstraint.X) cur.x = v.x;
                        else if (axis == AxisConstraint.Y) cur.y = v.y;
                        v = cur;
                    }
                    set(v);
                };
            }
            var t = DOTween.To(get, setter, end, duration);
            t.plugOptions.axisConstraint = axis;
            t.plugOptions.snapping = snapping;
            t.target = target;
            return t;
        }

        internal static TweenerCore<float, float, FloatOptions> F(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
        {
            var t = DOTween.To(get, set, end, duration);
            t.target = target;
            return t;
        }

        internal static Tweener Func(object target, float duration, Action startup, Action<float> apply, Ease ease)
        {
            var t = TweenManager.Register(new FuncTweener { startup = startup, apply = apply });
            t.duration = duration;
            t.target = target;
            t.easeType = ease;
            return t;
        }

        // Damped oscillation: reaches punch, swings back (scaled by elasticity) and settles at 0.
        internal static float Punch(float t, int vibrato, float elasticity)
        {
            float s = (float)Math.Sin(Math.PI * Math.Max(1, vibrato) * t);
            if (s < 0f)
            {
                s *= Mathf.Clamp01(elasticity);
            }
            return s * (1f - t);
        }

        internal static Tweener Shake(object target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut, Func<Vector3> get, Action<Vector3> set)
        {
            Vector3 start = default(Vector3);
            Vector3 dir = default(Vector3);
            int segment = -1;
            int segments = Math.Max(1, (int)Math.Round(Math.Max(1, vibrato) * Math.Max(duration, 0.0001f)));
            return Func(target, duration, () => { start = get(); }, e =>
            {
                if (e >= 1f)
                {
                    set(start);
                    return;
                }
                int k = (int)(e * segments);
                if (k != segment)
                {
                    segment = k;
                    float angle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
                    float tilt = UnityEngine.Random.Range(-1f, 1f) * Mathf.Clamp(randomness, 0f, 180f) / 180f;
                    dir = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), tilt);
                }
                float amount = fadeOut ? 1f - e : 1f;
                set(start + new Vector3(dir.x * strength.x, dir.y * strength.y, dir.z * strength.z) * amount);
            }, Ease.Linear);
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.position, v => target.position = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.position, v => target.position = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Shortcut.V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return Shortcut.V3(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            return Shortcut.V3(target, () => target.localScale, v => target.localScale = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y);
        }

        /// <summary>
        /// The punch here is a damped sine from Shortcut.Punch, applied on each update. DOTween
        /// instead tweens through a precomputed array of punch points. The shape of the motion
        /// therefore differs, though it still starts and ends at the scale read at startup.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default(Vector3);
            return Shortcut.Func(target, duration, () => start = target.localScale,
                e => target.localScale = start + punch * Shortcut.Punch(e, vibrato, elasticity), Ease.Linear);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        /// <summary>
        /// The snapping argument is accepted but never used, so shaken positions are not rounded;
        /// DOTween applies snapping to the shake. Each segment also jumps straight to a new random
        /// offset, where DOTween tweens smoothly between precomputed shake points.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Shortcut.Shake(target, duration, strength, vibrato, randomness, fadeOut, () => target.localPosition, v => target.localPosition = v);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Shortcut.F(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Shortcut.V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(0f, endValue), duration, AxisConstraint.Y, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Shortcut.V2(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Shortcut.V2(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOPivot(this RectTransform target, Vector2 endValue, float duration)
        {
            return Shortcut.V2(target, () => target.pivot, v => target.pivot = v, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Shortcut.V2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, AxisConstraint.None, snapping);
        }
    }
}
