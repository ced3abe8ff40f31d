// Types for the global variables of the game

public enum StatType { INT, FLOAT, AVGRATE };

/// <summary>
/// The ids of the stats GameStartScript registers.
/// </summary>
public enum StatsID { SCORE = 2, TOTAL_LEVELS = 3, PARTS_AVAILABLE = 4, SCRAP = 5 };

/// <summary>
/// UIScript shows the survive countdown only for Survive.
/// </summary>
public enum MissionType { Goal, Collect, Survive, Checkpoint };

public enum MenuState { Active, Inactive, FadingIn, FadingOut };
