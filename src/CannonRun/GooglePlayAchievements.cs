/*
 * Implements IAchievements on Google Play Games through Unity's Social API and PlayGamesPlatform.
 * Every call returns at once unless the local user is authenticated, and service results are
 * ignored. Incremental progress is tracked in AchievementData.CurrentSteps, which the load
 * callback seeds from the service.
 */
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace CannonRun
{
	public class GooglePlayAchievements : MonoBehaviour, IAchievements
	{
		public bool AchievementsLoaded { get; set; }
		/// <summary>
		/// Set by AchievementManager.LoadAchievements; its entries are the same objects as in
		/// AllAchievements.
		/// </summary>
		public List<AchievementData> AchievementList { get; set; }

		//--------------------------------------------------------------------------------------------------

		public void ShowAchievements()
		{
			if(!Social.localUser.authenticated)return;
			Social.ShowAchievementsUI();
		}

		//--------------------------------------------------------------------------------------------------

		public void UnlockAchievement(string _id)
		{
			if(!Social.localUser.authenticated)return;
			// Reporting 100 percent unlocks the achievement.
			Social.ReportProgress(_id, 100.0d,  _success => {return;});
		}

		//--------------------------------------------------------------------------------------------------

		public void IncrementAchievement(string _id, int _step)
		{
			if(!Social.localUser.authenticated)return;
			foreach(var achievement in AchievementList)
			{
				// _step is the target total, not a delta, so only the difference is sent. Example:
				// CurrentSteps 3 and _step 5 sends 2 and stores 5, while _step 2 sends nothing.
				if(achievement.Id != _id || achievement.CurrentSteps >= _step)continue;
				PlayGamesPlatform.Instance.IncrementAchievement(_id, _step - achievement.CurrentSteps, _success => {return;});
				achievement.CurrentSteps = _step;
			}
		}

		//--------------------------------------------------------------------------------------------------

		public void RevealAchievement(string _id)
		{
			if(!Social.localUser.authenticated)return;
			// Reporting 0 percent reveals a hidden achievement without adding progress.
			Social.ReportProgress(_id, 0.0d,  _success => {return;});
		}

		//--------------------------------------------------------------------------------------------------
		public void ResetAchievement(string _id)
		{

		}

		public void LoadAllAchievementsFromService()
		{
			if(!Social.localUser.authenticated)return;
			PlayGamesPlatform.Instance.LoadAchievements(OnAchievementsLoadedFromGP);
		}

		//--------------------------------------------------------------------------------------------------
		private void OnAchievementsLoadedFromGP(IAchievement[] _achievements)
		{
			// A null array leaves AchievementsLoaded false, so unlocks and increments keep being
			// refused.
			AchievementsLoaded = _achievements != null;
			if(_achievements == null)return;
			foreach(var achievement in _achievements)
			{
				foreach(var savedAchievement in AchievementList)
				{
					if(savedAchievement.Id == achievement.id)
					{
						// Converts percent back to steps, truncating: 50 percent of a
						// TriggerValue1 of 10 gives 5, and 33.3 percent gives 3. Only ids still in
						// the candidate list are updated.
						savedAchievement.CurrentSteps = (int)(achievement.percentCompleted / 100.0d * savedAchievement.TriggerValue1);
					}
				}
			}
		}
	}
}
