// Working replacement for DOTween (DG.Tweening): the chained settings on tweens and sequences
// (loops, ease, id, delay, update mode, From, callbacks). Each returns the tween it was called on.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>_loops -1 loops forever.</summary>
        public static T SetLoops<T>(this T _tween, int _loops, LoopType _loopType) where T : Tween
        {
            _tween.m_loops = _loops == 0 ? 1 : _loops;
            _tween.m_loopType = _loopType;
            return _tween;
        }

        public static T SetEase<T>(this T _tween, Ease _ease) where T : Tween
        {
            _tween.m_ease = _ease;
            return _tween;
        }

        public static T SetId<T>(this T _tween, object _id) where T : Tween
        {
            _tween.m_id = _id;
            return _tween;
        }

        /// <summary>Waits _delay seconds before the first loop; the start value is read after it.</summary>
        public static T SetDelay<T>(this T _tween, float _delay) where T : Tween
        {
            _tween.m_delay = _delay;
            return _tween;
        }

        /// <summary>_isIndependentUpdate true: real time, so it plays while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T _tween, bool _isIndependentUpdate) where T : Tween
        {
            _tween.m_unscaled = _isIndependentUpdate;
            return _tween;
        }

        public static T SetUpdate<T>(this T _tween, UpdateType _updateType, bool _isIndependentUpdate) where T : Tween
        {
            _tween.m_updateType = _updateType;
            _tween.m_unscaled = _isIndependentUpdate;
            return _tween;
        }

        /// <summary>The package reuses recyclable tween objects; here every tween is new, so nothing changes.</summary>
        public static T SetRecyclable<T>(this T _tween, bool _recyclable = true) where T : Tween
        {
            return _tween;
        }

        /// <summary>The target jumps to the given end value now and tweens back to its current value.</summary>
        public static T From<T>(this T _tweener) where T : Tweener
        {
            _tweener.SetFrom();
            return _tweener;
        }

        public static T OnStart<T>(this T _tween, TweenCallback _action) where T : Tween
        {
            _tween.m_onStart = _action;
            return _tween;
        }

        public static T OnUpdate<T>(this T _tween, TweenCallback _action) where T : Tween
        {
            _tween.m_onUpdate = _action;
            return _tween;
        }

        public static T OnComplete<T>(this T _tween, TweenCallback _action) where T : Tween
        {
            _tween.m_onComplete = _action;
            return _tween;
        }
    }
}
