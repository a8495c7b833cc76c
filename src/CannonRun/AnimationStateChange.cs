/*
 * Runs a one-shot action when the animator leaves the state this behaviour is attached to.
 */
using System;
using UnityEngine;

namespace CannonRun
{
    public class AnimationStateChange : StateMachineBehaviour
    {
        public CannonVisual CannonVisual;

        Action m_onComplete;

        public override void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex)
        {
            if (m_onComplete != null)
            {
                m_onComplete();
                // Cleared after the call so each SetOnComplete fires at most once.
                m_onComplete = null;
            }
        }

        public void SetOnComplete(Action _onComplete)
        {
            m_onComplete = _onComplete;
        }
    }
}
