// Working replacement for DOTween (DG.Tweening): the common part of tweens and sequences — delay,
// loops, callbacks, play state, kill and complete. Values are applied by Tweener and Sequence.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object m_id;
        // The object the tween changes; a destroyed one kills the tween silently.
        internal object m_target;
        // Length of one loop, without the delay.
        internal float m_duration;
        internal float m_delay;
        // -1 loops forever.
        internal int m_loops = 1;
        internal LoopType m_loopType = LoopType.Restart;
        internal Ease m_ease;
        internal bool m_unscaled;
        internal UpdateType m_updateType = UpdateType.Normal;

        internal bool m_active = true;
        internal bool m_playing = true;
        internal bool m_complete;
        // Start values taken (and, at the top level, OnStart fired).
        internal bool m_started;
        internal float m_delayElapsed;
        // Time played past the delay, over all loops.
        internal float m_elapsed;
        // Inside a sequence: reached and finished during the sequence's current pass.
        internal bool m_passStarted;
        internal bool m_passCompleted;

        internal TweenCallback m_onStart;
        internal TweenCallback m_onUpdate;
        internal TweenCallback m_onComplete;

        /// <summary>Takes the start values from the target when the tween first plays.</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to position _position (0..duration) of loop _loop.</summary>
        internal abstract void ApplyAt(int _loop, float _position);

        internal virtual bool TargetDestroyed()
        {
            return m_target is UnityEngine.Object obj && obj == null;
        }

        public void Kill(bool _complete = false)
        {
            if (!m_active)
            {
                return;
            }
            if (_complete && !m_complete && !TargetDestroyed())
            {
                m_delayElapsed = m_delay;
                if (m_loops < 0)
                {
                    // An endless tween completes at the end of its current loop.
                    int loop = m_duration > 0f ? (int)(m_elapsed / m_duration) : 0;
                    ApplyState(loop, m_duration, true);
                }
                else
                {
                    Goto(m_duration * m_loops);
                }
            }
            m_active = false;
        }

        public void Pause()
        {
            m_playing = false;
        }

        public void Play()
        {
            m_playing = true;
        }

        public void TogglePause()
        {
            m_playing = !m_playing;
        }

        /// <summary>
        /// Puts the target back to the start values and pauses. The scripts always pass
        /// _includeDelay true, so the delay plays again too.
        /// </summary>
        public void Rewind(bool _includeDelay)
        {
            if (!m_active)
            {
                return;
            }
            if (m_started && !TargetDestroyed())
            {
                ResetToStart();
            }
            m_elapsed = 0f;
            m_complete = false;
            m_playing = false;
            m_delayElapsed = 0f;
        }

        public bool IsPlaying()
        {
            return m_active && m_playing && !m_complete;
        }

        internal virtual void ResetToStart()
        {
            ApplyAt(0, 0f);
        }

        /// <summary>One frame of a top-level tween.</summary>
        internal void Step(float _deltaTime)
        {
            if (!m_active || !m_playing || m_complete)
            {
                return;
            }
            if (TargetDestroyed())
            {
                m_active = false;
                return;
            }
            if (m_delayElapsed < m_delay)
            {
                m_delayElapsed += _deltaTime;
                if (m_delayElapsed < m_delay)
                {
                    return;
                }
                _deltaTime = m_delayElapsed - m_delay;
                m_delayElapsed = m_delay;
            }
            m_elapsed += _deltaTime;
            Goto(m_elapsed);
        }

        internal void Goto(float _elapsed)
        {
            m_elapsed = _elapsed;
            bool done = m_duration <= 0f || (m_loops >= 0 && _elapsed >= m_duration * m_loops);
            if (done)
            {
                ApplyState(Math.Max(m_loops, 1) - 1, m_duration, true);
                return;
            }
            int loop = (int)(_elapsed / m_duration);
            ApplyState(loop, _elapsed - loop * m_duration, false);
        }

        private void ApplyState(int _loop, float _position, bool _done)
        {
            if (!m_started)
            {
                m_started = true;
                Startup();
                Fire(m_onStart);
                if (!m_active)
                {
                    return;
                }
            }
            ApplyAt(_loop, _position);
            Fire(m_onUpdate);
            if (!_done || !m_active)
            {
                return;
            }
            m_complete = true;
            Fire(m_onComplete);
            // Still complete unless OnComplete rewound it: a finished tween is dropped.
            if (m_complete)
            {
                m_active = false;
            }
        }

        /// <summary>
        /// Moves a tween nested in a sequence to _local seconds after its insert point. Its
        /// OnStart and OnComplete fire each time the sequence passes them.
        /// </summary>
        internal void GotoNested(float _local)
        {
            if (!m_active || m_passCompleted || _local < m_delay)
            {
                return;
            }
            if (!m_started)
            {
                m_started = true;
                Startup();
            }
            if (!m_passStarted)
            {
                m_passStarted = true;
                Fire(m_onStart);
            }
            float elapsed = _local - m_delay;
            bool done = m_duration <= 0f || elapsed >= m_duration * Math.Max(m_loops, 1);
            int loop = done ? Math.Max(m_loops, 1) - 1 : (int)(elapsed / m_duration);
            ApplyAt(loop, done ? m_duration : elapsed - loop * m_duration);
            Fire(m_onUpdate);
            if (done)
            {
                m_passCompleted = true;
                Fire(m_onComplete);
            }
        }

        /// <summary>Length including the delay and all loops (a nested tween's span).</summary>
        internal float FullLength()
        {
            return m_delay + m_duration * Math.Max(m_loops, 1);
        }

        // As in the package, an error inside a callback is logged instead of stopping every tween.
        private static void Fire(TweenCallback _callback)
        {
            if (_callback == null)
            {
                return;
            }
            try
            {
                _callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }
    }
}
