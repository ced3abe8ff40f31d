using UnityEngine;
using System.Collections;
using System.Linq;
using System.IO;
using Rewired;

public class GameStartScript : MonoBehaviour {
    bool loadedOptions;
    bool loadedSteam;
    bool loadedDLC1;
    bool loadedDLC2;
    bool loadedDLC3;
    bool loadedDLCStage;

    [Tooltip("If set to true, all Steam achievements and stats will be reset when the game is loaded")]
    public bool resetAchievements;
    [Tooltip("The part list that DLC parts are added to, if any DLC has been purchased and installed")]
    public ShipPartsList partsList;
    public DLCObstacleList obstacleList;

    /// <summary>
    /// Options load first, because the resolution, quality and monitor steps below read
    /// optionsFile.
    /// </summary>
    void Start () {
        ApplicationManager.CheckSteam();
        //Loads the currently saved options to get any display options, volume options, and control options saved 
        SaveLoadManager.LoadOptions();

        // Some parts, for whatever reason, appears to bug out and "gain" an empty space at the end of the given list, causing a null error when scrolling past that part and selecting it
        //This resolves that issue by getting any instances of the an empty element at the end of the list and removing it. Done in a while loop in case there are more than 1 element at the end etc.
        while (partsList.Ships.Count > 0 && partsList.Ships.Last() == null) {
            partsList.Ships.RemoveAt(partsList.Ships.Count - 1);
        }
        while (partsList.Engines.Count > 0 && partsList.Engines.Last() == null) {
            partsList.Engines.RemoveAt(partsList.Engines.Count - 1);
        }
        while (partsList.Wings.Count > 0 && partsList.Wings.Last() == null) {
            partsList.Wings.RemoveAt(partsList.Wings.Count - 1);
        }

        while(obstacleList.obstacles.Count > 0 && obstacleList.obstacles.Last() == null){
            obstacleList.obstacles.RemoveAt(obstacleList.obstacles.Count - 1);
        }

        // Get the current screen resolutions based on the users monitor
        for (int i = 0; i < Screen.resolutions.Length; i++) {
            //uses the saved options for it to change the screen to what the screen has preiously been set to (based on the settings menu)
            if (Screen.resolutions[i].height == SaveLoadManager.optionsFile.screenRes.height &&
                Screen.resolutions[i].width == SaveLoadManager.optionsFile.screenRes.width) {

                Screen.SetResolution(Screen.resolutions[i].width, Screen.resolutions[i].height, SaveLoadManager.optionsFile.fullscreen);
            }
        }
        // Set the graphics settings if the value read from Options.cfg are valid
        if(SaveLoadManager.optionsFile.graphicsQuality < QualitySettings.names.Length)
            QualitySettings.SetQualityLevel(SaveLoadManager.optionsFile.graphicsQuality, true);
        else
            QualitySettings.SetQualityLevel(0, true);

        // Change the screen of the game based on the selected monitor
        if(SaveLoadManager.optionsFile.monitorIndex < Display.displays.Length){
            // loadedOptions is only set when ChangeMonitor finishes, one frame later, and this is
            // what holds back the menu load.
            StartCoroutine(ChangeMonitor(SaveLoadManager.optionsFile.monitorIndex));
        }else{
            StartCoroutine(ChangeMonitor(0));
        }

        ApplicationManager.InitalizeMusic();
        ApplicationManager.SetMusicVolume();

        // Setup of the Steam stats & achievemnts             
        Stat[] stats = {
            new Stat((int)StatsID.SCORE, StatType.INT, "total_score"),
            new Stat((int)StatsID.TOTAL_LEVELS, StatType.INT, "current_level"),
            new Stat((int)StatsID.PARTS_AVAILABLE, StatType.INT, "total_parts"),
            new Stat((int)StatsID.SCRAP, StatType.INT, "total_scrap")
        };
        Achievement[] achievements = {
                    new Achievement("BEAT_STAGE_1_0"),
                    new Achievement("HIGH_SCORE_1_1"),
                    new Achievement("TOTAL_SCORE_1_2"),
                    new Achievement("SECOND_RANK_1_3"),
                    new Achievement("TENTH_RANK_1_4"),
                    new Achievement("TEN_PARTS_1_5"),
                    new Achievement("TWENTY_ONE_PARTS_1_6"),
                    new Achievement("BEAT_STAGE_HARD_1_7"),
                    new Achievement("TOTAL_SCRAP_1_8"),
                    new Achievement("KEEP_SCRAP_1_9"),
                    new Achievement("BEAT_STAGE_GOAL_1_10"),
                    new Achievement("BEAT_STAGE_COLLECT_1_11"),
                    new Achievement("BEAT_STAGE_SURVIVE_1_12"),
                    new Achievement("BEAT_STAGE_CHECKPOINT_1_13"),
                    new Achievement("NINETEENTH_RANK_1_14"),
                    new Achievement("ROLL_MINUTE_1_15"),
        };

        if (ApplicationManager.steamEnabled) {
            // Stats and achievements are only registered and read when Steam is enabled. Otherwise
            // the ApplicationManager totals keep whatever values they already had.
            SteamFunctions.InitalizeStatsAndAchievements(stats, stats.Length, achievements, achievements.Length);

            SteamFunctions.GetStat("total_score", out ApplicationManager.totalScore);
            SteamFunctions.GetStat("current_level", out ApplicationManager.currentLevel);
            SteamFunctions.GetStat("total_parts", out ApplicationManager.totalParts);
            SteamFunctions.GetStat("total_scrap", out ApplicationManager.totalScrap);
            
            //Only for debugging purposes. If desired, when starting up, all of the stats and achievements in the Steam file will be reset, if resetAchievements was checked
            if (resetAchievements) {
                SteamFunctions.ResetAllStats(true);
            }
        }
        // These flags are set directly, so LoadDLCParts and LoadDLCStage are not needed before the
        // menu opens.
        loadedDLC1 = true;
        loadedDLC2 = true;
        loadedDLC3 = true;
        loadedDLCStage = true;
        loadedSteam = true;
    }

    void Update () {
        //Ones every script has finished loading, the player will be brought to the Menu scene
        if (loadedOptions && loadedSteam && loadedDLC1 && loadedDLC2 && loadedDLC3 && loadedDLCStage) {
            PlayerPrefs.SetInt("Menu Override", 1);
            ApplicationManager.LoadScene("MenuScene");

            loadedOptions = false;
            loadedSteam = false;
            loadedDLC1 = false;
            loadedDLC2 = false;
            loadedDLC3 = false;
            loadedDLCStage = false;
        }
	}

    IEnumerator ChangeMonitor(int monitorIndex)
    {
        //resets the current monitor
        PlayerPrefs.SetInt("UnitySelectMonitor", monitorIndex);

        int screenW = SaveLoadManager.optionsFile.screenRes.width;
        int screenH = SaveLoadManager.optionsFile.screenRes.height;

        // The window drops to 800x600 for one frame and is then set to the saved resolution.
        // The monitor chosen in PlayerPrefs is applied by this resize.
        Screen.SetResolution(800, 600, SaveLoadManager.optionsFile.fullscreen);

        yield return null;

        Screen.SetResolution(screenW, screenH, Screen.fullScreen);

        loadedOptions = true;
    }
    
    /// <summary>
    /// boolNum picks which DLC flag to set, and only 1 to 3 set one. The flag is set whether or not
    /// the file exists, so a missing DLC never stalls the start-up.
    /// </summary>
    IEnumerator LoadDLCParts(string path, string part1, string part2, string part3, int boolNum) {
        if (File.Exists(path)) {
            //We will store the resulting loaded bundle in here.
            AssetBundle bundle;

            //Load the DLC AssetBundle from memory.
            AssetBundleCreateRequest createRequest = AssetBundle.LoadFromMemoryAsync(File.ReadAllBytes(path));
            yield return createRequest;

            bundle = createRequest.assetBundle;
            
            LoadPartFromBundle(bundle, part1);
            LoadPartFromBundle(bundle, part2);
            LoadPartFromBundle(bundle, part3);

            if (boolNum == 1) {
                loadedDLC1 = true;
            }else if (boolNum == 2) {
                loadedDLC2 = true;
            }else if (boolNum == 3) {
                loadedDLC3 = true;
            }
        }else {
            if (boolNum == 1) {
                loadedDLC1 = true;
            }else if (boolNum == 2) {
                loadedDLC2 = true;
            }else if (boolNum == 3) {
                loadedDLC3 = true;
            }
        }
    }

    IEnumerator LoadDLCStage(string path, string prefab) {
        if (File.Exists(path)) {
            Debug.Log("Path exists: " + path);
            //We will store the resulting loaded bundle in here.
            AssetBundle bundle;

            //Load the DLC AssetBundle from memory.
            AssetBundleCreateRequest createRequest = AssetBundle.LoadFromMemoryAsync(File.ReadAllBytes(path));
            yield return createRequest;
            Debug.Log("Request Successful");

            bundle = createRequest.assetBundle;

            LoadStageFromBundle(bundle, prefab);

            loadedDLCStage = true;
        }else {
            loadedDLCStage = true;
        }
    }

    void LoadPartFromBundle(AssetBundle bundle, string partName) {
        Object partObject = bundle.LoadAsset(partName);

        if (partObject != null) {
            ShipPart part = ((GameObject)partObject).GetComponent<ShipPart>();

            if (part != null) {
                // Loaded parts are marked unlocked and added to the end of the list that matches
                // their type. A part with any other type is dropped.
                part.partStatus.unlocked = true;

                if (part.type == ShipPart.PartType.Engine)
                    partsList.Engines.Add(part);
                else if (part.type == ShipPart.PartType.Wing)
                    partsList.Wings.Add(part);
                else if (part.type == ShipPart.PartType.Ship)
                    partsList.Ships.Add(part);
            }
        }
    }

    void LoadStageFromBundle(AssetBundle bundle, string obstacleName) {
        Object stageObject = bundle.LoadAsset(obstacleName);

        if (stageObject != null) {
            Debug.Log("Prefab exists");

            ObstacleScript obstacleScript = ((GameObject)stageObject).GetComponent<ObstacleScript>();

            if (obstacleScript != null) {
                Debug.Log("Obstacle exists");
                obstacleList.obstacles.Add(obstacleScript);

                Debug.Log("DLC: " + obstacleList.obstacles.Count);
                Debug.Log(obstacleList.obstacles[0]);
            }
        }
    }
}
