// Working replacement for DOTween (DG.Tweening): the DO... shortcuts on engine objects that the
// scripts call (transform move/rotate/scale/punch/shake, material colour, fades, size delta, DOKill).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMoveZ(this Transform _target, float _endValue, float _duration)
        {
            return Make(_target, () => _target.position.z, _z =>
            {
                Vector3 p = _target.position;
                p.z = _z;
                _target.position = p;
            }, _endValue, _duration, TweenMath.Lerp);
        }

        public static Tweener DOLocalMove(this Transform _target, Vector3 _endValue, float _duration)
        {
            return Make(_target, () => _target.localPosition, _v => _target.localPosition = _v, _endValue, _duration, TweenMath.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform _target, float _endValue, float _duration)
        {
            return Make(_target, () => _target.localPosition.y, _y =>
            {
                Vector3 p = _target.localPosition;
                p.y = _y;
                _target.localPosition = p;
            }, _endValue, _duration, TweenMath.Lerp);
        }

        public static Tweener DOLocalRotate(this Transform _target, Vector3 _endValue, float _duration, RotateMode _mode)
        {
            return Rotate(_target, _endValue, _duration, _mode, true);
        }

        public static Tweener DORotate(this Transform _target, Vector3 _endValue, float _duration, RotateMode _mode)
        {
            return Rotate(_target, _endValue, _duration, _mode, false);
        }

        public static Tweener DOScale(this Transform _target, Vector3 _endValue, float _duration)
        {
            return Make(_target, () => _target.localScale, _v => _target.localScale = _v, _endValue, _duration, TweenMath.Lerp);
        }

        public static Tweener DOScale(this Transform _target, float _endValue, float _duration)
        {
            return DOScale(_target, new Vector3(_endValue, _endValue, _endValue), _duration);
        }

        /// <summary>Scale swings by _punch around its start and settles back on it.</summary>
        public static Tweener DOPunchScale(this Transform _target, Vector3 _punch, float _duration, int _vibrato = 10, float _elasticity = 1f)
        {
            return Make(_target, () => _target.localScale, _v => _target.localScale = _v, Vector3.zero, _duration,
                (_start, _end, _t) => _start + _punch * TweenMath.Punch(_t, _vibrato, _elasticity));
        }

        /// <summary>
        /// Local position swings by _punch around its start and settles back on it. The scripts never
        /// snap (_snapping false).
        /// </summary>
        public static Tweener DOPunchPosition(this Transform _target, Vector3 _punch, float _duration, int _vibrato, float _elasticity, bool _snapping)
        {
            // _snapping is ignored here, unlike DOTween, where true rounds each value to a whole
            // number.
            return Make(_target, () => _target.localPosition, _v => _target.localPosition = _v, Vector3.zero, _duration,
                (_start, _end, _t) => _start + _punch * TweenMath.Punch(_t, _vibrato, _elasticity));
        }

        public static Tweener DOShakeScale(this Transform _target, float _duration, float _strength = 1f, int _vibrato = 10, float _randomness = 90f)
        {
            return DOShakeScale(_target, _duration, new Vector3(_strength, _strength, _strength), _vibrato, _randomness);
        }

        /// <summary>Scale shakes by up to _strength, fading out, and ends at its start.</summary>
        public static Tweener DOShakeScale(this Transform _target, float _duration, Vector3 _strength, int _vibrato, float _randomness)
        {
            return Make(_target, () => _target.localScale, _v => _target.localScale = _v, Vector3.zero, _duration,
                (_start, _end, _t) => _start + TweenMath.Shake(_strength, _t, _vibrato, _randomness));
        }

        public static Tweener DOColor(this Material _target, Color _endValue, float _duration)
        {
            return Make(_target, () => _target.color, _c => _target.color = _c, _endValue, _duration, TweenMath.Lerp);
        }

        public static Tweener DOColor(this Material _target, Color _endValue, string _property, float _duration)
        {
            return Make(_target, () => _target.GetColor(_property), _c => _target.SetColor(_property, _c), _endValue, _duration, TweenMath.Lerp);
        }

        public static Tweener DOFade(this Image _target, float _endValue, float _duration)
        {
            return Make(_target, () => _target.color.a, _a =>
            {
                Color c = _target.color;
                c.a = _a;
                _target.color = c;
            }, _endValue, _duration, TweenMath.Lerp);
        }

        public static Tweener DOFade(this CanvasGroup _target, float _endValue, float _duration)
        {
            return Make(_target, () => _target.alpha, _a => _target.alpha = _a, _endValue, _duration, TweenMath.Lerp);
        }

        public static Tweener DOSizeDelta(this RectTransform _target, Vector2 _endValue, float _duration)
        {
            return Make(_target, () => _target.sizeDelta, _v => _target.sizeDelta = _v, _endValue, _duration, TweenMath.Lerp);
        }

        /// <summary>Kills the tweens on this object; with _complete they first jump to their end.</summary>
        public static int DOKill(this Component _target, bool _complete = false)
        {
            // Only tweens whose target is this object are matched, unlike DOTween, which also
            // kills tweens whose id is this object.
            return TweenManager.Kill(_tween => ReferenceEquals(_tween.m_target, _target), _complete);
        }

        private static Tweener Rotate(Transform _target, Vector3 _endValue, float _duration, RotateMode _mode, bool _local)
        {
            if (_mode == RotateMode.LocalAxisAdd)
            {
                // Turns by _endValue around the object's own axes from wherever it started.
                return Make(_target, () => _local ? _target.localRotation : _target.rotation, _q =>
                {
                    if (_local)
                    {
                        _target.localRotation = _q;
                    }
                    else
                    {
                        _target.rotation = _q;
                    }
                }, Quaternion.identity, _duration, (_start, _end, _t) => _start * Quaternion.Euler(_endValue * _t));
            }
            System.Func<Vector3, Vector3, float, Vector3> curve = _mode == RotateMode.Fast ? TweenMath.LerpShortest : TweenMath.Lerp;
            return Make(_target, () => _local ? _target.localEulerAngles : _target.eulerAngles, _v =>
            {
                if (_local)
                {
                    _target.localEulerAngles = _v;
                }
                else
                {
                    _target.eulerAngles = _v;
                }
            }, _endValue, _duration, curve);
        }

        private static Tweener Make<T>(Object _target, System.Func<T> _getter, System.Action<T> _setter, T _end, float _duration, System.Func<T, T, float, T> _evaluate)
        {
            return TweenManager.Add(new TweenerCore<T>(_target, _getter, _setter, _end, _duration, _evaluate));
        }
    }
}
