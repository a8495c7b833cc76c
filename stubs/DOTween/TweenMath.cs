// Working replacement for DOTween (DG.Tweening): the value curves — unclamped interpolation, shortest
// angles, punch (decaying oscillation) and shake. Punch and shake are zero at both ends.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenMath
    {
        public static float Lerp(float _a, float _b, float _t)
        {
            return _a + (_b - _a) * _t;
        }

        public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t)
        {
            return new Vector2(Lerp(_a.x, _b.x, _t), Lerp(_a.y, _b.y, _t));
        }

        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t)
        {
            return new Vector3(Lerp(_a.x, _b.x, _t), Lerp(_a.y, _b.y, _t), Lerp(_a.z, _b.z, _t));
        }

        public static Color Lerp(Color _a, Color _b, float _t)
        {
            return new Color(Lerp(_a.r, _b.r, _t), Lerp(_a.g, _b.g, _t), Lerp(_a.b, _b.b, _t), Lerp(_a.a, _b.a, _t));
        }

        /// <summary>Euler angles from _a towards _b the short way round on each axis.</summary>
        public static Vector3 LerpShortest(Vector3 _a, Vector3 _b, float _t)
        {
            Vector3 end = new Vector3(_a.x + ShortDelta(_a.x, _b.x), _a.y + ShortDelta(_a.y, _b.y), _a.z + ShortDelta(_a.z, _b.z));
            return Lerp(_a, end, _t);
        }

        private static float ShortDelta(float _from, float _to)
        {
            float delta = (_to - _from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        /// <summary>
        /// Punch factor at _t: vibrato + 1 half waves, the ones past the start scaled by
        /// elasticity, fading out when it vibrates. Vibrato 0 is one bump out and back.
        /// </summary>
        public static float Punch(float _t, int _vibrato, float _elasticity)
        {
            float wave = (float)Math.Sin(Math.PI * (_vibrato + 1) * _t);
            if (wave < 0f)
            {
                wave *= _elasticity;
            }
            return _vibrato > 0 ? wave * (1f - _t) : wave;
        }

        /// <summary>
        /// Shake offset at _t: _vibrato oscillations over the tween, fading to zero; randomness
        /// (degrees) puts the axes out of phase with each other.
        /// </summary>
        public static Vector3 Shake(Vector3 _strength, float _t, int _vibrato, float _randomness)
        {
            float fade = 1f - _t;
            double phase = 2.0 * Math.PI * _vibrato * _t;
            double spread = _randomness * Math.PI / 180.0;
            return new Vector3(
                _strength.x * fade * (float)Math.Sin(phase),
                _strength.y * fade * (float)Math.Sin(phase + spread),
                _strength.z * fade * (float)Math.Sin(phase + 2.0 * spread));
        }
    }
}
