// Stand-in for the engine's Animator and StateMachineBehaviour (UnityEngine). A trigger starts the
// state of that name; the state ends STATE_TIME seconds of game time later, then OnStateExit is called
// on each StateMachineBehaviour the animator holds and it rests in "Idle" (which does not end).
// A trigger during a state ends that state first. The host attaches behaviours with
// Animator.AddBehaviour; Instantiate gives the copy its own copies of them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private const float STATE_TIME = 0.5f;
        private const string RESTING_STATE = "Idle";

        [NonSerialized] internal readonly List<StateMachineBehaviour> m_behaviours = new List<StateMachineBehaviour>();
        [NonSerialized] private string m_state = RESTING_STATE;
        [NonSerialized] private float m_stateTime;

        /// <summary>Host API (not the engine's): attaches a behaviour as the controller asset would.</summary>
        public void AddBehaviour(StateMachineBehaviour _behaviour)
        {
            m_behaviours.Add(_behaviour);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour behaviour in m_behaviours)
            {
                if (behaviour is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public void SetTrigger(string _name)
        {
            if (m_state != RESTING_STATE)
            {
                ExitState();
            }
            m_state = _name;
            m_stateTime = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layerIndex)
        {
            return new AnimatorStateInfo(m_state);
        }

        private void ExitState()
        {
            AnimatorStateInfo info = new AnimatorStateInfo(m_state);
            m_state = RESTING_STATE;
            foreach (StateMachineBehaviour behaviour in m_behaviours.ToArray())
            {
                behaviour.OnStateExit(this, info, 0);
            }
        }

        internal static void UpdateAll(float _deltaTime)
        {
            foreach (Component c in World.s_components.ToArray())
            {
                if (c is Animator animator && !animator.m_destroyed && animator.m_gameObject.IsLive && animator.m_gameObject.activeInHierarchy && animator.m_state != RESTING_STATE)
                {
                    animator.m_stateTime += _deltaTime;
                    if (animator.m_stateTime >= STATE_TIME)
                    {
                        animator.ExitState();
                    }
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_name;

        internal AnimatorStateInfo(string _name)
        {
            m_name = _name;
        }

        public bool IsName(string _name) { return m_name == _name; }
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex)
        {
        }
    }
}
