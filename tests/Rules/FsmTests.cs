/*
 * Exercises GarneRa.FSM directly with four states. Each state's callback appends its name plus an
 * event code to m_events, so the joined events show the order of enter, update and leave calls.
 * Every test gets a fresh FSM from the constructor, where states 0 to 2 are stacked and state 3 is
 * not; the LAST_STATE test depends on this. The tests cover transition order, an intermediate
 * state whose target is parked for NEXT_STATE, ignored ids, and the static history of entered
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneRa.FSM;
using Xunit;

namespace CannonRun.Tests.Rules
{
    /// <summary>Job 21: GarneRa.FSM with states A, B, C (stacked) and D (not stacked).</summary>
    public class FsmTests
    {
        private readonly List<string> m_events = new List<string>();
        private readonly FSM m_fsm = new FSM("test");

        public FsmTests()
        {
            string[] names = { "A", "B", "C", "D" };
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                // Events read as name + code: 0 update, 1 enter, 2 leave.
                m_fsm.AddState(i, _event => m_events.Add(name + _event), name, i < 3);
            }
        }

        [Fact]
        public void UpdateRunsTheStateThenTakesTheFirstPassingTransition()
        {
            m_fsm.AddTransition(0, () => false, 2);
            m_fsm.AddTransition(0, FSM.TransitionAlwaysTrue, 1);
            // This condition throws if it is ever evaluated, which proves no transition is checked
            // after the first one that passes.
            m_fsm.AddTransition(0, () => throw new InvalidOperationException("checked after a passing one"), 2);
            m_fsm.Update();
            // Update before any SetState runs no state and takes no transition.
            Assert.Empty(m_events);

            m_fsm.SetState(0);
            m_fsm.Update();
            m_fsm.Update();

            // Trace: SetState(0) enters A (A1); the first Update runs A (A0), then the always-true
            // transition leaves A (A2) and enters B (B1); the second Update runs B (B0), which has
            // no transitions.
            Assert.Equal("A1 A0 A2 B1 B0", string.Join(" ", m_events));
            Assert.Equal("B", m_fsm.GetStateName());
            Assert.Equal(0, m_fsm.GetLastState());
            // Lists the states with a transition targeting B, and only A has one.
            Assert.Equal(new[] { "A" }, m_fsm.GetStatesByTargetState(1).Select(_s => _s.Name));
        }

        [Fact]
        public void IntermediateStateHoldsTheTargetUntilNextState()
        {
            // The fourth argument, 1, is the intermediate state: the transition enters B and parks
            // C as the next state.
            m_fsm.AddTransition(0, FSM.TransitionAlwaysTrue, 2, 1);
            m_fsm.SetState(0);
            m_fsm.Update();

            Assert.Equal(1, m_fsm.GetState());
            Assert.Equal(2, m_fsm.GetNextState());
            m_fsm.SetState(FSM.NEXT_STATE);
            Assert.Equal(2, m_fsm.GetState());
            Assert.Equal(1, m_fsm.GetLastState());
            // The parked target is used once.
            m_fsm.SetState(FSM.NEXT_STATE);
            Assert.Equal(2, m_fsm.GetState());
            Assert.Empty(m_fsm.GetStatesByTargetState(1));
        }

        [Fact]
        public void SetStateIgnoresIdsOutsideTheStates()
        {
            m_fsm.SetState(1);
            m_events.Clear();

            // 4 is past the last state id and STATE_UNDEFINED is no state; neither leaves B or
            // fires any event.
            foreach (int id in new[] { 4, FSM.STATE_UNDEFINED })
            {
                m_fsm.SetState(id);
            }

            Assert.Equal(1, m_fsm.GetState());
            Assert.Empty(m_events);
        }

        [Fact]
        public void NextStateWithoutAParkedTargetIsIgnored()
        {
            m_fsm.SetState(1);
            m_fsm.SetState(FSM.NEXT_STATE);
            Assert.Equal(1, m_fsm.GetState());
        }

        [Fact]
        public void LastStateReturnsThroughTheStackSkippingUnstackedStates()
        {
            m_fsm.SetState(0);
            m_fsm.SetState(1);
            // D is entered but not stacked, so LAST_STATE from D goes back to B and then to A.
            m_fsm.SetState(3);

            m_fsm.SetState(FSM.LAST_STATE);
            Assert.Equal(1, m_fsm.GetState());
            m_fsm.SetState(FSM.LAST_STATE);
            Assert.Equal(0, m_fsm.GetState());
            // Nothing left to return to, however often it is asked.
            m_fsm.SetState(FSM.LAST_STATE);
            m_fsm.SetState(FSM.LAST_STATE);
            Assert.Equal(0, m_fsm.GetState());
        }

        [Fact]
        public void StateHistoryKeepsTheLastTwentyEnteredNames()
        {
            var fsm = new FSM();
            for (int i = 0; i < 25; i++)
            {
                fsm.AddState(i, null, "S" + i);
            }
            for (int i = 0; i < 25; i++)
            {
                fsm.SetState(i);
            }

            // The history is static, but 25 entries are more than the 20 kept, so names logged
            // earlier by other FSMs are pushed out.
            string[] history = FSM.GetStateHistory().Split('\n', StringSplitOptions.RemoveEmptyEntries);

            // Both sides are sorted, so the check covers which names remain but not their order.
            Assert.Equal(Enumerable.Range(5, 20).Select(_i => "S" + _i).OrderBy(_s => _s), history.OrderBy(_s => _s));
        }
    }
}
