// Types for the global variables of the game

public enum StatType { INT, FLOAT, AVGRATE };

/// <summary>
/// UIScript shows the survive countdown only for Survive.
/// </summary>
public enum MissionType { Goal, Collect, Survive, Checkpoint };

public enum MenuState { Active, Inactive, FadingIn, FadingOut };
