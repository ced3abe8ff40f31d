using UnityEngine;
using Steamworks;

/// <summary>
/// Stat, achievement, leaderboard and DLC calls to Steam. A call that fails reports false, and a
/// stat that is not read gives -1.
/// </summary>
public static class SteamFunctions
{
	// The stage DLC's app id on the store; the stand-in owns no DLC whatever the id.
	static AppId_t stageDLC = new AppId_t(0);

	// The leaderboard of this run, set once FindLeaderboard's result comes back.
	static SteamLeaderboard_t leaderboard;
	static bool foundLeaderboard = false;
	static CallResult<LeaderboardFindResult_t> findResult = CallResult<LeaderboardFindResult_t>.Create(OnFindLeaderboard);
	static CallResult<LeaderboardScoresDownloaded_t> personalResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnPersonalScore);
	static CallResult<LeaderboardScoresDownloaded_t> topResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnTopScore);
	static CallResult<LeaderboardScoresDownloaded_t> downloadResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnScoresDownloaded);

	// The entries of the last download (global, around the player or friends).
	public static LeaderboardEntry_t[] entries = new LeaderboardEntry_t[0];

	public static void InitalizeStatsAndAchievements(Stat[] newStats, int NumStats, Achievement[] newAchievements, int NumAchievements)
	{
		SteamStatsAndAchievements.InitalizeStatsAndAchievements(newStats, NumStats, newAchievements, NumAchievements);
	}
	#region STATS

	public static bool GetStat(string pchName, out int pData)
	{
		// -1 with a false return means no stat was read.
		pData = -1;
		int data;
		if(SteamUserStats.GetStat(pchName, out data))
		{
			pData = data;
			return true;
		}
		return false;
	}


	public static bool ResetAllStats(bool achievements)
	{
		// The registered stats and achievements are read again after the reset.
		return SteamUserStats.ResetAllStats(achievements) && SteamStatsAndAchievements.RequestStats();
	}

	#endregion


	#region Achievements

	public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
	{
		return SteamUserStats.IndicateAchievementProgress(pchName, nCurProgress, nMaxProgress);
	}

	#endregion

	#region Leaderboards
	
	public static bool DownloadScoresGlobalAround()
	{
		return DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -4, 5);
	}

	public static bool DownloadScoresGlobal()
	{
		return DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 10);
	}

	public static bool DownloadScoresFriend()
	{
		return DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, 10);
	}

	// Fails while no leaderboard has been found.
	static bool DownloadScores(ELeaderboardDataRequest request, int start, int end)
	{
		if(!foundLeaderboard)
		{
			return false;
		}
		downloadResult.Set(SteamUserStats.DownloadLeaderboardEntries(leaderboard, request, start, end));
		return true;
	}

	static void OnScoresDownloaded(LeaderboardScoresDownloaded_t result, bool failure)
	{
		entries = new LeaderboardEntry_t[failure ? 0 : result.m_cEntryCount];
		for(int i = 0; i < entries.Length; i++)
		{
			SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, i, out entries[i]);
		}
	}

	public static string GetSteamID()
	{
		return SteamUser.GetSteamID().ToString();
	}

	#endregion

	#region Rewards
	// Reads the player's own entry into personalScore and the top entry into topScore.
	public static void GetUserScore()
	{
		if(!foundLeaderboard)
		{
			return;
		}
		personalResult.Set(SteamUserStats.DownloadLeaderboardEntries(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0));
		topResult.Set(SteamUserStats.DownloadLeaderboardEntries(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 1));
	}

	static void OnPersonalScore(LeaderboardScoresDownloaded_t result, bool failure)
	{
		LeaderboardEntry_t entry;
		if(!failure && ApplicationManager.player != null && SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, 0, out entry))
		{
			ApplicationManager.player.personalScore = entry.m_nScore;
		}
	}

	static void OnTopScore(LeaderboardScoresDownloaded_t result, bool failure)
	{
		LeaderboardEntry_t entry;
		if(!failure && ApplicationManager.player != null && SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, 0, out entry))
		{
			ApplicationManager.player.topScore = entry.m_nScore;
		}
	}
	#endregion
	#region Leaderboards
	// Finds STAGE_<stage>_<mission>_<difficulty>; the player's scores are read once it is found.
	public static void FindLeaderboard(string stage, string mission, string difficulty)
	{
		foundLeaderboard = false;
		findResult.Set(SteamUserStats.FindLeaderboard("STAGE_" + stage + "_" + mission + "_" + difficulty));
	}

	static void OnFindLeaderboard(LeaderboardFindResult_t result, bool failure)
	{
		if(failure || result.m_bLeaderboardFound == 0)
		{
			Debug.Log("Could not find leaderboard");
			return;
		}
		leaderboard = result.m_hSteamLeaderboard;
		foundLeaderboard = true;
		GetUserScore();
	}

	// Keeps the better score, unless the player's overrideSteamScore asks to replace the entry.
	public static void UploadScore(int score)
	{
		if(!foundLeaderboard)
		{
			return;
		}
		ELeaderboardUploadScoreMethod method = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
		if(ApplicationManager.player != null && ApplicationManager.player.overrideSteamScore)
		{
			method = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate;
		}
		SteamUserStats.UploadLeaderboardScore(leaderboard, method, score);
	}
	#endregion
	#region DLC
	public static bool CheckStageDLC()
	{
		return ApplicationManager.steamEnabled && SteamApps.BIsDlcInstalled(stageDLC);
	}
	#endregion
}
