/*
 * Forwards leaderboard display and score reports to Unity's Social API, doing nothing while the
 * local user is not signed in; the report's result is not acted on.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace CannonRun
{
	public class GooglePlayLeaderboards : MonoBehaviour, ILeaderboards
	{
		static System.Action<bool> uh;
		public void ShowLeaderboards()
		{
			if (!Social.localUser.authenticated)
			{
				return;
			}
			
			Social.ShowLeaderboardUI();
		}

		public void SubmitScoreToLeaderboard(string _id, int _score)
		{
			if (!Social.localUser.authenticated)
			{
				return;
			}


			Social.ReportScore(_score, _id, _success =>
			{
			});
		}
	}
}
