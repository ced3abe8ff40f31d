/*
 * Holds global state shared across scenes: a cached Steam check, one FMOD music event with its bus
 * volume, run progress, and the player reference. StartMusic calls SetMusicVolume on its first
 * use, which calls InitalizeMusic to fetch the bus and loads options if needed, before any event
 * is created. Scene loads keep the sound effect object's parent alive and show the loading screen.
 * Controller light methods apply PlayerPrefs colours to every DualShock 4 owned by Rewired player
 * 0.
 */
using System;
using Rewired;
using Rewired.ControllerExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;
using FMOD.Studio;
using System.Linq;

public static class ApplicationManager
{
    // Controls various options and settings to do with the player, the audio and steam

    // Steam settings
    public static bool steamEnabled;
    /// <summary>
    /// Makes CheckSteam run only once, so steamEnabled keeps its first result for the rest of the
    /// session.
    /// </summary>
    private static bool checkedSteam;

    // FMOD stuff
    public static bool isPlayingMusic = false;
    private static FMOD.Studio.System studioSystem = null;
    private static FMOD.Studio.Bus audioBus = null;
    public static EventInstance currentEvent;
    /// <summary>
    /// The path the current event was created from, compared in StartMusic to detect a request for
    /// the same track.
    /// </summary>
    public static string eventPath;

    // Total score is the score that is saved in a save every 10 levels completed
    public static int totalScore;
    // Total parts is the amount of parts that the robot has
    public static int totalParts;
    // Current level is a stored propery of the currently running scene (loaded from the save)
    public static int currentLevel;
    // Total scrap is the score that is saved in a save every 10 levels completed
    public static int totalScrap;

    // Player related stuff
    public static PlayerScript player;

    // The player (Rewired), used to set/enable/disable things on the DS4 extension
    private static Player playerControls;

    // Checks if steam is running
    public static void CheckSteam()
    {
        if (!checkedSteam)
        {
            if (SteamManager.Initialized)
            {
                steamEnabled = true;
            }
            else
            {
                steamEnabled = false;
            }

            checkedSteam = true;
        }
    }

    public static void StartMusic(string audioEvent)
    {
        // Initalizes if it hasen't been initalized yet
        if (!isPlayingMusic)
            SetMusicVolume();

        isPlayingMusic = true;

        PLAYBACK_STATE state;

        // When an event already exists, a new one is created only if the path differs, whether or
        // not the old event is still playing. For the same path the method returns without
        // starting anything.
        if (currentEvent != null)
        {
            currentEvent.getPlaybackState(out state);

            // Stops and releases the old music, playing or not
            if (audioEvent != eventPath)
            {
                StopMusic();
            }
            // No need to change the music if its already the same song/event
            else
                return;
        }

        // Reached either when no event exists or right after StopMusic has cleared the old one.
        currentEvent = RuntimeManager.CreateInstance(audioEvent);
        eventPath = audioEvent;
        currentEvent.start();
    }

    // Stops music, releases it and then nulls the reference
    public static void StopMusic()
    {
        // Needs a current event. It is stopped with a fade-out and then released, and the
        // reference is cleared so that StartMusic builds a new instance next time.
        currentEvent.stop(STOP_MODE.ALLOWFADEOUT);
        currentEvent.release();
        currentEvent = null;
    }

    // Is used to initalize the field variables that are important
    public static void InitalizeMusic()
    {
        // Music
        CPU_USAGE cpuUsage;

        // Just one check to see if our variables are null: no point in doing all 3 checks
        if (studioSystem == null || audioBus == null)
        {
            // Has to be in this order otherwise it crashes
            studioSystem = RuntimeManager.StudioSystem;
            studioSystem.getCPUUsage(out cpuUsage);
            // Looks the music bus up by its ID string. All volume setters write to this bus.
            studioSystem.getBus("{8e6969d2-8cac-4e0d-8ec3-b0dda9d6037d}", out audioBus);
        }
    }

    // Sets the music volume to the correct audio bus
    public static void SetMusicVolume()
    {
        // Ensures we aren't accidentally null here
        if (audioBus == null)
            InitalizeMusic();

        if (SaveLoadManager.optionsFile == null)
            SaveLoadManager.LoadOptions();

        // The final level is master times music. For example, 0.8 × 0.5 gives a bus volume of 0.4.
        audioBus.setVolume(SaveLoadManager.optionsFile.MasterVolume * SaveLoadManager.optionsFile.MusicVolume);
    }

    // Another version that takes in a float
    public static void SetMusicVolume(float volume)
    {
        // Ensures we aren't accidentally null here
        if (audioBus == null)
            InitalizeMusic();

        if (SaveLoadManager.optionsFile == null)
            SaveLoadManager.LoadOptions();

        // Sets the value as given, without the master volume, but still loads options if none
        // exist.
        audioBus.setVolume(volume);
    }

    // Reloads the current scene using its build index
    public static void ReloadScene()
    {
        // Use the sound manager as the object for don't destory since its a game object
        UnityEngine.Object.DontDestroyOnLoad(SoundEffectManager.audioSource.transform.parent);
        // Loads the loading screen while loading the scene + start the loading screen
        LoadingScreen.ShowLoading();
        // Unlike LoadScene, this does not check audioSource for null and does not store the
        // operation in LoadingScreen.asyncOperation.
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
    }

    // Loads the scene based on the value passed in
    public static void LoadScene(string scene)
    {
        // This block only runs if game has actually started
        if (SoundEffectManager.audioSource != null)
        {
            // Use the sound manager as the object for don't destory since its a game object
            UnityEngine.Object.DontDestroyOnLoad(SoundEffectManager.audioSource.transform.parent);
        }

        // Stored before ShowLoading runs, so the operation is already in place when the loading
        // screen starts.
        LoadingScreen.asyncOperation = SceneManager.LoadSceneAsync(scene); // Loads the scene based on the name which is passed
        LoadingScreen.ShowLoading(); // Load the loading screen
    }

    // Quits the game
    public static void QuitGame()
    {
        // Quits (if not running in editor)
        if (!Application.isEditor)
        {
            // Ends the process directly. In the editor the method does nothing.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }

    // Gets the name of the current scene
    public static string GetSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    // Sets the DualShock 4's light (emitting from the middle top of the controller's touch pad) to a colour from PlayerPrefs
    // NOTE: PlayerPref must be saved before using this method
    public static void SetDS4LightColour()
    {
        playerControls = ReInput.players.GetPlayer(0);

        // Loops through every controller the player has in teh input manager (should just be one generally speaking)
        for (int i = 0; i < playerControls.controllers.Joysticks.Count; i++)
        {
            // Tries to retrieve the DS4 extension from the current joystick
            var ds4 = playerControls.controllers.Joysticks[i].GetExtension<DualShock4Extension>();

            // If the extension is real (inputted controller is a ds4) then set the colour
            if (!object.ReferenceEquals(ds4, null))
            {
                // PlayerPrefs.GetFloat returns 0 for a missing key, so unsaved channels come out
                // as 0 and the light turns black.
                ds4.SetLightColor(new Color(PlayerPrefs.GetFloat("PlayerColourR"), PlayerPrefs.GetFloat("PlayerColourG"), PlayerPrefs.GetFloat("PlayerColourB"), PlayerPrefs.GetFloat("PlayerColourA")));
            }
        }
    }

    // Sets the light of the ds4 to black (off)
    public static void StopDS4LightColour()
    {
        playerControls = ReInput.players.GetPlayer(0);

        // Loops through every controller the player has in teh input manager (should just be one generally speaking)
        for (int i = 0; i < playerControls.controllers.Joysticks.Count; i++)
        {
            // Tries to retrieve the DS4 extension from the current joystick
            var ds4 = playerControls.controllers.Joysticks[i].GetExtension<DualShock4Extension>();

            // If the extension is real (inputted controller is a ds4) then set the colour
            if (!object.ReferenceEquals(ds4, null))
            {
                // An all-zero colour turns the light off. The joystick loop is the same one used
                // in SetDS4LightColour.
                ds4.SetLightColor(new Color(0, 0, 0, 0));
            }
        }
    }
}
