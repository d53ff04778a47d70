// Stand-in for DOTween (DG.Tweening): shortcut tweens on Transform, RectTransform, UI graphics, sprites, cameras,
// materials, audio sources and TMP text.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum RotateMode
    {
        Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd
    }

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

        internal static TweenerCore<Color, Color, ColorOptions> C(object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration)
        {
            var t = DOTween.To(get, set, end, duration);
            t.target = target;
            return t;
        }

        internal static TweenerCore<Color, Color, ColorOptions> Alpha(object target, DOGetter<Color> get, DOSetter<Color> set, float end, float duration)
        {
            var t = DOTween.ToAlpha(get, set, end, duration);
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

        internal static Vector3 FastAngles(Vector3 from, Vector3 to)
        {
            return new Vector3(from.x + DeltaAngle(from.x, to.x), from.y + DeltaAngle(from.y, to.y), from.z + DeltaAngle(from.z, to.z));
        }

        static float DeltaAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        internal static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            Vector3 from = default(Vector3), to = default(Vector3);
            return Func(target, duration, () =>
            {
                from = local ? target.localRotation.eulerAngles : target.rotation.eulerAngles;
                to = mode == RotateMode.Fast ? FastAngles(from, endValue)
                    : (mode == RotateMode.FastBeyond360 ? endValue : from + endValue);
            }, e =>
            {
                Quaternion q = Quaternion.Euler(from + (to - from) * e);
                if (local)
                {
                    target.localRotation = q;
                }
                else
                {
                    target.rotation = q;
                }
            }, DOTween.defaultEaseType);
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.position, v => target.position = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.position, v => target.position = v, new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.position, v => target.position = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.position, v => target.position = v, new Vector3(0f, 0f, endValue), duration, AxisConstraint.Z, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V3(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, 0f, endValue), duration, AxisConstraint.Z, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Shortcut.V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return Shortcut.V3(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
        {
            return Shortcut.V3(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            return Shortcut.V3(target, () => target.localScale, v => target.localScale = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleZ(this Transform target, float endValue, float duration)
        {
            return Shortcut.V3(target, () => target.localScale, v => target.localScale = v, new Vector3(0f, 0f, endValue), duration, AxisConstraint.Z);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Shortcut.Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Shortcut.Rotate(target, endValue, duration, mode, true);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            Vector3 start = default(Vector3);
            return Shortcut.Func(target, duration, () => start = target.localPosition,
                e => target.localPosition = start + punch * Shortcut.Punch(e, vibrato, elasticity), Ease.Linear);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default(Vector3);
            return Shortcut.Func(target, duration, () => start = target.localScale,
                e => target.localScale = start + punch * Shortcut.Punch(e, vibrato, elasticity), Ease.Linear);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default(Vector3);
            return Shortcut.Func(target, duration, () => start = target.localRotation.eulerAngles,
                e => target.localRotation = Quaternion.Euler(start + punch * Shortcut.Punch(e, vibrato, elasticity)), Ease.Linear);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Shortcut.Shake(target, duration, strength, vibrato, randomness, fadeOut, () => target.localPosition, v => target.localPosition = v);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return Shortcut.Shake(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut, () => target.localScale, v => target.localScale = v);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return Shortcut.Shake(target, duration, new Vector3(0f, 0f, strength), vibrato, randomness, fadeOut,
                () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v));
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = default(Vector3);
            int jumps = Math.Max(1, numJumps);
            var move = Shortcut.Func(target, duration, () => start = target.position, e =>
            {
                float f = e * jumps;
                f -= (float)Math.Floor(f);
                if (e >= 1f)
                {
                    f = 0f;
                }
                Vector3 p = start + (endValue - start) * e;
                p.y += jumpPower * 4f * f * (1f - f);
                target.position = p;
            }, Ease.Linear);
            var s = DOTween.Sequence().Append(move);
            s.target = target;
            return s;
        }

        public static TweenerCore<float, float, FloatOptions> DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Shortcut.F(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return Shortcut.F(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Camera target, Color endValue, float duration)
        {
            return Shortcut.C(target, () => target.backgroundColor, c => target.backgroundColor = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
        {
            return Shortcut.C(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
        {
            return Shortcut.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static int DOKill(this Material target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }

        public static int DOPause(this Component target)
        {
            return DOTween.Pause(target);
        }

        public static int DOPlay(this Component target)
        {
            return DOTween.Play(target);
        }

        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return DOTween.Restart(target, includeDelay);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Shortcut.F(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return Shortcut.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return Shortcut.C(target, () => target.color, c => target.color = c, endValue, duration);
        }

        // Adds the colour change to whatever the current colour is each frame, so several can stack.
        public static Tweener DOBlendableColor(this Graphic target, Color endValue, float duration)
        {
            Color applied = default(Color), change = default(Color);
            return Shortcut.Func(target, duration, () =>
            {
                applied = new Color(0f, 0f, 0f, 0f);
                Color c = target.color;
                change = new Color(endValue.r - c.r, endValue.g - c.g, endValue.b - c.b, endValue.a - c.a);
            }, e =>
            {
                Color step = new Color(change.r * e, change.g * e, change.b * e, change.a * e);
                Color c = target.color;
                target.color = new Color(c.r + step.r - applied.r, c.g + step.g - applied.g, c.b + step.b - applied.b, c.a + step.a - applied.a);
                applied = step;
            }, DOTween.defaultEaseType);
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            return Shortcut.F(target, () => target.fillAmount, v => target.fillAmount = Mathf.Clamp01(v), endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.F(target, () => target.value, v => target.value = snapping ? (float)Math.Round(v) : v, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Shortcut.V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut.V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(endValue, 0f), duration, AxisConstraint.X, snapping);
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

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
        {
            return Shortcut.F(target, () => target.volume, v => target.volume = Mathf.Clamp01(v), endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOPitch(this AudioSource target, float endValue, float duration)
        {
            return Shortcut.F(target, () => target.pitch, v => target.pitch = v, endValue, duration);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Shortcut.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Shortcut.C(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<string, string, StringOptions> DOText(this TMP_Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            var t = DOTween.To(() => target.text, s => target.text = s, endValue, duration);
            t.plugOptions.richTextEnabled = richTextEnabled;
            t.target = target;
            t.easeType = Ease.Linear;
            return t;
        }
    }
}
