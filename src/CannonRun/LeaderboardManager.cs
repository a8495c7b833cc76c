/*
 * Singleton front for leaderboard calls that skips showing and submitting when the device reports
 * no network reachability, and otherwise hands both to a Google Play implementation created in
 * Awake. Calls therefore have to come after Awake has run, since the interface field is assigned
 * only there.
 */
using UnityEngine;
using CannonRun;

namespace CannonRun
{
public class LeaderboardManager : Singleton<LeaderboardManager>
{
	public const string 		LEADERBOARD_METERS_NAME			= "leaderboard_meter_record";
	public const string 		LEADERBOARD_METERS_ID			= "LEADERBOARD_METERS_ID_PLACEHOLDER";
	public const string 		LEADERBOARD_METERS1_X_ID		= "LEADERBOARD_METERS1_X_ID_PLACEHOLDER";
	public const string 		LEADERBOARD_JUICE_NAME			= "leaderboard_collected_juice_record";
	public const string 		LEADERBOARD_JUICE_ID			= "LEADERBOARD_JUICE_ID_PLACEHOLDER";
	public const string 		LEADERBOARD_ADS_NAME			= "leaderboard_ads_watched";
	public const string         LEADERBOARD_ADS_ID              = "LEADERBOARD_ADS_ID_PLACEHOLDER";

	public void SubmitScoreToLeaderboard(string _id, int _score)
	{
		if (Application.internetReachability==NetworkReachability.NotReachable)
		{
			return;
		}

		m_leaderboardInterface.SubmitScoreToLeaderboard(_id, _score);
	}

	public void ShowLeaderboards()
	{
		if (Application.internetReachability==NetworkReachability.NotReachable)
		{
			return;
		}

		m_leaderboardInterface.ShowLeaderboards();
	}
	ILeaderboards		m_leaderboardInterface;
	void Awake()
	{
		// AddComponent attaches the implementation to this same GameObject, so it lives and is
		// destroyed together with the manager.
		m_leaderboardInterface = gameObject.AddComponent<GooglePlayLeaderboards>();
	}
}
}
