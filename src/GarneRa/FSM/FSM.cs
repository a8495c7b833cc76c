using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace GarneRa.FSM
{
    /// <summary>
    /// Runs int-keyed states. Each tick it calls the current state's ON_UPDATE, then takes the
    /// first transition whose check passes. SetState only accepts ids from 0 to the state count
    /// minus one, so ids need to be numbered from zero without gaps.
    /// </summary>
    public class FSM
    {
        /// <summary>
        /// Negative ids are markers, never real states. SetState resolves NEXT_STATE and LAST_STATE
        /// itself and rejects every other negative id.
        /// </summary>
        public static readonly int STATE_UNDEFINED = -1;
        public static readonly int NEXT_STATE = -2;
        public static readonly int LAST_STATE = -3;
        /// <summary>
        /// Event codes passed to a state's delegate.
        /// </summary>
        public static readonly int ON_UPDATE = 0;
        public static readonly int ON_ENTER = 1;
        public static readonly int ON_LEAVE = 2;
        private const int MaxStackSize = 16;
        private const int MaxStateHistory = 20;
        /// <summary>
        /// This is static, so every FSM instance writes into the same ring of the last 20 entered
        /// state names.
        /// </summary>
        private static readonly string[] StateHistory = new string[MaxStateHistory];
        private readonly Hashtable m_states;
        private readonly  ArrayList m_stateStack;
        private int m_currentState;
        private int m_lastState;
        private int m_nextState;
        private static int s_historyCount;

        public FSM(string _name = "nonameset", bool _logStateSwitches = false)
        {
            m_states = new Hashtable();
            m_currentState = STATE_UNDEFINED;
            m_lastState = STATE_UNDEFINED;
            m_nextState = STATE_UNDEFINED;
            m_stateStack = new ArrayList(MaxStackSize);

            DebugLogStateSwitches = _logStateSwitches;
            Name = _name;
        }

        public bool DebugLogStateSwitches { get; set; }
        public string Name { get; set; }
        public int NewState { get; private set; }


        public static bool TransitionAlwaysTrue()
        {
            return true;
        }

        public static void StoreOnEnter(string _stateName)
        {
            // Writes first, then advances. After slot 19 the index wraps to zero, and later names
            // overwrite the oldest ones.
            StateHistory[s_historyCount++] = _stateName;

            // if array overflow => reset to zero
            if (s_historyCount >= MaxStateHistory)
            {
                s_historyCount = 0;
            }
        }

        /// <summary>
        /// Walks backwards from the slot the next name will be written to, wrapping below zero.
        /// With s_historyCount at 3 it reads slots 3, 2, 1, 0, 19 down to 4. Slots never written
        /// are null and give empty lines.
        /// </summary>
        public static string GetStateHistory()
        {
            string output = string.Empty;

            for (int i = 0; i < StateHistory.Length; i++)
            {
                int index = s_historyCount - i;

                if (index < 0)
                {
                    index += StateHistory.Length;
                }

                output += StateHistory[index] + "\n";
            }

            return output;
        }




        /// <summary>
        ///  Add a new FSM state
        /// </summary>
        public void AddState(int _id, FSMState.StateDelegate _stateDelegate, string _name, bool _stack = true)
        {
            // A duplicate id is only logged, so the first registration stays in place.
            if (m_states.ContainsKey(_id))
            {
                Debug.Log("ERROR: The state " + _name + " overwrites existing state " +
                          ((FSMState)m_states[_id]).Name);
                return;
            }

            // _stack decides two things: whether leaving this state records it as the last state,
            // and whether entering it pushes onto the state stack.
            m_states.Add(_id, new FSMState(_id, _name, _stateDelegate, _stack));
        }

        /// <summary>
        /// Add a possible transition to a FSM state
        /// </summary>
        /// <param name="_id">the FSM state where the transition should occur</param>
        /// <param name="_transitionDelegate">the transition delegate that needs to be called to perform the check</param>
        /// <param name="_targetStateId">the target state if the transition occurs.</param>
        /// <param name="_interStateId">an intermidiate state if the transition occurs.</param>
        public void AddTransition(int _id, FSMTransition.TransitionDelegate _transitionDelegate, int _targetStateId,
                                  int _interStateId = -1)
        {
            // The state must be added first. A missing id gives null from the Hashtable, and the
            // next line then throws.
            var state = (FSMState)m_states[_id];
            // The default _interStateId of -1 equals STATE_UNDEFINED, which makes the transition
            // go straight to the target.
            var trans = new FSMTransition { TransDelegate = _transitionDelegate, TargetState = _targetStateId, InterState = _interStateId };
            state.AddTransition(trans);
        }

        /// <summary>
        /// This returns the current state id
        /// </summary>
        public int GetState()
        {
            return m_currentState;
        }

        /// <summary>
        /// This returns the current state's name
        /// </summary>
        public string GetStateName()
        {
            return ((FSMState)m_states[m_currentState]).Name;
        }


        /// <summary>
        /// Get last state id
        /// </summary>
        public int GetLastState()
        {
            return m_lastState;
        }

        /// <summary>
        /// Get next state id
        /// </summary>
        public int GetNextState()
        {
            // When LAST_STATE is pending, this reports the stack entry that popping would return to
            // instead of the marker, or the current state when there is none.
            if (m_nextState != LAST_STATE)
                return m_nextState;
            int ownEntry = m_stateStack.Count > 0 && ((FSMState)m_states[m_currentState]).Stack ? 1 : 0;
            return m_stateStack.Count > ownEntry ? (int)m_stateStack[ownEntry] : m_currentState;
        }

        /// <summary>
        /// scans all FSM states and returns all states that can enter the given state
        /// </summary>
        public List<FSMState> GetStatesByTargetState(int _targetStateId)
        {
            var stateList = new List<FSMState>();

            foreach (FSMState s in m_states.Values)
            {
                if (s.HasTransitionTargetState(_targetStateId))
                {
                    stateList.Add(s);
                }
            }

            return stateList;
        }


        /// <summary>
        /// FSM updater
        /// </summary>
        public void Update()
        {
            // m_currentState starts as STATE_UNDEFINED, so nothing runs until SetState has been
            // called once.
            if (m_currentState <= STATE_UNDEFINED)
            {
                Debug.Log("ERROR: No start state set!! Use SetState() to do so!");
                return;
            }

            var state = (FSMState)m_states[m_currentState];

            if (state.Delegate != null)
            {
                // ON_UPDATE runs before transitions are checked, so a state still gets its update
                // on the tick it is left.
                state.Delegate(ON_UPDATE);
            }

            FSMTransition transition = state.DoTransitions();

            if (transition == null)
            {
                return;
            }

            if (transition.InterState == STATE_UNDEFINED)
            {
                SetState(transition.TargetState);
            }
            else
            {
                // The target is parked in m_nextState. The intermediate state moves on later by
                // calling SetState(NEXT_STATE).
                m_nextState = transition.TargetState;
                SetState(transition.InterState);
            }
        }


        /// <summary>
        /// Change the current FSM state
        /// </summary>
        public void SetState(int _newStateId)
        {
            // if transition from intermediate state:
            if (_newStateId == NEXT_STATE)
            {
                // This is resolved before the LAST_STATE check, so a parked LAST_STATE target
                // still goes through the stack. It is cleared once used, so it is taken only once.
                if (m_nextState != STATE_UNDEFINED)
                {
                    _newStateId = m_nextState;
                    m_nextState = STATE_UNDEFINED;
                }
                else
                {
                    Debug.Log("ERROR: next state is not set!");
                    return;
                }
            }

            // if change state to last state
            if (_newStateId == LAST_STATE)
            {
                PopToLastState();
                return;
            }

            // is state delegate set?
            if (_newStateId < 0 || _newStateId >= m_states.Count)
            {
                Debug.Log("This is an invalid state (id: " + _newStateId + ")");
                return;
            }

            NewState = _newStateId;

            // call OnLeave on curr state
            var currState = (FSMState)m_states[m_currentState];

            // On the first SetState, m_currentState is -1, which is not a key. The Hashtable then
            // returns null, so ON_LEAVE is skipped.
            if (currState != null)
            {
                if (currState.Delegate != null)
                {
                    currState.Delegate(ON_LEAVE);
                }

                // store current as last state
                if (currState.Stack)
                {
                    // Non-stacked states are never recorded as the last state, so returning skips
                    // over them.
                    m_lastState = m_currentState;
                }
            }

            // set new state
            m_currentState = _newStateId;

            //enter new state
            var newState = (FSMState)m_states[m_currentState];

            // The name goes into the history before ON_ENTER runs, whether or not the state has a
            // delegate.
            StoreOnEnter(newState.Name);

            if (newState.Delegate != null)
            {
                newState.Delegate(ON_ENTER);

                if (DebugLogStateSwitches)
                {
                    Debug.Log("FSM " + Name + ":" + newState.Name);
                }
            }

            // Pushing happens after ON_ENTER: the state entered is pushed.
            PushState();
        }


        /// <summary>
        /// Add the current state to the state stack
        /// </summary>
        private void PushState()
        {
            // if state is to be stacked.
            var state = (FSMState)m_states[m_currentState];

            if (state == null)
            {
                return;
            }

            // Only entering a stacked state pushes anything.
            if (!state.Stack)
            {
                return;
            }

            // store state:
            if (m_stateStack.Count >= MaxStackSize)
            {
                // The stack is newest-first from index 0. At 16 entries the oldest one, at index
                // 15, is dropped before inserting.
                m_stateStack.RemoveAt(15);
            }

            m_stateStack.Insert(0, m_currentState);
        }

        /// <summary>
        /// set the last state from the state stack
        /// </summary>
        private void PopToLastState()
        {
            // If the current state is stacked, entering it pushed an entry on top, which is no
            // state to return to. With nothing below it the call is logged and the state stays
            // unchanged; otherwise that entry is discarded first.
            int ownEntry = m_stateStack.Count > 0 && ((FSMState)m_states[m_currentState]).Stack ? 1 : 0;
            if (m_stateStack.Count <= ownEntry)
            {
                Debug.Log("The state stack is empty. Cannot go back to any state");
                return;
            }

            m_stateStack.RemoveRange(0, ownEntry);

            // get top most entry:
            var lastState = (int)m_stateStack[0];

            // remove entry
            m_stateStack.RemoveAt(0);

            // set new state
            SetState(lastState);
        }

    }
}
