// Working replacement for DOTween (DG.Tweening): Sequence, a timeline of nested tweens and
// intervals played as one tween. Sequences loop by restarting.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private struct Item
        {
            public float Start;
            public Tween Tween;
        }

        private readonly List<Item> m_items = new List<Item>();
        // Loop the children were last placed in; a new loop puts them back to their start first.
        private int m_appliedLoop = -1;

        internal Sequence()
        {
            m_ease = Ease.Linear;
        }

        /// <summary>Adds the tween at the end of the sequence.</summary>
        public Sequence Append(Tween _tween)
        {
            return Insert(m_duration, _tween);
        }

        public Sequence AppendInterval(float _interval)
        {
            m_duration += _interval;
            return this;
        }

        /// <summary>Adds the tween at _time seconds from the start; it may overlap others.</summary>
        public Sequence Insert(float _time, Tween _tween)
        {
            TweenManager.Remove(_tween);
            m_items.Add(new Item { Start = _time, Tween = _tween });
            m_duration = Math.Max(m_duration, _time + _tween.FullLength());
            return this;
        }

        internal override void Startup()
        {
            // Nested tweens read their start values when the timeline reaches them.
        }

        internal override void ApplyAt(int _loop, float _position)
        {
            if (_loop != m_appliedLoop)
            {
                if (m_appliedLoop >= 0)
                {
                    // The pass that ended is finished first, so its last callbacks still fire.
                    Place(m_duration);
                    if (!m_active)
                    {
                        return;
                    }
                    ResetToStart();
                }
                m_appliedLoop = _loop;
            }
            float time = 0f;
            if (m_duration > 0f)
            {
                time = EaseMath.Evaluate(m_ease, _position / m_duration) * m_duration;
                time = Math.Clamp(time, 0f, m_duration);
            }
            Place(time);
        }

        private void Place(float _time)
        {
            foreach (Item item in m_items)
            {
                if (!m_active)
                {
                    return;
                }
                item.Tween.GotoNested(_time - item.Start);
            }
        }

        internal override void ResetToStart()
        {
            // Backwards, so on a shared target the earliest tween's start value is the one left.
            for (int i = m_items.Count - 1; i >= 0; i--)
            {
                Tween tween = m_items[i].Tween;
                if (tween.m_started)
                {
                    tween.ResetToStart();
                }
                tween.m_passStarted = false;
                tween.m_passCompleted = false;
            }
            m_appliedLoop = -1;
        }

        internal override bool TargetDestroyed()
        {
            foreach (Item item in m_items)
            {
                if (item.Tween.TargetDestroyed())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
