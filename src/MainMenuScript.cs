using DG.Tweening;
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the main menu: one MainMenuScreen is current at a time, and switching fades it out, moves
/// the camera to the next screen's camera pos, then fades the next one in.
/// </summary>
public class MainMenuScript : MonoBehaviour
{
    [HideInInspector] public bool isFading;
    //true when the cameras transformation is changing
    private bool movingCamera;
    [Tooltip("The menu displayed when returning to the main menu from gameplay")]
    public MainMenuScreen OverrideScreen;
    private MainMenuScreen currentMenu;
    [Tooltip("The screens that are displayed in the main menu, the first menu in the list will be the one that is displayed first")]
    public List<MainMenuScreen> menus = new List<MainMenuScreen>();
    [HideInInspector] public PlayerScript player;
    [Tooltip("The EventSystem that controls what menu element is currently selected")]
    public EventSystem eventSystem;
    //the options menu
    [Tooltip("The options menu prefab that is loaded in if addOptions is set to true")]
    public GameObject optionsMenu;
    [Tooltip("The camera that moves around when different menus are displayed")]
    public Camera sceneCamera;
    [EventRef,Tooltip("The FMOD event that plays in this scene")]
    public string musicEvent;
    [Tooltip("How long it takes for the camera to move in seconds")]
    public float camMoveSpeed;
    [Tooltip("The object that MainMenuScript uses to determine the cameras transform when quit is selected")]
    public GameObject quitCameraPos;
    [Tooltip("The canvas that displays the options menu")]
    public Canvas optionsCanvas;
    //the name off the scene that will be switched to
    private string sceneToLoad;

    [Tooltip("The AudioProfile that holds the sounds for the main menu")]
    public AudioProfile audioProfile;

    private bool OverrideStartMenu;

    void Awake()
    {
        ApplicationManager.CheckSteam();

        // A missing key reads as 0, so the override screen is shown unless "Menu Override" was
        // stored as something other than 0.
        int startOverrideVal = PlayerPrefs.GetInt("Menu Override");

        if (startOverrideVal == 0)
        {
            OverrideStartMenu = true;
        }
        else
        {
            OverrideStartMenu = false;
        }

        if (musicEvent != string.Empty)
        {
            ApplicationManager.StartMusic(musicEvent);
        }

        SoundEffectManager.GetAudioSource();

        Time.timeScale = 1.0f;
        // Normal start shows menus[0]; the override branch below starts on OverrideScreen instead,
        // which must be in the list or IndexOf returns -1 and the lookup throws.
        if (!OverrideStartMenu)
        {
            //get the first menu in the list
            currentMenu = menus[0];
            //turn off and reset all other menus in main menu
            for (int i = 1; i < menus.Count; i++)
            {
                menus[i].gameObject.SetActive(false);
                menus[i].state = MenuState.Inactive;
                menus[i].HideColliders();
            }
            menus[0].gameObject.SetActive(true);
            menus[0].ShowColliders();
        }
        else
        {
            // menus[0] must carry a LogoMenuScript here. Its logo text is moved up by logoYPos,
            // and the stored logoTextPos keeps the position it had before the move.
            LogoMenuScript LogoScript = menus[0].GetComponent<LogoMenuScript>();
            LogoScript.logoTextPos = LogoScript.logoText.transform.position;
            Vector3 newPos = new Vector3(LogoScript.logoTextPos.x, LogoScript.logoTextPos.y + LogoScript.logoYPos, LogoScript.logoTextPos.z);
            LogoScript.logoText.transform.position = newPos;
            int override_index = menus.IndexOf(OverrideScreen);
            currentMenu = menus[override_index];

            for (int i = 0; i < menus.Count; i++)
            {
                menus[i].gameObject.SetActive(false);
                menus[i].state = MenuState.Inactive;
                menus[i].HideColliders();
            }
            menus[override_index].gameObject.SetActive(true);
            // Only this branch sets the shown screen to Active; in the normal branch menus[0]
            // keeps whatever state it already has.
            menus[override_index].state = MenuState.Active;
            menus[override_index].ShowColliders();
        }

        //set the camera to the first menu camera pos
        sceneCamera.transform.position = currentMenu.cameraPos.transform.position;
        sceneCamera.transform.eulerAngles = currentMenu.cameraPos.transform.eulerAngles;

        ApplicationManager.isPlayingMusic = true;

        LoadingScreen.HideLoading();
    }
    void Update()
    {

    }
   
    //the functions that switch menus
    public void GoToMenu(MainMenuScreen nextMenu)
    {
        StartCoroutine(SwitchMenu(nextMenu));
    }
    public void GoToMenu(int nextMenuIndex)
    {
        StartCoroutine(SwitchMenu(menus[nextMenuIndex]));
    }
    public void GoToMenu(string nextMenuName)
    {
        MainMenuScreen nextMenu = null;
        for (int i = 0; i < menus.Count; i++)
        {
            if (menus[i].name == nextMenuName)
            {
                nextMenu = menus[i];
            }
        }
        if (nextMenu != null)
        {
            StartCoroutine(SwitchMenu(nextMenu));
        }
        else
        {
            Debug.Log("No Menu with the name " + nextMenuName + " exists");
        }
    }

    //ienumerator that switches menus, waits for the current menu to fade out before switching
    IEnumerator SwitchMenu(MainMenuScreen nextMenu)
    {
        //if the current menu is fading in or actively displayed, begin the process of switching
        if (menus[menus.IndexOf(currentMenu)].state == MenuState.Active || menus[menus.IndexOf(currentMenu)].state == MenuState.FadingIn)
        {
            eventSystem.enabled = false;
            isFading = true;
            movingCamera = true;

            // This only logs; the switch carries on and IndexOf(nextMenu) later returns -1 if
            // nextMenu is not listed.
            if (!menus.Contains(nextMenu))
            {
                Debug.LogError(nextMenu + " is not in the menu list located in the " + name + "objects MenuScript component");
            }

            menus[menus.IndexOf(currentMenu)].MenuEnd();
            menus[menus.IndexOf(currentMenu)].HideColliders();

            // MenuEnd is expected to move the state off FadingOut when its fade completes,
            // otherwise this loop never ends.
            while (menus[menus.IndexOf(currentMenu)].state == MenuState.FadingOut)
            {
                yield return null;
            }

            menus[menus.IndexOf(currentMenu)].gameObject.SetActive(false);

            //check if the next menu has a different camera pos than the current
            if (currentMenu.cameraPos != nextMenu.cameraPos)
            {
               sceneCamera.transform.DORotate(nextMenu.cameraPos.transform.eulerAngles, camMoveSpeed).SetEase(Ease.InOutSine);
               sceneCamera.transform.DOMove(nextMenu.cameraPos.transform.position, camMoveSpeed).SetEase(Ease.InOutSine).OnComplete(() => { movingCamera = false; });
                // movingCamera is cleared only by the DOMove completion callback, so killing that
                // tween leaves this coroutine waiting forever.
                while (movingCamera)
                {
                    yield return null;
                }

                // skipNext is cleared so this transition sound plays, then set again so the next
                // sound request is skipped.
                SoundEffectManager.skipNext = false;
                SoundEffectManager.PlaySound(audioProfile.defaultSound);
                SoundEffectManager.skipNext = true;
            }

            currentMenu = nextMenu;

            menus[menus.IndexOf(currentMenu)].gameObject.SetActive(true);
            menus[menus.IndexOf(currentMenu)].MenuStart();
            menus[menus.IndexOf(currentMenu)].ShowColliders();
            // Input is re-enabled as soon as the new menu starts fading in, while isFading stays
            // true until the fade finishes.
            eventSystem.enabled = true;

            while (menus[menus.IndexOf(currentMenu)].state == MenuState.FadingIn)
            {
                yield return null;    //wait for the new menu to fade in
            }
            isFading = false;         //set fading to false when the menu has faded in
        }
    }

    //go to the next menu in the list based on which menu is active, if the current menu is the last in the menu list do nothing
    public void GoToNextMenu()
    {
        // The comparison is by reference, so an empty menus list throws in Last().
        if (currentMenu != menus.Last())
        {
            MainMenuScreen nextMenu = menus[menus.IndexOf(currentMenu) + 1];
            GoToMenu(nextMenu);
        }
        else
        {
            Debug.Log("No more menus to switch to");
        }
    }

    //change the scene that will be switched to
    public void ChooseScene(string scene)
    {
        sceneToLoad = scene;
    }

    //when a button is pressed, load the designated scene
    public void GoToScene()
    {
        Analytics.CustomEvent("SessionStarted");
        isFading = false;
        ApplicationManager.LoadScene(sceneToLoad);
    }

    //quitting the game
    public void QuitGame()
    {
        StartCoroutine(Quit());
    }

    /// <summary>
    /// Fades out the current menu, then moves the camera to quitCameraPos and quits only once that
    /// move completes.
    /// </summary>
    public IEnumerator Quit()
    {
        menus[menus.IndexOf(currentMenu)].MenuEnd();
        while (currentMenu.state == MenuState.FadingOut)
        {
            yield return null;
        }
        sceneCamera.transform.DORotate(quitCameraPos.transform.eulerAngles, camMoveSpeed);
        sceneCamera.transform.DOMove(quitCameraPos.transform.position, camMoveSpeed).OnComplete(() => { ApplicationManager.QuitGame(); });

    }
    void OnApplicationQuit()
    {
        ApplicationManager.StopDS4LightColour();
    }
    
}
