/*
 * Defines a mission asset for the bounty board and derives most of its settings from keywords in
 * the asset's own name. SetDefaultValues runs whenever the asset is enabled. It chooses the scene
 * and fuel loss from a level keyword, the difficulty and mission type from further keywords, and
 * fills in difficulty defaults. It then builds the displayed names and description from the
 * results. ResetMission clears the fields first so that all of this is rebuilt from the name
 * alone.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Mission", menuName = "Mission", order = 2)]
[ExecuteInEditMode]
public class Mission : ScriptableObject
{
    [Tooltip("Name of the scene that will be loaded")]
    public string sceneName;
    [Tooltip("Name of the level that is displayed on the bounty board")]
    public string levelName;
    [Tooltip("Description of the level that is displayed on the bounty board")]
    public string levelDescription;

    /// <summary>
    /// 0 is Easy, 1 Normal and 2 Hard; SetDefaultValues keys all of its defaults off this value.
    /// </summary>
    [Tooltip("This missions difficulty")]
    public int difficulty;
    [Tooltip("Name of the difficulty that is displayed on the bounty board")]
    public string difficultyName;

    /// <summary>
    /// 0 is Goal, 1 Collect, 2 Survive and 3 Checkpoint; MissionManager converts it to its
    /// MissionType enum.
    /// </summary>
    [Tooltip("This missions type")]
    public int missionType;
    [Tooltip("Name of the mission that is displayed on the bounty board")]
    public string missionName;
    [Tooltip("After how many seconds does the win bonus start decreasing")]
    public int bonusTimeStart;
    [Tooltip("How many seconds after bonusTimeStart does it take for the win bonus to hit zero")]
    public int bonusTimeDuration;
    [Tooltip("The point value of the win bonus before it starts decreasing")]
    public int bonusTimePoints;
    [Tooltip("How many collectables needed for the collect mission type")]
    public int collectCount;
    [Tooltip("How many checkpoints are needed for the checkpoint missions")]
    public int checkpointCount;
    [Tooltip("How quickly fuel is depleted in checkpoint missions")]
    public int checkpointFuelLoss;

    [Tooltip("How long player needs to survive for a survive mission")]
    public int surviveTime;

    [Tooltip("Description of the mission that is displayed on the bounty board")]
    public string missionDescription;
    [Tooltip("Scrap earned for beating mission")]
    public int reward;

    [Tooltip("Picture of the level that is displayed on the bounty board")]
    public Sprite missionPreview;

    /// <summary>
    /// Runs whenever the asset is loaded or enabled, so the derived fields are refreshed before
    /// anything reads them.
    /// </summary>
    private void OnEnable()
    {
        SetDefaultValues();
    }

    /// <summary>
    /// Keyword tests are case-sensitive Contains checks on the asset name. If a name has no level,
    /// difficulty or type keyword, the serialized value of that setting is kept, and the later
    /// steps work from it.
    /// </summary>
    public void SetDefaultValues()
    {
        //If sceneName is set to one of the normal scene names, then assume its a normal mission
        //If not, it may be a DLC scene, so don't change anything
        if (this.name.Contains("Asteroid"))
        {
            sceneName = "AsteroidField";
            checkpointFuelLoss = 40;
        }
        else if (this.name.Contains("Graveyard"))
        {
            sceneName = "ShipGraveyard";
            checkpointFuelLoss = 30;
        }
        else if (this.name.Contains("Crystal"))
        {
            sceneName = "CrystalCaves";
            checkpointFuelLoss = 40;
        }
        else if (this.name.Contains("Alien"))
        {
            sceneName = "AlienSpace";
            checkpointFuelLoss = 40;
        }

        //DLC level(s)
        if (this.name.Contains("Blockade"))
        {
            // Checked outside the main chain, so a name containing Blockade overrides any earlier
            // level keyword.
            sceneName = "BlockadeRun";
            checkpointFuelLoss = 40;
        }

        if (this.name.Contains("Easy"))
        {
            difficulty = 0;

        }
        else if (this.name.Contains("Normal"))
        {
            difficulty = 1;

        }
        else if (this.name.Contains("Hard"))
        {
            difficulty = 2;

        }

        if (this.name.Contains("Goal"))
        {
            missionType = 0;
        }
        else if (this.name.Contains("Collect"))
        {
            missionType = 1;
        }
        else if (this.name.Contains("Survive"))
        {
            missionType = 2;
        }
        else if (this.name.Contains("Checkpoint"))
        {
            missionType = 3;
        }

        if (difficulty == 0)
        {
            // Easy fills only fields that are still 0, so values set in the inspector are kept.
            difficultyName = "Easy";
            if (reward == 0)
                reward = 50;
            if (collectCount == 0)
                collectCount = 10;
            if (surviveTime == 0)
                surviveTime = 60;
            if (bonusTimeStart == 0)
                bonusTimeStart = 30;
            if (bonusTimeDuration == 0)
                bonusTimeDuration = 150;
            if (bonusTimePoints == 0)
                bonusTimePoints = 5000;
            if (checkpointCount == 0)
                checkpointCount = 10;
        }
        else if (difficulty == 1)
        {
            difficultyName = "Normal";
            // Normal and Hard also replace a value equal to the Easy default, so an asset first
            // filled as Easy is raised after its difficulty changes; reward 50 on Normal becomes
            // 100, while a hand-set 75 stays.
            if (reward == 0 || reward == 50)
                reward = 100;
            if (collectCount == 0 || collectCount == 10)
                collectCount = 15;
            if (surviveTime == 0 || surviveTime == 60)
                surviveTime = 120;
            if (bonusTimeStart == 0 || bonusTimeStart == 30)
                bonusTimeStart = 60;
            if (bonusTimeDuration == 0 || bonusTimeDuration == 150)
                bonusTimeDuration = 240;
            if (bonusTimePoints == 0 || bonusTimePoints == 5000)
                bonusTimePoints = 10000;
            if (checkpointCount == 0 || checkpointCount == 10)
                checkpointCount = 15;
        }
        else if (difficulty == 2)
        {
            difficultyName = "Hard";
            // Hard shares Normal's survive and bonus-time defaults and differs only in reward,
            // collect count and checkpoint count.
            if (reward == 0 || reward == 50)
                reward = 200;
            if (collectCount == 0 || collectCount == 10)
                collectCount = 20;
            if (surviveTime == 0 || surviveTime == 60)
                surviveTime = 120;
            if (bonusTimeStart == 0 || bonusTimeStart == 30)
                bonusTimeStart = 60;
            if (bonusTimeDuration == 0 || bonusTimeDuration == 150)
                bonusTimeDuration = 240;
            if (bonusTimePoints == 0 || bonusTimePoints == 5000)
                bonusTimePoints = 10000;
            if (checkpointCount == 0 || checkpointCount == 10)
                checkpointCount = 20;
        }

        if (missionType == 0)
        {
            // Names and descriptions are always overwritten for types 0–3. This runs after the
            // difficulty defaults, so a Normal Collect asset that started with collectCount 0
            // reads "Collect 15 Containers".
            missionName = "Goal";
            missionDescription = "Get to the Goal";
        }
        else if (missionType == 1)
        {
            missionName = "Collect";
            missionDescription = "Collect " + collectCount + " Containers";
        }
        else if (missionType == 2)
        {
            missionName = "Survive";
            missionDescription = "Survive for " + surviveTime + " Seconds";
        }
        else if (missionType == 3)
        {
            missionName = "Checkpoints";
            missionDescription = "Pass through " + checkpointCount + " checkpoints with limited fuel";
        }

        if (sceneName == "AsteroidField")
        {
            // levelName is filled only when it is empty, so a custom name survives.
            if (levelName == string.Empty)
                levelName = "Asteroid Field";
            if (levelDescription == string.Empty)
                levelDescription = string.Empty;
        }
        else if (sceneName == "ShipGraveyard")
        {
            if (levelName == string.Empty)
                levelName = "Ship Graveyard";
            if (levelDescription == string.Empty)
                levelDescription = string.Empty;
        }
        else if (sceneName == "CrystalCaves")
        {
            if (levelName == string.Empty)
                levelName = "Crystal Caves";
            if (levelDescription == string.Empty)
                levelDescription = string.Empty;
        }
        else if (sceneName == "AlienSpace")
        {
            if (levelName == string.Empty)
                levelName = "Alien Sector";
            if (levelDescription == string.Empty)
                levelDescription = string.Empty;
        }
        else if (sceneName == "BlockadeRun")
        {
            if (levelName == string.Empty)
                levelName = "Blockade Run";
            if (levelDescription == string.Empty)
                levelDescription = string.Empty;
        }

        // Turns the literal text NEWLINE into line breaks; Replace already swaps every occurrence,
        // so the loop ends after one pass.
        while (levelDescription.Contains("NEWLINE"))
        {
            levelDescription = levelDescription.Replace("NEWLINE", "\n");
        }
    }

    /// <summary>
    /// Clears the derived and default-filled fields, then rebuilds them from the asset name.
    /// levelDescription, checkpointFuelLoss and missionPreview are not cleared, and fuel loss is
    /// set again only for names with a level keyword.
    /// </summary>
    public void ResetMission()
    {
        sceneName = string.Empty;
        levelName = string.Empty;
        difficulty = 0;
        difficultyName = string.Empty;
        missionType = 0;
        missionName = string.Empty;
        bonusTimeStart = 0;
        bonusTimeDuration = 0;
        bonusTimePoints = 0;
        collectCount = 0;
        checkpointCount = 0;
        surviveTime = 0;
        missionDescription = string.Empty;
        reward = 0;

        SetDefaultValues();
    }
}
