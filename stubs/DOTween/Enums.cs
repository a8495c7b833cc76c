// Working replacement for DOTween (DG.Tweening): the enums the scripts pass to tweens.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InOutCubic,
        InBack,
        OutBack,
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Odd loops play backwards.</summary>
        Yoyo,
        /// <summary>Each loop continues from where the last one ended.</summary>
        Incremental,
    }

    public enum RotateMode
    {
        /// <summary>Shortest way to the target angles.</summary>
        Fast,
        /// <summary>Exactly from the current angles to the given ones, even past 360.</summary>
        FastBeyond360,
        /// <summary>Adds the given rotation around the object's own axes.</summary>
        LocalAxisAdd,
    }

    public enum UpdateType
    {
        /// <summary>Stepped in Update.</summary>
        Normal,
        /// <summary>Stepped in LateUpdate.</summary>
        Late,
    }

    public delegate void TweenCallback();

    internal static class EaseMath
    {
        private const float BACK_OVERSHOOT = 1.70158f;

        public static float Evaluate(Ease _ease, float _t)
        {
            switch (_ease)
            {
                case Ease.InQuad:
                    return _t * _t;
                case Ease.OutQuad:
                    return -_t * (_t - 2f);
                case Ease.InOutQuad:
                    return _t < 0.5f ? 2f * _t * _t : -1f + (4f - 2f * _t) * _t;
                case Ease.InOutCubic:
                    if (_t < 0.5f)
                    {
                        return 4f * _t * _t * _t;
                    }
                    float u = 2f * _t - 2f;
                    return 0.5f * u * u * u + 1f;
                case Ease.InBack:
                    return _t * _t * ((BACK_OVERSHOOT + 1f) * _t - BACK_OVERSHOOT);
                case Ease.OutBack:
                    float v = _t - 1f;
                    return v * v * ((BACK_OVERSHOOT + 1f) * v + BACK_OVERSHOOT) + 1f;
                default:
                    return _t;
            }
        }
    }
}
