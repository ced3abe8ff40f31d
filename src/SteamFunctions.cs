using UnityEngine;

/// <summary>
/// Every stat, achievement and leaderboard call here does nothing and reports failure, so callers
/// must cope with false, -1 and a null ID.
/// </summary>
public static class SteamFunctions
{
	public static void InitalizeStatsAndAchievements(Stat[] newStats, int NumStats, Achievement[] newAchievements, int NumAchievements)
	{
		SteamStatsAndAchievements.InitalizeStatsAndAchievements(newStats, NumStats, newAchievements, NumAchievements);
	}
	#region STATS

	public static bool GetStat(string pchName, out int pData)
	{
		// -1 with a false return means no stat was read.
		pData = -1;
		return false;
	}


	public static bool ResetAllStats(bool achievements)
	{
		return false;
	}

	#endregion


	#region Achievements

	public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
	{
		return false;
	}

	#endregion

	#region Leaderboards
	
	public static bool DownloadScoresGlobalAround()
	{
		return false;
	}

	public static bool DownloadScoresGlobal()
	{


		return false;
	}

	public static bool DownloadScoresFriend()
	{

		return false;
	}
	public static string GetSteamID()
	{
		return null;
	}

	#endregion

	#region Rewards
	public static void GetUserScore()
	{
	}
	#endregion
	#region Leaderboards
	public static void FindLeaderboard(string stage, string mission, string difficulty)
	{
	}
	public static void UploadScore(int score)
	{
	}
	#endregion
	#region DLC
	public static bool CheckStageDLC()
	{
		return false;
	}
	#endregion
}
