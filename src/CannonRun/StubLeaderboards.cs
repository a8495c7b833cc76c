/*
 * Two empty private leaderboard methods; nothing in this class does work.
 */
namespace CannonRun
{
    public class StubLeaderboards
    {
        private void ShowLeaderboards()
        {
        }

        private void SubmitScoreToLeaderBoard(int _id)
        {
        }
    }
}
