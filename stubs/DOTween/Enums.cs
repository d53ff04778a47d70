// Stand-in for DOTween (DG.Tweening): enums, delegates and plug-in option types.
namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }

    public enum LoopType
    {
        Restart, Yoyo, Incremental
    }

    public enum AxisConstraint
    {
        None = 0, X = 2, Y = 4, Z = 8, W = 16
    }

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
        void Reset();
    }

    public struct FloatOptions : IPlugOptions
    {
        public bool snapping;
        public void Reset()
        {
            snapping = false;
        }
    }

    public struct VectorOptions : IPlugOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
        public void Reset()
        {
            axisConstraint = AxisConstraint.None;
            snapping = false;
        }
    }

    public struct ColorOptions : IPlugOptions
    {
        public bool alphaOnly;
        public void Reset()
        {
            alphaOnly = false;
        }
    }

    /// <summary>
    /// Only the rich-text flag is kept here. DOTween's own StringOptions also holds a scramble mode
    /// and scramble characters, which this stub cannot set or reset.
    /// </summary>
    public struct StringOptions : IPlugOptions
    {
        public bool richTextEnabled;
        public void Reset()
        {
            richTextEnabled = false;
        }
    }
}
