using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using UnityEngine.SceneManagement;
using System.Linq;


public static class SaveLoadManager
{
    //Static save file for saves
    public static GameSave saveFile;
    //Static save file for options
    public static OptionSave optionsFile;

    //Directory for main save file
    private static string fileDirectory;

    //Saves the game
    public static void SaveGame(PlayerSaveData playerStats)
    {
        //
        //See if we can set a save directory
        //
        if(fileDirectory == null)
        {
            SetSaveDirectory();
        }

        //
        //Convert our player data to our save file data
        //
        PlayerStatsToSaveFile(playerStats);

        //
        //See if device is using steam
        //
        if(ApplicationManager.steamEnabled)
        {
            //See if the steam directory doesn't exist
            if(!Directory.Exists(Application.persistentDataPath + "/" + SteamFunctions.GetSteamID()))
            {
                //Create it
                Directory.CreateDirectory(Application.persistentDataPath + "/" + SteamFunctions.GetSteamID());
            }
        }


        //
        //Serialize the save file to a binary file
        //
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(fileDirectory, FileMode.Create);
        try
        {
            LoadingScreen.ShowSaving();
            bf.Serialize(file, saveFile);
        }
        catch (SerializationException e)
        {
            Debug.LogError("Failed to serialize. Reason: " + e.Message);
        }
        finally
        {
            file.Close();
            LoadingScreen.HideSaving();
        }
    }

    //Loads the game
    public static void LoadGame(PlayerSaveData playerStats)
    {
        //
        //See if we can set a save directory
        //
        if (fileDirectory == null)
        {
            SetSaveDirectory();
        }
        //
        //Delete old save files
        //
        if (File.Exists(Application.persistentDataPath + "/scrapperSaveGame.gbg"))
        {
            File.Delete(Application.persistentDataPath + "/scrapperSaveGame.gbg");
        }
        if (File.Exists(Application.persistentDataPath + "/scrapperGameSave.gbg"))
        {
            File.Delete(Application.persistentDataPath + "/scrapperGameSave.gbg");
        }
        if (File.Exists(Application.persistentDataPath + "/ScrapperGameSave1.gbg"))
        {
            File.Delete(Application.persistentDataPath + "/ScrapperGameSave1.gbg");
        }

        //Delete old save file for steam
        if (ApplicationManager.steamEnabled)
        {
            if (File.Exists(Application.persistentDataPath + "/" + SteamFunctions.GetSteamID() + "/ScrapperGameSave1.gbg"))
            {
                File.Delete(Application.persistentDataPath + "/" + SteamFunctions.GetSteamID() + "/ScrapperGameSave1.gbg");
            }
        }

        //Load the save file if it exists
        if(File.Exists(fileDirectory))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(fileDirectory, FileMode.Open);
            try
            {
                saveFile = (GameSave)bf.Deserialize(file);
            }
            catch (SerializationException e)
            {
                Debug.LogError("Failed to serialize. Reason: " + e.Message);
                //An unreadable save file is treated as no save, a default one
                saveFile = new GameSave();
            }
            finally
            {
                file.Close();
            }

            //
            //Validate the loaded save
            //
            if(saveFile.engineParts == null)
            {
                saveFile.engineParts = new List<PartStatus>();
            }
            if (saveFile.wingParts == null)
            {
                saveFile.wingParts = new List<PartStatus>();
            }
            if (saveFile.shipParts == null)
            {
                saveFile.shipParts = new List<PartStatus>();
            }
            if (saveFile.missionNames == null)
            {
                saveFile.missionNames = new List<string>();
            }
            if (saveFile.missionNamesDemo == null)
            {
                saveFile.missionNamesDemo = new List<string>();
            }
            if (saveFile.highScores == null)
            {
                saveFile.highScores = new List<HighScore>();
            }
        }
        else
        {
            //If save file does not exist, create a default one
            saveFile = new GameSave();
        }

        //
        //Transfer the save file data over to the player save
        //
        SaveFileToPlayerStats(playerStats);
    }

    //Deletes the game save file
    public static void DeleteSave()
    {
        //See if we can set a save directory
        if (fileDirectory == null)
        {
            SetSaveDirectory();
        }

        //Delete the save file for steam
        if (ApplicationManager.steamEnabled)
        {
            if (File.Exists(Application.persistentDataPath + "/" + SteamFunctions.GetSteamID() + "/ScrapperGameSave2.gbg"))
            {
                File.Delete(Application.persistentDataPath + "/" + SteamFunctions.GetSteamID() + "/ScrapperGameSave2.gbg");
            }
        }

        //Deletes the main save file if it exists
        if (File.Exists(Application.persistentDataPath + "/ScrapperGameSave2.gbg"))
        {
            File.Delete(Application.persistentDataPath + "/ScrapperGameSave2.gbg");
        }
    }

    public static void SetSaveDirectory()
    {
        if (ApplicationManager.steamEnabled)
        {
            fileDirectory = Application.persistentDataPath + "/" + SteamFunctions.GetSteamID() + "/ScrapperGameSave2.gbg";
        }
        else
        {
            fileDirectory = Application.persistentDataPath + "/ScrapperGameSave2.gbg";
        }
    }

    #region Save File Functions

    /// <summary>
    /// Unlocks all ship parts and then saves the game
    /// </summary>
    /// <param name="playerStats"></param>
    public static void UnlockAllShips(PlayerSaveData playerStats)
    {
        //See if we can set a save directory
        if (fileDirectory == null)
        {
            SetSaveDirectory();
        }

        for(int i = 0; i < playerStats.shipParts.Ships.Count; i++)
        {
            playerStats.shipParts.Ships[i].partStatus.unlocked = true;
            playerStats.shipParts.Ships[i].partStatus.findable = false;
        }

        for (int i = 0; i < playerStats.shipParts.Engines.Count; i++)
        {
            playerStats.shipParts.Engines[i].partStatus.unlocked = true;
            playerStats.shipParts.Engines[i].partStatus.findable = false;
        }

        for (int i = 0; i < playerStats.shipParts.Wings.Count; i++)
        {
            playerStats.shipParts.Wings[i].partStatus.unlocked = true;
            playerStats.shipParts.Wings[i].partStatus.findable = false;
        }

        SaveGame(playerStats);
    }

    /// <summary>
    /// Locks all ship parts and makes them all findable and then saves
    /// </summary>
    /// <param name="playerStats"></param>
    public static void FindAllShips(PlayerSaveData playerStats)
    {
        //See if we can set a save directory
        if (fileDirectory == null)
        {
            SetSaveDirectory();
        }

        //Start at 1 to skip first ship in list
        for (int i = 1; i < playerStats.shipParts.Ships.Count; i++)
        {
            playerStats.shipParts.Ships[i].partStatus.unlocked = false;
            playerStats.shipParts.Ships[i].partStatus.findable = true;
        }

        //Start at 1 to skip first engine in list
        for (int i = 1; i < playerStats.shipParts.Engines.Count; i++)
        {
            playerStats.shipParts.Engines[i].partStatus.unlocked = false;
            playerStats.shipParts.Engines[i].partStatus.findable = true;
        }

        //Start at 1 to skip first wing in list
        for (int i = 1; i < playerStats.shipParts.Wings.Count; i++)
        {
            playerStats.shipParts.Wings[i].partStatus.unlocked = false;
            playerStats.shipParts.Wings[i].partStatus.findable = true;
        }

        SaveGame(playerStats);
    }
    #endregion

    #region Options File Functions

    /// <summary>
    /// Saves the options file
    /// </summary>
    public static void SaveOptions()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/scrapperOptions.gbg");
        bf.Serialize(file, optionsFile);
        file.Close();
    }

    /// <summary>
    /// Loads the options file
    /// </summary>
    public static void LoadOptions()
    {
        if (File.Exists(Application.persistentDataPath + "/scrapperOptions.gbg"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/scrapperOptions.gbg", FileMode.Open);
            try
            {
                optionsFile = (OptionSave)bf.Deserialize(file);
            }
            catch (SerializationException e)
            {
                Debug.LogError("Failed to serialize. Reason: " + e.Message);
                //An unreadable options file is treated as none, so the defaults below are used
                optionsFile = null;
            }
            finally
            {
                file.Close();
            }
        }
        if (optionsFile == null || !File.Exists(Application.persistentDataPath + "/scrapperOptions.gbg"))
        {
            //
            //Default values
            //
            optionsFile = new OptionSave();
            optionsFile.screenRes.width = Screen.resolutions.Last().width;
            optionsFile.screenRes.height = Screen.resolutions.Last().height;
            optionsFile.monitorIndex = 0;
            optionsFile.graphicsQuality = QualitySettings.names.Length - 1;
            optionsFile.MasterVolume = 1;
            optionsFile.MusicVolume = 1;
            optionsFile.EffectVolume = 1;
            optionsFile.fullscreen = true;
            optionsFile.invertY = true;
            optionsFile.hideScore = false;
            optionsFile.scoreNotifs = true;
        }
    }

    /// <summary>
    /// Deletes the options file
    /// </summary>
    public static void DeleteOptions()
    {
        if (File.Exists(Application.persistentDataPath + "/scrapperOptions.gbg"))
        {
            File.Delete(Application.persistentDataPath + "/scrapperOptions.gbg");
        }
    }
    #endregion

    //Adds new parts to the player stats if loaded global save file doesn't have all
    private static void SaveFileToPlayerStats(PlayerSaveData playerStats)
    {
        bool update = false;    //Will update the saves if true at the end

        //Save scrap
        playerStats.scrap = saveFile.scrap;

        //Verify level is never at zero
        if(saveFile.level <= 0)
        {
            saveFile.level = 1;
            update = true;
        }

        //Save exp
        playerStats.exp = saveFile.exp;
        playerStats.level = saveFile.level;

        //Save mission names
        playerStats.missionNames = saveFile.missionNames;
        playerStats.missionNamesDemo = saveFile.missionNamesDemo;

        //Verify all parts still exist
        while (playerStats.shipParts.Ships.Last() == null)
        {
            playerStats.shipParts.Ships.RemoveAt(playerStats.shipParts.Ships.Count - 1);
            update = true;
        }
        while (playerStats.shipParts.Engines.Last() == null)
        {
            playerStats.shipParts.Engines.RemoveAt(playerStats.shipParts.Engines.Count - 1);
            update = true;
        }
        while(playerStats.shipParts.Wings.Last() == null)
        {
            playerStats.shipParts.Wings.RemoveAt(playerStats.shipParts.Wings.Count-1);
            update = true;
        }
        //
        //Remove any parts from the save file that aren't in the player stats
        //
        while(playerStats.shipParts.Ships.Count < saveFile.shipParts.Count)
        {
            saveFile.shipParts.RemoveAt(saveFile.shipParts.Count - 1);
            update = true;
        }
        while (playerStats.shipParts.Engines.Count < saveFile.engineParts.Count)
        {
            saveFile.engineParts.RemoveAt(saveFile.engineParts.Count - 1);
            update = true;
        }
        while (playerStats.shipParts.Wings.Count < saveFile.wingParts.Count)
        {
            saveFile.wingParts.RemoveAt(saveFile.wingParts.Count - 1);
            update = true;
        }
        //
        //Transfer over all parts in save file to player stats
        //
        for (int i = 0; i < playerStats.shipParts.Engines.Count; i++)
        {
            if(saveFile.engineParts.Count > i)
            {
                //Global save season has part, set part status to player
                playerStats.shipParts.Engines[i].partStatus = saveFile.engineParts[i];
            }
            else
            {
                //Global save file doesn't have part, player is starter or not
                if (i == 0 || playerStats.shipParts.Engines[i].partStatus.DLC)
                {
                    //Player is starter or DLC, unlock and disable findable
                    playerStats.shipParts.Engines[i].partStatus.unlocked = true;
                    playerStats.shipParts.Engines[i].partStatus.findable = false;
                }
                else
                {
                    //Make part unfindable
                    playerStats.shipParts.Engines[i].partStatus.unlocked = false;
                    playerStats.shipParts.Engines[i].partStatus.findable = false;
                }

                //Add part's status to the global save file
                saveFile.engineParts.Add(playerStats.shipParts.Engines[i].partStatus);
                update = true;
            }
        }
        for (int i = 0; i < playerStats.shipParts.Wings.Count; i++)
        {
            if (saveFile.wingParts.Count > i)
            {
                playerStats.shipParts.Wings[i].partStatus = saveFile.wingParts[i];
            }
            else
            {
                //Global save file doesn't have part, player is starter or not
                if (i == 0 || playerStats.shipParts.Wings[i].partStatus.DLC)
                {
                    //Player is starter or DLC, unlock and disable findable
                    playerStats.shipParts.Wings[i].partStatus.unlocked = true;
                    playerStats.shipParts.Wings[i].partStatus.findable = false;
                }
                else
                {
                    //Make part unfindable
                    playerStats.shipParts.Wings[i].partStatus.unlocked = false;
                    playerStats.shipParts.Wings[i].partStatus.findable = false;
                }

                //Add part's status to the global save file
                saveFile.wingParts.Add(playerStats.shipParts.Wings[i].partStatus);
                update = true;
            }
        }
        for (int i = 0; i < playerStats.shipParts.Ships.Count; i++)
        {
            if (saveFile.shipParts.Count > i)
            {
                playerStats.shipParts.Ships[i].partStatus = saveFile.shipParts[i];
            }
            else
            {
                //Global save file doesn't have part, player is starter or not
                if (i == 0 || playerStats.shipParts.Ships[i].partStatus.DLC)
                {
                    //Player is starter or DLC, unlock and disable findable
                    playerStats.shipParts.Ships[i].partStatus.unlocked = true;
                    playerStats.shipParts.Ships[i].partStatus.findable = false;
                }
                else
                {
                    //Make part unfindable
                    playerStats.shipParts.Ships[i].partStatus.unlocked = false;
                    playerStats.shipParts.Ships[i].partStatus.findable = false;
                }

                //Add part's status to the global save file
                saveFile.shipParts.Add(playerStats.shipParts.Ships[i].partStatus);
                update = true;
            }
        }

        //
        //See if the save file needs to be resaved
        //
        if (update)
            SaveGame(playerStats);
    }

    //Makes sure player stats has the same data as the save file
    private static void PlayerStatsToSaveFile(PlayerSaveData playerStats)
    {
        saveFile.scrap = playerStats.scrap;
        saveFile.level = playerStats.level;
        saveFile.exp = playerStats.exp;
        saveFile.missionNames = playerStats.missionNames;
        saveFile.missionNamesDemo = playerStats.missionNamesDemo;

        //
        //Save all parts to the save file
        //
        for (int i = 0; i < playerStats.shipParts.Engines.Count; i++)
        {
            bool existsInSave = false;
            for(int x = 0; x < saveFile.engineParts.Count; x++)
            {
                if(saveFile.engineParts[x].internalName == playerStats.shipParts.Engines[i].partStatus.internalName)
                {
                    saveFile.engineParts[x] = playerStats.shipParts.Engines[i].partStatus;
                    existsInSave = true;
                }
            }

            //Add to save if it doesn't exist
            if (!existsInSave)
            {
                saveFile.engineParts.Add(playerStats.shipParts.Engines[i].partStatus);
            }
        }
        for (int i = 0; i < playerStats.shipParts.Wings.Count; i++)
        {
            bool existsInSave = false;
            for (int x = 0; x < saveFile.wingParts.Count; x++)
            {
                if (saveFile.wingParts[x].internalName == playerStats.shipParts.Wings[i].partStatus.internalName)
                {
                    saveFile.wingParts[x] = playerStats.shipParts.Wings[i].partStatus;
                    existsInSave = true;
                }
            }

            //Add to save if it doesn't exist
            if (!existsInSave)
            {
                saveFile.wingParts.Add(playerStats.shipParts.Wings[i].partStatus);
            }
        }
        for (int i = 0; i < playerStats.shipParts.Ships.Count; i++)
        {
            bool existsInSave = false;
            for (int x = 0; x < saveFile.shipParts.Count; x++)
            {
                if (saveFile.shipParts[x].internalName == playerStats.shipParts.Ships[i].partStatus.internalName)
                {
                    saveFile.shipParts[x] = playerStats.shipParts.Ships[i].partStatus;
                    existsInSave = true;
                }
            }

            //Add to save if it doesn't exist
            if (!existsInSave)
            {
                saveFile.shipParts.Add(playerStats.shipParts.Ships[i].partStatus);
            }
        }
    }


    //
    //Save Serialize classes
    //
    [System.Serializable]
    public struct HighScore
    {
        public int score;
        public string missionName;
    }
    
    [System.Serializable]
    public struct ScreenResolution
    {
        public int width;
        public int height;
    }
}

//
//The class that contains save data for serialization
//
[System.Serializable]
public class GameSave
{
    public int scrap;
    public int exp;
    public int level = 1;

    //Part status's
    public List<PartStatus> engineParts = new List<PartStatus>();
    public List<PartStatus> wingParts = new List<PartStatus>();
    public List<PartStatus> shipParts = new List<PartStatus>();

    //Mission Index
    public List<string> missionNames = new List<string>();
    public List<string> missionNamesDemo = new List<string>();

    //Highscores
    public List<SaveLoadManager.HighScore> highScores = new List<SaveLoadManager.HighScore>();
}

//
//The class that contains options data for serialization
//
[System.Serializable]
public class OptionSave
{
    public SaveLoadManager.ScreenResolution screenRes;
    public int graphicsQuality;
    public int monitorIndex;
    public bool hideScore;

    public float MasterVolume = 1;
    public float MusicVolume = 1;
    public float EffectVolume = 1;
    public bool fullscreen = true;
    public bool invertY = true;
    public bool scoreNotifs = true;

    [OnSerialized]
    void OnSerialized(StreamingContext context)
    {
        Debug.Log("Finished Save " + Time.time);
    }
}
