/*
 * Holds the game's registered stats and achievements in local arrays, fills them from Steam's
 * stored values, and writes every stat back whenever one stat or achievement changes.
 * InitalizeStatsAndAchievements must run first: it keeps the arrays and counts, and marks the
 * class usable only if the stats request succeeds.
 */
using UnityEngine;
using Steamworks;

public struct Stat
{
	/// <summary>
	/// SetStat matches entries by ID; statType picks whether iValue or fValue is read and written.
	/// </summary>
	public int ID;
	public StatType statType;
	public string statName;
	public int iValue;
	public float fValue;
	public float avgNumerator;
	public float avgDenominator;

	public Stat(int id, StatType type, string name)
	{
		ID = id;
		statType = type;
		statName = name;
		iValue = 0;
		fValue = 0.0f;
		avgNumerator = 0.0f;
		avgDenominator = 0.0f;

	}
}

public struct Achievement
{
	public string name;
	public string description;
	public bool achieved;
	public int iconImage;

	public Achievement(string newName)
	{
		name = newName;
		description = string.Empty;
		achieved = false;
		iconImage = 0;
	}
}

/// <summary>
/// Keeps the registered stats and achievements, read from Steam at Init. Until Init, stats stays
/// null and numStats 0, so SetStat loops never run and nothing is stored.
/// </summary>
public static class SteamStatsAndAchievements
{
	//Variables
	static int appID;
	static Stat[] stats;
	static int numStats = 0;
	static Achievement[] achievements;
	static int numAchievements = 0;
	static bool initalized = false;

	public static void InitalizeStatsAndAchievements(Stat[] newStats, int NumStats, Achievement[] newAchievements, int NumAchievements)
	{
		stats = newStats;
		// Every loop is bounded by these counts rather than by the arrays' lengths, so each count
		// must not exceed its array's length.
		numStats = NumStats;
		achievements = newAchievements;
		numAchievements = NumAchievements;
		initalized = RequestStats();
	}
	//Stats
	public static bool RequestStats()
	{
		if(!SteamUserStats.RequestCurrentStats())
		{
			return false;
		}

		// Reads the stored values into the registered stats and achievements.
		for(int i = 0; i < numStats; i++)
		{
			// Any type other than INT is read as a float.
			if(stats[i].statType == StatType.INT)
			{
				SteamUserStats.GetStat(stats[i].statName, out stats[i].iValue);
			}
			else
			{
				SteamUserStats.GetStat(stats[i].statName, out stats[i].fValue);
			}
		}
		for(int i = 0; i < numAchievements; i++)
		{
			SteamUserStats.GetAchievement(achievements[i].name, out achievements[i].achieved);
		}
		return true;
	}
	public static void SetStat(int id, int value)
	{
		// Every entry with a matching ID is updated; an unknown ID changes nothing, yet all stats
		// are still written.
		for(int i = 0; i < numStats; i++)
		{
			if(id == stats[i].ID)
			{
				stats[i].iValue = value;
			}
		}

		StoreStats();
	}
	public static void SetStat(int id, float value)
	{
		for(int i = 0; i < numStats; i++)
		{
			if(id == stats[i].ID)
			{
				stats[i].fValue = value;
			}
		}

		StoreStats();
	}
	public static bool StoreStats()
	{
		if(!initalized)
		{
			return false;
		}

		for(int i = 0; i < numStats; i++)
		{
			if(stats[i].statType == StatType.INT)
			{
				SteamUserStats.SetStat(stats[i].statName, stats[i].iValue);
			}
			else
			{
				SteamUserStats.SetStat(stats[i].statName, stats[i].fValue);
			}
		}
		return SteamUserStats.StoreStats();
	}

	//Achievements
	public static bool CheckAchievement(string ID)
	{
		// Reads only the local flag, as of the last RequestStats or SetAchievement.
		for(int i = 0; i < numAchievements; i++)
		{
			if(ID == achievements[i].name)
			{
				return achievements[i].achieved;
			}
		}
		return false;
	}
	public static bool SetAchievement(string ID)
	{
		for(int i = 0; i < numAchievements; i++)
		{
			// Setting an achievement also pushes every stat through StoreStats and returns its
			// result; false if not initialized or the name is unknown.
			if(initalized && ID == achievements[i].name)
			{
				SteamUserStats.SetAchievement(ID);
				achievements[i].achieved = true;
				return StoreStats();
			}
		}
		return false;
	}
}
