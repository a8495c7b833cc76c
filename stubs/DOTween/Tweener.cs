// Working replacement for DOTween (DG.Tweening): Tweener, a tween of one value from a start to an
// end, eased, with Restart, Yoyo and Incremental loops.
using System;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            m_ease = Ease.OutQuad;
        }

        internal override void ApplyAt(int _loop, float _position)
        {
            float t = m_duration > 0f ? _position / m_duration : 1f;
            if (m_loopType == LoopType.Yoyo && _loop % 2 == 1)
            {
                t = 1f - t;
            }
            float eased = EaseMath.Evaluate(m_ease, t);
            if (m_loopType == LoopType.Incremental)
            {
                // Each loop adds one more start-to-end change.
                eased += _loop;
            }
            Evaluate(eased);
        }

        /// <summary>Sets the target to the value at eased position _t (0 start, 1 end).</summary>
        internal abstract void Evaluate(float _t);

        /// <summary>Swaps start and end: the target jumps to the given value and tweens back.</summary>
        internal abstract void SetFrom();
    }

    /// <summary>A tweener on a value of type T read and written through delegates.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly Func<T> m_getter;
        private readonly Action<T> m_setter;
        // Value at (start, end, eased position); unclamped so Back eases overshoot.
        private readonly Func<T, T, float, T> m_evaluate;
        private T m_start;
        private T m_end;
        private bool m_hasStart;

        public TweenerCore(object _target, Func<T> _getter, Action<T> _setter, T _end, float _duration, Func<T, T, float, T> _evaluate)
        {
            m_target = _target;
            m_getter = _getter;
            m_setter = _setter;
            m_end = _end;
            m_duration = _duration;
            m_evaluate = _evaluate;
        }

        public TweenerCore(Action<T> _setter, T _start, T _end, float _duration, Func<T, T, float, T> _evaluate)
            : this(null, null, _setter, _end, _duration, _evaluate)
        {
            m_start = _start;
            m_hasStart = true;
        }

        internal override void Startup()
        {
            // The start is read when the tween first plays (after its delay), not when made.
            if (!m_hasStart)
            {
                m_start = m_getter();
                m_hasStart = true;
            }
        }

        internal override void Evaluate(float _t)
        {
            m_setter(m_evaluate(m_start, m_end, _t));
        }

        internal override void SetFrom()
        {
            T current = m_getter != null ? m_getter() : m_start;
            m_start = m_end;
            m_end = current;
            m_hasStart = true;
            m_setter(m_start);
        }
    }
}
