/*
 * Loads achievement definitions from a semicolon-separated text resource, keeps them as
 * candidates, and decides each frame whether the player has reached one. AchievementData turns one
 * row into typed fields. AchievementManager builds two lists from the same row objects:
 * AllAchievements keeps every definition, while the interface's AchievementList holds only those
 * still to be earned and shrinks as achievements are unlocked or found in the player's saved
 * record. Service calls go through the IAchievements component created in Awake, and unlocking or
 * incrementing waits until the service has reported its achievements as loaded.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GarneRa.FSM;
using UnityEngine;

namespace CannonRun
{
	/// <summary>
	/// One achievement definition. ParseData fills every field except CurrentSteps, which the
	/// service component sets from reported progress.
	/// </summary>
	public class AchievementData
	{
		/// <summary>
		/// These are column positions within a row after it is split on ';', so a row needs at
		/// least ten fields or ParseData throws IndexOutOfRangeException.
		/// </summary>
		private const int DATA_ACHIEVEMENT_ID = 0;
		private const int DATA_ACHIEVEMENT_NAME = 1;
		private const int DATA_ACHIEVEMENT_TRIGGER_STATE = 2;
		private const int DATA_ACHIEVEMENT_TRIGGER1 = 3;
		private const int DATA_ACHIEVEMENT_TRIGGER_VALUE1 = 4;
		private const int DATA_ACHIEVEMENT_TRIGGER2 = 5;
		private const int DATA_ACHIEVEMENT_TRIGGER_VALUE2 = 6;
		private const int DATA_ACHIEVEMENT_VISIBLE = 7;
		private const int DATA_ACHIEVEMENT_INCREMENTAL = 8;
		private const int DATA_ACHIEVEMENT_DESCRIPTION = 9;

		//--------------------------------------------------------------------------------------------------

		public string Id { get; private set; }

		public string Name { get; private set; }

		public string State { get; private set; }

		public string Trigger1 { get; private set; }

		public int TriggerValue1 { get; private set; }

		public string Trigger2 { get; private set; }

		public int TriggerValue2 { get; private set; }

		public bool Visible { get; private set; }

		public bool Incremental { get; private set; }

		public string Description { get; private set; }

		public int CurrentSteps { get; set; }

		//--------------------------------------------------------------------------------------------------

		public void ParseData(string[] _achievementData)
		{
			// Every field is trimmed, which also strips the trailing '\r' that a CRLF line leaves
			// on the last column.
			Id = _achievementData[DATA_ACHIEVEMENT_ID].Trim();
			Name = _achievementData[DATA_ACHIEVEMENT_NAME].Trim();
			State = _achievementData[DATA_ACHIEVEMENT_TRIGGER_STATE].Trim();
			Trigger1 = _achievementData[DATA_ACHIEVEMENT_TRIGGER1].Trim();
			// int.Parse throws FormatException on a non-integer field, which aborts
			// LoadAchievements for all following rows as well.
			TriggerValue1 = int.Parse(_achievementData[DATA_ACHIEVEMENT_TRIGGER_VALUE1].Trim());
			Trigger2 = _achievementData[DATA_ACHIEVEMENT_TRIGGER2].Trim();
			TriggerValue2 = int.Parse(_achievementData[DATA_ACHIEVEMENT_TRIGGER_VALUE2].Trim());
			// A flag column counts as true for any positive integer, so "1" gives true and "0" or
			// "-1" gives false.
			Visible = int.Parse(_achievementData[DATA_ACHIEVEMENT_VISIBLE].Trim()) > 0;
			Incremental = int.Parse(_achievementData[DATA_ACHIEVEMENT_INCREMENTAL].Trim()) > 0;
			Description = _achievementData[DATA_ACHIEVEMENT_DESCRIPTION].Trim();
		}
	}

	//--------------------------------------------------------------------------------------------------

	public class AchievementManager : Singleton<AchievementManager>
	{
		/// <summary>
		/// Created in Awake before LoadAchievements runs, because LoadAchievements assigns the
		/// candidate list on it.
		/// </summary>
		private IAchievements m_achievementsInterface;

		//--------------------------------------------------------------------------------------------------

		public List<AchievementData> AllAchievements { get; private set; }

		//--------------------------------------------------------------------------------------------------

		public List<AchievementData> GetAchievementList()
		{
			// Returns the live candidate list itself, so a caller that changes it changes what
			// CheckForAchievements sees.
			return m_achievementsInterface.AchievementList;
		}

		//--------------------------------------------------------------------------------------------------

		public void RemoveSavedAchievements()
		{
			// Removes from the candidates every id the player already earned, so achievements
			// unlocked in earlier sessions are not checked or reported again. Each saved id
			// removes at most one matching entry.
			var triggered = Game.Instance.Player.PersistentData.Achievements;
			foreach(string t in triggered)
			{
				var idIgnore = false;
				for(var j = 0; !idIgnore && j < m_achievementsInterface.AchievementList.Count; j++)
				{
					var achievement = m_achievementsInterface.AchievementList[j];
					if(achievement.Id != t)
					{
						continue;
					}
					// Setting the flag ends the inner loop right after the removal, so the indices
					// shifted by Remove are never visited.
					idIgnore = true;
					m_achievementsInterface.AchievementList.Remove(achievement);
				}
			}
		}

		//--------------------------------------------------------------------------------------------------

		public void RemoveAchievementTrigger(string _id)
		{
			foreach(AchievementData t in m_achievementsInterface.AchievementList)
			{
				if(t.Id != _id)
				{
					continue;
				}
				// Removing from the list being enumerated invalidates the foreach enumerator. The
				// break leaves before the enumerator is advanced, which would otherwise throw
				// InvalidOperationException.
				m_achievementsInterface.AchievementList.Remove(t);
				break;
			}
		}

		//--------------------------------------------------------------------------------------------------

		public AchievementData CheckForAchievements()
		{
			// Returns the first candidate whose State equals the FSM's current state name and
			// whose first trigger is met, or null. Trigger1 names a counter that is compared with
			// TriggerValue1 using >=. Example: Trigger1 "Hearts" with TriggerValue1 100 matches
			// once HeartsCollected reaches 100.
			var fsm = Game.Instance.GameFsm;
			var player = Game.Instance.Player;
			var currentState = fsm.GetStateName();
			var found = false;
			foreach(AchievementData t in m_achievementsInterface.AchievementList)
			{
				if(t.State != currentState)
				{
					continue;
				}

				// A Trigger1 not listed here leaves found false, so that row is never returned.
				// Found is only true just before the return, so it never carries over to the next
				// row.
				switch(t.Trigger1)
				{
					//persistent data
					case "Hearts":
						found = player.PersistentData.HeartsCollected >= t.TriggerValue1;
						break;

					//achievement manager
					case "Meters":
						found = player.MaxHeight >= t.TriggerValue1;
						break;

					case "Pickup":
						found = player.PickupsUnlocked >= t.TriggerValue1;
						break;

					case "BonusPickup":
						found = player.PersistentData.SuperFruits >= t.TriggerValue1;
						break;

					case "AdsWatched":
						found = player.PersistentData.AdsWatched >= t.TriggerValue1;
						break;
				}

				if(!found)
				{
					continue;
				}
				return t;
			}
			return null;
		}

		//--------------------------------------------------------------------------------------------------

		public void ShowAchievements()
		{
			// When there is no network the call is dropped, not queued.
			if(Application.internetReachability == NetworkReachability.NotReachable)return;
			m_achievementsInterface.ShowAchievements();
		}
	
		//--------------------------------------------------------------------------------------------------

		public void LoadAllAchievementsFromService()
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)return;
			// Cleared before loading so that Unlock and Increment are refused until the service
			// callback sets it again.
			m_achievementsInterface.AchievementsLoaded = false;
			m_achievementsInterface.LoadAllAchievementsFromService();
		}

		//--------------------------------------------------------------------------------------------------

		public void UnlockAchievement(string _id)
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)return;
			// When offline or not yet loaded, nothing changes locally either, so the achievement
			// stays a candidate and CheckForAchievements can return it again next frame.
			if(!m_achievementsInterface.AchievementsLoaded)
			{
				return;
			}
			// The order matters: report to the service, drop the achievement from the candidates
			// so it is not found again, then record the id in persistent data so
			// RemoveSavedAchievements filters it out on later loads.
			m_achievementsInterface.UnlockAchievement(_id);
			RemoveAchievementTrigger(_id);
			Game.Instance.Player.PersistentData.AddAchievementTriggered(_id);
		}

		//--------------------------------------------------------------------------------------------------

		public void IncrementAchievement(string _id, int _step)
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				return;
			}
			// Incrementing relies on CurrentSteps having been filled from the service, so it waits
			// for the load to finish.
			if(!m_achievementsInterface.AchievementsLoaded)
			{
				return;
			}
			m_achievementsInterface.IncrementAchievement(_id, _step);
		}

		//--------------------------------------------------------------------------------------------------

		public void RevealAchievement(string _id)
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				return;
			}
			m_achievementsInterface.RevealAchievement(_id);
		}

		//--------------------------------------------------------------------------------------------------

		public void ResetAchievement(string _id)
		{
			// Unlike the other service calls, this one has no reachability check.
			m_achievementsInterface.ResetAchievement(_id);
		}


		//--------------------------------------------------------------------------------------------------

		public void LoadAchievements()
		{
			// Both lists are replaced, so calling this again restores every candidate, including
			// ones already removed.
			m_achievementsInterface.AchievementList = new List<AchievementData>();
			AllAchievements = new List<AchievementData>();

			var file = Resources.Load<TextAsset>("Data/AchievementData");
			var data = file.text.Split('\n');
			foreach(var line in data)
			{
				var lineClean = line.Replace("\t", string.Empty);
				var p = lineClean.Split(';');
				// Blank lines are skipped through the first-field test, including a lone "\r" left
				// by CRLF files.
				if(p[0] == string.Empty || p[0] == "\r")
				{
					continue;
				}
				var achievementData = new AchievementData();
				achievementData.ParseData(p);
				// The same object goes into both lists, so CurrentSteps updates show in both,
				// while removals from the candidate list leave AllAchievements whole.
				m_achievementsInterface.AchievementList.Add(achievementData);
				AllAchievements.Add(achievementData);
			}
		}

		//--------------------------------------------------------------------------------------------------

		private void Awake()
		{
			m_achievementsInterface = gameObject.AddComponent<GooglePlayAchievements>();
			LoadAchievements();
		}
	}
}
