/*
 * Chooses the mission for the current scene in Awake and sets up per-mission state from it. Unless
 * overrideMission is set, it searches every asset in the Missions and DLCMissions resource folders
 * for one whose name matches the "Mission" player preference. It then copies the difficulty,
 * converts the integer mission type to MissionType, shows the goal gate only for Goal missions and
 * zeroes the progress values.
 */
using UnityEngine;
using System.Linq;

public class MissionManager : MonoBehaviour {
    
    //Reference to current difficulty
    [HideInInspector]
    public int difficulty;

    //Current mission type
    [Tooltip("If true, the mission type will not be loaded in, and will remain as whatever missionType is set to")]
    public bool overrideMission;
    [Tooltip("The type of mission that is currently being played, if overrideMission is set to false this will be set to the mission type that was selected from the menu")]
    public MissionType missionType;

    //In collect missions, number of collectables the player has
    [HideInInspector]
    public int collectablesCurrent;

    //In checkpoint missiong number of checkpoints the player has passed
    [HideInInspector]
    public int checkpointsCurrent;

    //Mission specific variables
    [HideInInspector]
    [Tooltip("The gate object that ends the game if the player passes through it during a gate mission")]
    public GameObject gate;

    [HideInInspector]
    [Tooltip("How far the goal is from the starting point on easy")]
    public float gateDistanceEasy;

    [HideInInspector]
    [Tooltip("How far the goal is from the starting point on medium")]
    public float gateDistanceMedium;

    [HideInInspector]
    [Tooltip("How far the goal is from the starting point on hard")]
    public float gateDistanceHard;

    [HideInInspector]
    public float survivetimer;

    /// <summary>
    /// When overrideMission is false, a search result with a matching name replaces this; if none
    /// matches, the serialized value is kept.
    /// </summary>
    [Tooltip("If overrideMission is set to true, this is the mission that will be loaded")]
    public Mission mission;

    // Use this for initialization
    void Awake ()
    {
        if (!overrideMission)
        {
            var tempMissions = Resources.LoadAll("Missions").Concat(Resources.LoadAll("DLCMissions")).ToList();
            // Every match is assigned, so if both folders hold an asset with that name, the last
            // one in the combined list, the DLC one, wins.
            foreach (var mission in tempMissions)
            {
                if (mission.name == PlayerPrefs.GetString("Mission"))
                {
                    this.mission = (Mission)mission;
                }
            }
        }

        if (mission == null)
        {
            Debug.LogError("MissionManager could not find a mission with the name " + PlayerPrefs.GetString("Mission"));
            return;
        }

        difficulty = mission.difficulty;

        // 0 becomes Goal, 1 Collect and 2 Survive; every other value, including 3 and any negative
        // number, becomes Checkpoint, and only values above 3 are logged.
        if (mission.missionType == 0)
        {
            missionType = MissionType.Goal;
        }
        else if (mission.missionType == 1)
        {
            missionType = MissionType.Collect;
        }
        else if (mission.missionType == 2)
        {
            missionType = MissionType.Survive;
        }
        else
        {
            if (mission.missionType > 3)
            {
                Debug.Log("mission.missionType was set to " + mission.missionType + ", this shouldn't happen");
            }
            missionType = MissionType.Checkpoint;
        }
        
        collectablesCurrent = 0;

        // The gate is optional; when it is assigned, it is active only in Goal missions.
        if (gate != null)
        {
            if (missionType != MissionType.Goal)
            {
                gate.SetActive(false);
            }
            else
            {
                gate.SetActive(true);
            }
        }

        survivetimer = 0;
    }
}
