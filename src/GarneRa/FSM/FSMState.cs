/*
 * Represents one state of the FSM: its id, name, event callback, stack flag and an ordered list of
 * outgoing transitions. FSM.Update calls DoTransitions on each update and switches along the
 * transition it returns.
 */
using System.Collections.Generic;

namespace GarneRa.FSM
{

    public class FSMState
    {
        /// <summary>
        /// Receives the event code the FSM passes: ON_UPDATE (0), ON_ENTER (1) or ON_LEAVE (2).
        /// </summary>
        public delegate void StateDelegate(int _event);

        List<FSMTransition> m_transitions;

        public FSMState(int _id, string _name, StateDelegate _delegate, bool _stack)
        {
            Id = _id;
            Name = _name;
            Delegate = _delegate;
            Stack = _stack;

            m_transitions = new List<FSMTransition>();
        }

        public StateDelegate Delegate { get; set; }
        public string Name { get; set; }
        public int Id { get; set; }
        public bool Stack { get; set; }


        public void AddTransition(FSMTransition _transition)
        {
            m_transitions.Add(_transition);
        }

        /// <summary>
        /// Checks transitions in the order they were added and returns the first whose delegate
        /// returns true, so earlier ones win and later delegates are not called; null when none
        /// fire.
        /// </summary>
        public FSMTransition DoTransitions()
        {
            foreach (FSMTransition trans in m_transitions)
            {
                if (!trans.TransDelegate())
                {
                    continue;
                }

                return trans;
            }

            return null;
        }

        /// <summary>
        /// check if this state has a transition to the given state id
        /// </summary>
        public bool HasTransitionTargetState(int _stateId)
        {
            foreach (FSMTransition trans in m_transitions)
            {
                if (trans.TargetState == _stateId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
