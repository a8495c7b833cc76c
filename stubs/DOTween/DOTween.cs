// Working replacement for DOTween (DG.Tweening): DOTween.To / Sequence / Kill, DOVirtual.DelayedCall,
// and the manager that steps every live tween from a hidden updater object each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Tweens a float from _from to _to, handing each value to _setter.</summary>
        public static Tweener To(Action<float> _setter, float _from, float _to, float _duration)
        {
            return TweenManager.Add(new TweenerCore<float>(_setter, _from, _to, _duration, TweenMath.Lerp));
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        /// <summary>Kills every tween with that id; with _complete they first jump to their end.</summary>
        public static int Kill(object _id, bool _complete)
        {
            return TweenManager.Kill(_tween => Equals(_tween.m_id, _id), _complete);
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// Calls _callback after _delay seconds of game time (scaled by Time.timeScale), or of real
        /// time when _ignoreTimeScale is true.
        /// </summary>
        public static Tween DelayedCall(float _delay, TweenCallback _callback, bool _ignoreTimeScale = false)
        {
            return DOTween.Sequence().AppendInterval(_delay).OnComplete(_callback).SetUpdate(_ignoreTimeScale);
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static DOTweenUpdater s_updater;

        static TweenManager()
        {
            Host.Resetting += OnResetting;
        }

        public static T Add<T>(T _tween) where T : Tween
        {
            // The updater lives in the world; a reset world no longer has it.
            if (s_updater == null)
            {
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                s_updater = go.AddComponent<DOTweenUpdater>();
            }
            s_tweens.Add(_tween);
            return _tween;
        }

        public static void Remove(Tween _tween)
        {
            s_tweens.Remove(_tween);
        }

        public static int Kill(Predicate<Tween> _match, bool _complete)
        {
            int count = 0;
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (tween.m_active && _match(tween))
                {
                    tween.Kill(_complete);
                    count++;
                }
            }
            s_tweens.RemoveAll(_tween => !_tween.m_active);
            return count;
        }

        public static void Update(UpdateType _updateType)
        {
            // Tweens made by callbacks during this pass start next frame.
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (tween.m_active && tween.m_updateType == _updateType)
                {
                    tween.Step(tween.m_unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
            s_tweens.RemoveAll(_tween => !_tween.m_active);
        }

        private static void OnResetting()
        {
            // The world is cleared: its tweens and the updater go with it.
            foreach (Tween tween in s_tweens)
            {
                tween.m_active = false;
            }
            s_tweens.Clear();
            s_updater = null;
        }
    }

    /// <summary>Hidden object that steps the tweens in the engine's frame loop.</summary>
    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(UpdateType.Normal);
        }

        private void LateUpdate()
        {
            TweenManager.Update(UpdateType.Late);
        }
    }
}
