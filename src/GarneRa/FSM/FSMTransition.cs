/*
 * Describes one transition: a condition delegate, its target state, and an optional intermediate
 * state (-1 for none).
 */
namespace GarneRa.FSM
{
    public class FSMTransition
    {
        public delegate bool TransitionDelegate();

        public FSMTransition()
        {
        }

        public TransitionDelegate TransDelegate { get; set; }
        public int TargetState { get; set; }
        public int InterState { get; set; }
    }
}
