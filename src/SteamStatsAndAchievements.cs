using UnityEngine;

public struct Stat
{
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
/// Init does nothing, so stats stays null and numStats 0; SetStat loops never run and no stat is
/// saved.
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
	}
	//Stats
	public static bool RequestStats()
	{
		return false;
	}
	public static void SetStat(int id, int value)
	{
		for(int i = 0; i < numStats; i++)
		{
			// IDs are not required to be unique; every stat with a matching ID is updated.
			if(id == stats[i].ID)
			{
				stats[i].iValue = value;
			}
		}

		// Stores after every single change, even when no ID matched.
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
		return false;
	}

	//Achievements
	public static bool CheckAchievement(string ID)
	{
		return false;
	}
	public static bool SetAchievement(string ID)
	{
		return false;
	}
}
