/*
 * Runs an options screen with three pages (graphics, sound and gameplay) that sit side by side in
 * one container, which slides so the chosen page is in view. Opening the menu reads the saved
 * options through SaveLoadManager into working values: indices into cached resolution, quality and
 * display lists, and volume floats. Left and right input on the selected control then steps these
 * values every frame. ApplyOptions copies the working values into the options file and saves it.
 * LeaveMenu puts back the saved state for anything not applied and removes the listeners that
 * ReloadMenu added, so the next opening starts clean.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class OptionsMenuScript : MonoBehaviour {
    [Tooltip("The GameObject that contains the colliders used for mouse input on the graphics menu")]
    public GameObject graphicsCollider;
    [Tooltip("The GameObject that contains the colliders used for mouse input on the sound menu")]
    public GameObject soundCollider;
    [Tooltip("The GameObject that contains the colliders used for mouse input on the gameplay menu")]
    public GameObject gameplayCollider;
    [Tooltip("The button that switches to the graphics menu")]
    public Button graphicsButton;
    [Tooltip("The button that switches to the sound menu")]
    public Button soundButton;
    [Tooltip("The button that switches to the gameplay menu")]
    public Button gameplayButton;
    [Tooltip("The GameObject that holds the submenus")]
    public GameObject menuContainer;
    [Tooltip("The dropdown menu that changes resolution")]
    public Button resolutionMenu;
    /// <summary>
    /// Filled once from Screen.resolutions. resolutionIndex is the chosen entry, which reaches the
    /// screen only through ChangeMonitor.
    /// </summary>
    private List<Resolution> resolutionList = new List<Resolution>();
    private int resolutionIndex;
    [Tooltip("The toggle that switches between fullscreen and windowed")]
    public Toggle fullscreenToggle;
    [Tooltip("The toggle that inverts vertical input")]
    public Toggle invertYToggle;
    [Tooltip("The toggle that hides the players score during gameplay")]
    public Toggle scoreToggle;
    [Tooltip("The toggle that hides the players score during gameplay")]
    public Toggle notifToggle;
    public Button controlsButton;
    [Tooltip("The button that changes what screen the game is being displayed on")]
    public Button monitorMenu;
    [Tooltip("The button that changes what screen the game is being displayed on")]
    public Button monitorMenuL;
    [Tooltip("The button that changes what screen the game is being displayed on")]
    public Button monitorMenuR;
    [Tooltip("The collider that lets monitorMenuL be clicked on in the main menu")]
    public GameObject monitorMenuLCollider;
    [Tooltip("The collider that lets monitorMenuR be clicked on in the main menu")]
    public GameObject monitorMenuRCollider;
    /// <summary>
    /// monitorIndex is the display shown as chosen. monitorIndexCurrent is the one last loaded or
    /// applied, so ApplyOptions can tell whether the display changed.
    /// </summary>
    private List<Display> monitorList = new List<Display>();
    private int monitorIndex;
    private int monitorIndexCurrent;
    [Tooltip("The dropdown menu that changes graphics quality")]
    public Button qualityMenu;
    private List<string> qualityNames = new List<string>();
    private int qualityIndex;
    [Tooltip("The button that changes the master volume")]
    public Button masterVolumeButton;
    [Tooltip("The button that changes the music volume")]
    public Button musicVolumeButton;
    [Tooltip("The button that changes the effect volume")]
    public Button effectVolumeButton;
    /// <summary>
    /// Each volume runs from 0 to 1 in steps of 0.1 and is shown as a whole number from 0 to 10.
    /// </summary>
    private float masterVolumeValue;
    private float musicVolumeValue;
    private float effectVolumeValue;
    [Tooltip("The sound that will be played when the effect slider is changed")]
    public AudioClip effectChangeSound;
    [Tooltip("The button that deletes the save data")]
    public Button deleteButton;
    [Tooltip("The button that applies the changes made")]
    public Button applyButton;
    [Tooltip("The button that returns to the previous menu")]
    public Button backButton;
    [Tooltip("The button that reverts settings to their default state")]
    public Button defaultButton;
    [Tooltip("Message that is displayed on screen when player deletes their save data")]
    public string deleteText;
    [Tooltip("The mouse input collider for the notifications button")]
    public ScreenMenuHitbox scoreNotifCollider;
    [Tooltip("The mouse input collider for the delete button")]
    public ScreenMenuHitbox deleteCollider;
    /// <summary>
    /// Set by DeleteSaveData. OnGUI shows the message while this is set, and Update clears it after
    /// two seconds.
    /// </summary>
    private bool displayDeleteMessage;
    private float displayDeleteTimer;
    private EventSystem eventSystem;
    /// <summary>
    /// Frame time is measured with realtimeSinceStartup, which does not depend on Time.timeScale.
    /// </summary>
    private float timeFrameCurrent;
    private float timeFrameLast;
    private float pausedDeltaTime;
    [Tooltip("The audio profile that contains the sounds that are played when lists are scrolled through")]
    public MenuButtonAudioProfile audioProfile;
    /// <summary>
    /// Set only outside MenuScene. While it is non-null, PlaySound and the volume previews use it
    /// instead of SoundEffectManager.audioSource.
    /// </summary>
    private AudioSource gameplayAudioSource;
    private MainMenuScreen basicMenu;

    void OnEnable () {
        ApplicationManager.CheckSteam();

        // Supplies playerControls, which CheckIncrementSettings polls every frame.
        basicMenu = GetComponent<MainMenuScreen>();
        eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        timeFrameCurrent = Time.realtimeSinceStartup;

        // Hiding the toggle makes it inactive in the hierarchy, and both the layout below and
        // ShowGameplay's navigation branch on that.
        if (ApplicationManager.steamEnabled == false) {
            notifToggle.gameObject.SetActive(false);
            notifToggle.interactable = false;
        }

        if (ApplicationManager.GetSceneName() == "MenuScene") {
            GetComponent<MainMenuScreen> ().cameraPos = GameObject.Find ("Screen3").transform.Find ("Camera Position").gameObject;

            // With the notifications toggle hidden, the delete button moves up into the toggle's
            // row. The shared hitbox is pointed at the delete button, and the delete button's own
            // collider is switched off so the button has only one hitbox.
            if (!notifToggle.gameObject.activeInHierarchy) {
                deleteButton.transform.localPosition = new Vector3 (deleteButton.transform.localPosition.x, notifToggle.transform.localPosition.y, 0);
                scoreNotifCollider.button = deleteButton.gameObject;
                deleteCollider.gameObject.SetActive (false);
            } else {
                scoreNotifCollider.button = notifToggle.gameObject;
                deleteCollider.gameObject.SetActive (true);
            }
        } else {
            // The delete button exists only in MenuScene. Elsewhere it is hidden and made
            // non-interactable, which also sends ShowGameplay down a branch that skips it.
            deleteButton.gameObject.SetActive (false);
            deleteButton.interactable = false;
            gameplayAudioSource = SoundEffectManager.audioSourcePaused;
        }

        // ReloadMenu attaches the fullscreen and back listeners. LeaveMenu and ResetToDefault
        // remove them, so each opening holds one set.
        ReloadMenu ();
        SoundEffectManager.skipNext = true;

        // Reopening on the graphics page is decided by where the container sits: ShowGraphics
        // moves it to the negated position of child 0; anywhere else the gameplay page opens.
        if (menuContainer.transform.localPosition == -menuContainer.transform.GetChild (0).localPosition) {
            // Selection is made through a coroutine so it lands a frame after the selection is
            // cleared.
            StartCoroutine (SelectButton (resolutionMenu.gameObject));
            ShowGraphics(true);
        } else {
            StartCoroutine (SelectButton (invertYToggle.gameObject));
            ShowGameplay();
        }
    }

    void Update() {
        // On the first frame, timeFrameLast is the time recorded in OnEnable, so the first step
        // covers the time since the menu opened.
        timeFrameLast = timeFrameCurrent;
        timeFrameCurrent = Time.realtimeSinceStartup;
        pausedDeltaTime = timeFrameCurrent - timeFrameLast;

        if (displayDeleteMessage) {
            displayDeleteTimer += pausedDeltaTime;

            // After two seconds of real time, for example about 120 frames at 60 fps, the delete
            // message stops drawing.
            if (displayDeleteTimer >= 2) {
                displayDeleteMessage = false;
            }
        }

        CheckIncrementSettings ();
    }

    /// <summary>
    /// Navigation is a struct, so each value is read, changed and assigned back; changing only the
    /// copy would have no effect. The tab buttons point down to the page's first control, and the
    /// bottom buttons point up to its last one.
    /// </summary>
    public void ShowGraphics(bool instant) {
        Navigation graphicsNav = graphicsButton.navigation;
        Navigation soundNav = soundButton.navigation;
        Navigation gameplayNav = gameplayButton.navigation;

        graphicsNav.selectOnDown = resolutionMenu;
        soundNav.selectOnDown = resolutionMenu;
        gameplayNav.selectOnDown = resolutionMenu;

        graphicsButton.navigation = graphicsNav;
        soundButton.navigation = soundNav;
        gameplayButton.navigation = gameplayNav;


        Navigation backNav = backButton.navigation;
        Navigation applyNav = applyButton.navigation;
        Navigation defaultNav = defaultButton.navigation;

        backNav.selectOnUp = qualityMenu;
        applyNav.selectOnUp = qualityMenu;
        defaultNav.selectOnUp = qualityMenu;

        backButton.navigation = backNav;
        applyButton.navigation = applyNav;
        defaultButton.navigation = defaultNav;

        // When the collider objects are assigned, only the shown page's mouse colliders are
        // active.
        if (graphicsCollider != null) {
            graphicsCollider.SetActive (true);
            soundCollider.SetActive (false);
            gameplayCollider.SetActive (false);
        }

        // The instant branch puts the container exactly at the position that OnEnable tests. The
        // tween ends at the same spot over 0.5 s, and DOTween's SetUpdate(true) lets it run
        // independent of Time.timeScale.
        if (instant) {
            menuContainer.transform.localPosition = -menuContainer.transform.GetChild (0).localPosition;
        } else {
            menuContainer.transform.DOLocalMove (-menuContainer.transform.GetChild (0).localPosition, 0.5f).SetUpdate(true); 
        }
    }

    /// <summary>
    /// Same steps as ShowGraphics, but the links go to the master and effect volume buttons, and
    /// the container moves to child 1.
    /// </summary>
    public void ShowSound() {
        Navigation graphicsNav = graphicsButton.navigation;
        Navigation soundNav = soundButton.navigation;
        Navigation gameplayNav = gameplayButton.navigation;

        Navigation backNav = backButton.navigation;
        Navigation applyNav = applyButton.navigation;
        Navigation defaultNav = defaultButton.navigation;

        graphicsNav.selectOnDown = masterVolumeButton;
        soundNav.selectOnDown = masterVolumeButton;
        gameplayNav.selectOnDown = masterVolumeButton;

        graphicsButton.navigation = graphicsNav;
        soundButton.navigation = soundNav;
        gameplayButton.navigation = gameplayNav;

        backNav.selectOnUp = effectVolumeButton;
        applyNav.selectOnUp = effectVolumeButton;
        defaultNav.selectOnUp = effectVolumeButton;

        backButton.navigation = backNav;
        applyButton.navigation = applyNav;
        defaultButton.navigation = defaultNav;

        if (soundCollider != null) {
            graphicsCollider.SetActive (false);
            soundCollider.SetActive (true);
            gameplayCollider.SetActive (false);
        }

        menuContainer.transform.DOLocalMove (-menuContainer.transform.GetChild(1).localPosition, 0.5f).SetUpdate(true); 
    }

    public void ShowGameplay() {
        Navigation graphicsNav = graphicsButton.navigation;
        Navigation soundNav = soundButton.navigation;
        Navigation gameplayNav = gameplayButton.navigation;

        graphicsNav.selectOnDown = invertYToggle;
        soundNav.selectOnDown = invertYToggle;
        gameplayNav.selectOnDown = invertYToggle;

        graphicsButton.navigation = graphicsNav;
        soundButton.navigation = soundNav;
        gameplayButton.navigation = gameplayNav;


        // Besides the bottom buttons, the controls, delete and notification entries are rewired
        // here because either of the last two may be hidden.
        Navigation backNav = backButton.navigation;
        Navigation applyNav = applyButton.navigation;
        Navigation defaultNav = defaultButton.navigation;
        Navigation controlsNav = controlsButton.navigation;
        Navigation deleteNav = deleteButton.navigation;
        Navigation notifNav = notifToggle.navigation;

        // Four cases decide which control sits last on the page. For example, in MenuScene without
        // Steam only the delete button is active, so the bottom buttons go up to it and it links
        // up to controls.
        if (deleteButton.gameObject.activeInHierarchy && notifToggle.gameObject.activeInHierarchy) {
            backNav.selectOnUp = deleteButton;
            applyNav.selectOnUp = deleteButton;
            defaultNav.selectOnUp = deleteButton;
            controlsNav.selectOnDown = notifToggle;
            deleteNav.selectOnUp = notifToggle;
        } else if (!deleteButton.gameObject.activeInHierarchy && notifToggle.gameObject.activeInHierarchy) {
            backNav.selectOnUp = notifToggle;
            applyNav.selectOnUp = notifToggle;
            defaultNav.selectOnUp = notifToggle;
            controlsNav.selectOnDown = notifToggle;
            // With no delete button below it, the notifications toggle becomes the last row and
            // leads down to Apply.
            notifNav.selectOnDown = applyButton;
        } else if (deleteButton.gameObject.activeInHierarchy && !notifToggle.gameObject.activeInHierarchy) {
            backNav.selectOnUp = deleteButton;
            applyNav.selectOnUp = deleteButton;
            defaultNav.selectOnUp = deleteButton;
            deleteNav.selectOnUp = controlsButton;
            controlsNav.selectOnDown = deleteButton;
        } else {
            backNav.selectOnUp = controlsButton;
            applyNav.selectOnUp = controlsButton;
            defaultNav.selectOnUp = controlsButton;
            controlsNav.selectOnDown = applyButton;
        }

        backButton.navigation = backNav;
        applyButton.navigation = applyNav;
        defaultButton.navigation = defaultNav;
        controlsButton.navigation = controlsNav;
        deleteButton.navigation = deleteNav;
        notifToggle.navigation = notifNav;

        if (gameplayCollider != null) {
            graphicsCollider.SetActive (false);
            soundCollider.SetActive (false);
            gameplayCollider.SetActive (true);
        }

        menuContainer.transform.DOLocalMove (-menuContainer.transform.GetChild (2).localPosition, 0.5f).SetUpdate(true);
    }

    /// <summary>
    /// Each list is filled only while it is empty, so later calls keep the first lists they got.
    /// LoadOptions runs before CheckFullScreen because CheckFullScreen reads the fullscreen toggle
    /// that LoadOptions sets. Both run before the listener is attached, so loading the toggle does
    /// not trigger it.
    /// </summary>
    public void ReloadMenu() {
        if (resolutionList.Count == 0) {
            resolutionList = Screen.resolutions.ToList (); //get all resolutions
        }

        if (qualityNames.Count == 0) {
            qualityNames = QualitySettings.names.ToList(); //get all quality levels
        }

        if (monitorList.Count == 0) {
            monitorList = Display.displays.ToList ();
        }

        LoadOptions ();
        CheckFullScreen (); //check if we're in fullscreen or not

        //attach event listeners
        fullscreenToggle.onValueChanged.AddListener(delegate {
            CheckFullScreen();
        });

        backButton.onClick.AddListener(delegate {
            ToPreviousMenu();
        });
    }
        
    void LoadOptions() {
        SaveLoadManager.LoadOptions();

        // The loop does not break, so the last matching entry wins. If no entry matches,
        // resolutionIndex and the label keep their earlier values, which is 0 and the prefab text
        // on the first load.
        for (int i = 0; i < resolutionList.Count; i++) { //match a saved resolution to one available in the dropdown menu
            if (resolutionList[i].height == SaveLoadManager.optionsFile.screenRes.height) {
                if (resolutionList[i].width == SaveLoadManager.optionsFile.screenRes.width) {
                    resolutionIndex = i;
                    resolutionMenu.transform.Find ("Resolution Text").GetComponent<Text>().text = resolutionList [i].width + " x " + resolutionList [i].height;
                }
            }
        }

        fullscreenToggle.isOn = SaveLoadManager.optionsFile.fullscreen;
        invertYToggle.isOn = SaveLoadManager.optionsFile.invertY;
        scoreToggle.isOn = SaveLoadManager.optionsFile.hideScore;
        notifToggle.isOn = SaveLoadManager.optionsFile.scoreNotifs;

        // A saved quality level past the levels there are falls back to the first, as at start.
        if (SaveLoadManager.optionsFile.graphicsQuality < qualityNames.Count) {
            qualityIndex = SaveLoadManager.optionsFile.graphicsQuality;
        } else {
            qualityIndex = 0;
        }
        qualityMenu.transform.Find ("Quality Text").GetComponent<Text>().text = qualityNames [qualityIndex];

        // A saved display past the connected count falls back to 0. For example, a saved 2 with
        // two displays gives 0.
        if (SaveLoadManager.optionsFile.monitorIndex < Display.displays.Length) {
            monitorIndex = SaveLoadManager.optionsFile.monitorIndex;
        } else {
            monitorIndex = 0;
        }

        monitorIndexCurrent = monitorIndex;
        // The label counts from one, so index 0 reads "Monitor 1".
        monitorMenu.transform.Find ("Monitor Text").GetComponent<Text>().text = "Monitor " + (monitorIndex + 1);

        masterVolumeValue = SaveLoadManager.optionsFile.MasterVolume;
        musicVolumeValue = SaveLoadManager.optionsFile.MusicVolume;
        effectVolumeValue = SaveLoadManager.optionsFile.EffectVolume;
        // The label is the volume times ten, rounded. For example, 0.7 shows as 7.
        masterVolumeButton.transform.Find ("Volume Text").GetComponent<Text>().text = Mathf.RoundToInt(masterVolumeValue * 10).ToString();
        musicVolumeButton.transform.Find ("Volume Text").GetComponent<Text>().text = Mathf.RoundToInt(musicVolumeValue * 10).ToString();
        effectVolumeButton.transform.Find ("Volume Text").GetComponent<Text>().text = Mathf.RoundToInt(effectVolumeValue * 10).ToString();
    }

    /// <summary>
    /// The display is set again when the chosen size differs from the live screen, when fullscreen
    /// differs from the saved flag, or when the monitor differs from the last applied one. After
    /// that, every working value is copied into the options file and saved, and this is what
    /// LeaveMenu later keeps.
    /// </summary>
    public void ApplyOptions() {
        //apply all the selected options
        if (resolutionList [resolutionIndex].width != Screen.width || resolutionList [resolutionIndex].height != Screen.height || SaveLoadManager.optionsFile.fullscreen != fullscreenToggle.isOn || monitorIndexCurrent != monitorIndex) {	//does the resolution need to change?
            StartCoroutine(ChangeMonitor(monitorIndex, false));
            // Recording the applied display lets a later Apply skip the change when nothing else
            // differs.
            monitorIndexCurrent = monitorIndex;
        }

        QualitySettings.SetQualityLevel(qualityIndex);

        //make the changes permanent
        SaveLoadManager.optionsFile.screenRes.width = resolutionList [resolutionIndex].width;
        SaveLoadManager.optionsFile.screenRes.height = resolutionList [resolutionIndex].height;
        SaveLoadManager.optionsFile.fullscreen = fullscreenToggle.isOn;
        SaveLoadManager.optionsFile.monitorIndex = monitorIndex;
        SaveLoadManager.optionsFile.graphicsQuality = qualityIndex;
        SaveLoadManager.optionsFile.MasterVolume = masterVolumeValue;
        SaveLoadManager.optionsFile.MusicVolume = musicVolumeValue;
        SaveLoadManager.optionsFile.EffectVolume = effectVolumeValue;
        SaveLoadManager.optionsFile.invertY = invertYToggle.isOn;
        SaveLoadManager.optionsFile.hideScore = scoreToggle.isOn;
        SaveLoadManager.optionsFile.scoreNotifs = notifToggle.isOn;

        //then save them
        SaveLoadManager.SaveOptions();
    }

    /// <summary>
    /// Undoes any previews that were not applied. Music volume, display and quality go back to the
    /// saved file, the listeners come off, and the container snaps to the graphics page so the next
    /// OnEnable opens there.
    /// </summary>
    public void LeaveMenu() {
        // Music plays at master times music. For example, 0.5 and 0.8 give 0.4.
        ApplicationManager.SetMusicVolume (SaveLoadManager.optionsFile.MasterVolume * SaveLoadManager.optionsFile.MusicVolume);

        if (SaveLoadManager.optionsFile.screenRes.width != Screen.width || SaveLoadManager.optionsFile.screenRes.height != Screen.height || SaveLoadManager.optionsFile.fullscreen != fullscreenToggle.isOn || SaveLoadManager.optionsFile.monitorIndex != monitorIndex) {	//does the resolution need to change?
            StartCoroutine(ChangeMonitor(SaveLoadManager.optionsFile.monitorIndex, true));
        }

        QualitySettings.SetQualityLevel(SaveLoadManager.optionsFile.graphicsQuality);
        fullscreenToggle.onValueChanged.RemoveAllListeners();
        backButton.onClick.RemoveAllListeners();

        ShowGraphics(true);
    }

    /// <summary>
    /// Deletes the stored options, loads the options again, refills the menu from them and applies
    /// them at once: display from the file, and quality and music volume from the reloaded working
    /// values.
    /// </summary>
    public void ResetToDefault() {
        SaveLoadManager.DeleteOptions ();
        SaveLoadManager.LoadOptions ();
        // ReloadMenu adds its listeners again, so the ones added when the menu opened go first.
        fullscreenToggle.onValueChanged.RemoveAllListeners();
        backButton.onClick.RemoveAllListeners();
        ReloadMenu ();        			//submit them to the game

        // useSaveFile is true, so the resolution and fullscreen flag come from the reloaded
        // options file rather than the list index.
        StartCoroutine(ChangeMonitor(SaveLoadManager.optionsFile.monitorIndex, true));
        QualitySettings.SetQualityLevel(qualityIndex);
        ApplicationManager.SetMusicVolume(masterVolumeValue * musicVolumeValue);
    }

    void CheckFullScreen() {
        Navigation qualityNav = qualityMenu.navigation;
        Navigation fullscreenNav = fullscreenToggle.navigation;
        // The monitor buttons can be used only in fullscreen with more than one display: then
        // navigation passes through the monitor selector and its arrow colliders are on.
        if (fullscreenToggle.isOn == true && Display.displays.Length > 1) {
            // All three monitor controls are enabled together, and quality and fullscreen link
            // through the monitor selector.
            monitorMenu.interactable = true;
            monitorMenuL.interactable = true;
            monitorMenuR.interactable = true;

            qualityNav.selectOnUp = monitorMenu;
            fullscreenNav.selectOnDown = monitorMenu;

            if (monitorMenuLCollider != null) {
                monitorMenuLCollider.SetActive (true);
            }
            if (monitorMenuRCollider != null) {
                monitorMenuRCollider.SetActive (true);
            }
        } else {
            monitorMenu.interactable = false;
            monitorMenuL.interactable = false;
            monitorMenuR.interactable = false;

            // Without the monitor row, fullscreen and quality link to each other directly.
            qualityNav.selectOnUp = fullscreenToggle;
            fullscreenNav.selectOnDown = qualityMenu;

            if (monitorMenuLCollider != null) {
                monitorMenuLCollider.SetActive (false);
            }
            if (monitorMenuRCollider != null) {
                monitorMenuRCollider.SetActive (false);
            }
        }

        qualityMenu.navigation = qualityNav;
        fullscreenToggle.navigation = fullscreenNav;
    }

    /// <summary>
    /// Called by the back button's listener. In MenuScene it returns to the main menu canvas;
    /// otherwise it returns to the parent's pause menu.
    /// </summary>
    void ToPreviousMenu() {
        if (ApplicationManager.GetSceneName () == "MenuScene") {
            GameObject.Find ("MainMenuCanvas").GetComponent<MainMenuScript>().GoToMenu("MainMenu");
        } else {
            transform.parent.GetComponent<MenuScript>().GoToMenu("PauseMenu");
        }
    }

    /// <summary>
    /// The monitorIndex parameter hides the field of the same name. The index is stored under the
    /// "UnitySelectMonitor" PlayerPrefs key. The resolution is then set twice, a frame apart: first
    /// to 800x600 in the toggle's mode, then to the target.
    /// </summary>
    IEnumerator ChangeMonitor(int monitorIndex, bool useSaveFile) {
        PlayerPrefs.SetInt ("UnitySelectMonitor", monitorIndex);

        if (useSaveFile) {
            Screen.SetResolution (800, 600, fullscreenToggle.isOn);
            yield return null;
            // In the saved-file path, the final call uses the saved fullscreen flag, not the
            // toggle.
            Screen.SetResolution (SaveLoadManager.optionsFile.screenRes.width, SaveLoadManager.optionsFile.screenRes.height, SaveLoadManager.optionsFile.fullscreen);
        } else {
            Screen.SetResolution (800, 600, fullscreenToggle.isOn);
            yield return null;
            Screen.SetResolution (resolutionList [resolutionIndex].width, resolutionList [resolutionIndex].height, fullscreenToggle.isOn);
        }
    }

    /// <summary>
    /// Deletes the save, loads the game into playerStats, and restarts the two-second message timer
    /// that Update and OnGUI use.
    /// </summary>
    public void DeleteSaveData(PlayerSaveData playerStats) {
        SaveLoadManager.DeleteSave ();
        SaveLoadManager.LoadGame (playerStats);
        displayDeleteMessage = true;
        displayDeleteTimer = 0;
    }

    /// <summary>
    /// Runs every frame from Update. A Left or Right press on the selected control steps it. The
    /// direction comes from the sign of the raw axis, and a press with the axis at 0 changes
    /// nothing.
    /// </summary>
    void CheckIncrementSettings() {
        if (eventSystem.currentSelectedGameObject == resolutionMenu.gameObject) {
            if (basicMenu.playerControls.GetButtonDown ("Menu Left") || basicMenu.playerControls.GetButtonDown ("Menu Right")) {
                if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") > 0) {
                    ChangeResolution (true);
                } else if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") < 0) {
                    ChangeResolution (false);
                }

                // The highlight sound plays on any Left or Right press, even if the axis was 0 and
                // nothing changed.
                PlaySound(audioProfile.highlightSound);
            }
        }

        if (eventSystem.currentSelectedGameObject == monitorMenu.gameObject) {
            if (basicMenu.playerControls.GetButtonDown ("Menu Left") || basicMenu.playerControls.GetButtonDown ("Menu Right")) {
                if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") > 0) {
                    ChangeMonitorText (true);
                } else if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") < 0) {
                    ChangeMonitorText (false);
                }

                PlaySound(audioProfile.highlightSound);
            }
        }

        if (eventSystem.currentSelectedGameObject == qualityMenu.gameObject) {
            if (basicMenu.playerControls.GetButtonDown ("Menu Left") || basicMenu.playerControls.GetButtonDown ("Menu Right")) {
                if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") > 0) {
                    ChangeQuality (true);
                } else if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") < 0) {
                    ChangeQuality (false);
                }

                PlaySound(audioProfile.highlightSound);
            }
        }

        // The volume controls play no highlight sound, because their change methods play
        // effectChangeSound themselves.
        if (eventSystem.currentSelectedGameObject == masterVolumeButton.gameObject) {
            if (basicMenu.playerControls.GetButtonDown ("Menu Left") || basicMenu.playerControls.GetButtonDown ("Menu Right")) {
                if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") > 0) {
                    ChangeMasterVolume (true);
                } else if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") < 0) {
                    ChangeMasterVolume (false);
                }
            }
        }

        if (eventSystem.currentSelectedGameObject == musicVolumeButton.gameObject) {
            if (basicMenu.playerControls.GetButtonDown ("Menu Left") || basicMenu.playerControls.GetButtonDown ("Menu Right")) {
                if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") > 0) {
                    ChangeMusicVolume (true);
                } else if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") < 0) {
                    ChangeMusicVolume (false);
                }
            }
        }

        if (eventSystem.currentSelectedGameObject == effectVolumeButton.gameObject) {
            if (basicMenu.playerControls.GetButtonDown ("Menu Left") || basicMenu.playerControls.GetButtonDown ("Menu Right")) {
                if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") > 0) {
                    ChangeEffectVolume (true);
                } else if (basicMenu.playerControls.GetAxisRaw ("Horizontal Menu") < 0) {
                    ChangeEffectVolume (false);
                }
            }
        }
    }

    /// <summary>
    /// Wraps at both ends. With 5 resolutions, stepping up from index 4 gives 0, and stepping down
    /// from 0 gives 4. Only the label changes here.
    /// </summary>
    public void ChangeResolution(bool plus) {
        if (plus == true) {
            resolutionIndex++;

            if (resolutionIndex >= resolutionList.Count) {
                resolutionIndex = 0;
            }
        } else {
            resolutionIndex--;

            if (resolutionIndex < 0) {
                resolutionIndex = resolutionList.Count - 1;
            }
        }

        resolutionMenu.transform.Find ("Resolution Text").GetComponent<Text>().text = resolutionList [resolutionIndex].width + " x " + resolutionList [resolutionIndex].height;
    }

    /// <summary>
    /// Wraps like ChangeResolution, then moves to the display at once using the chosen resolution.
    /// monitorIndexCurrent stays as it was, so a later ApplyOptions still sees a change and sets
    /// the display again.
    /// </summary>
    public void ChangeMonitorText(bool plus) {
        if (plus == true) {
            monitorIndex++;

            if (monitorIndex >= monitorList.Count) { //we're at the max index, wrap around
                monitorIndex = 0;
            }
        } else {
            monitorIndex--;

            if (monitorIndex < 0) { //we're at the minimum index, wrap around
                monitorIndex = monitorList.Count - 1;
            }
        }

        monitorMenu.transform.Find ("Monitor Text").GetComponent<Text>().text = "Monitor " + (monitorIndex + 1);
        StartCoroutine(ChangeMonitor(monitorIndex, false));
    }

    /// <summary>
    /// Wraps like the other lists. The level only takes effect in ApplyOptions or ResetToDefault.
    /// </summary>
    public void ChangeQuality(bool plus) {
        if (plus == true) {
            qualityIndex++;

            if (qualityIndex >= qualityNames.Count) {
                qualityIndex = 0;
            }
        } else {
            qualityIndex--;

            if (qualityIndex < 0) {
                qualityIndex = qualityNames.Count - 1;
            }
        }

        qualityMenu.transform.Find ("Quality Text").GetComponent<Text>().text = qualityNames [qualityIndex];
    }

    /// <summary>
    /// Float steps of 0.1 are not exact, so the value can drift, for example to 0.7999999. The
    /// label rounds value times ten, and the clamps hold the range 0 to 1.
    /// </summary>
    public void ChangeMasterVolume(bool plus) {
        if (plus == true) {
            masterVolumeValue += 0.1f;

            if (masterVolumeValue >= 1) {
                masterVolumeValue = 1;
            }
        } else {
            masterVolumeValue -= 0.1f;

            if (masterVolumeValue < 0) {
                masterVolumeValue = 0;
            }
        }

        masterVolumeButton.transform.Find ("Volume Text").GetComponent<Text>().text = Mathf.RoundToInt(masterVolumeValue * 10).ToString();
        // Master volume scales music right away, so the change is heard as it is made.
        ApplicationManager.SetMusicVolume (masterVolumeValue * musicVolumeValue);

        // The sample sound plays only when one of the sources is idle, so repeated presses do not
        // pile sounds on top of each other.
        if ((gameplayAudioSource != null && !gameplayAudioSource.isPlaying) || !SoundEffectManager.audioSource.isPlaying) {
            PlaySound (effectChangeSound);
        }
    }

    public void ChangeMusicVolume(bool plus) {
        if (plus == true) {
            musicVolumeValue += 0.1f;

            if (musicVolumeValue >= 1) {
                musicVolumeValue = 1;
            }
        } else {
            musicVolumeValue -= 0.1f;

            if (musicVolumeValue < 0) {
                musicVolumeValue = 0;
            }
        }

        musicVolumeButton.transform.Find ("Volume Text").GetComponent<Text>().text = Mathf.RoundToInt(musicVolumeValue * 10).ToString();
        ApplicationManager.SetMusicVolume (masterVolumeValue * musicVolumeValue);
    }

    /// <summary>
    /// Nothing is pushed out here. The effect volume is used only as the PlaySound volume and saved
    /// by ApplyOptions.
    /// </summary>
    public void ChangeEffectVolume(bool plus) {
        if (plus == true) {
            effectVolumeValue += 0.1f;

            if (effectVolumeValue >= 1) {
                effectVolumeValue = 1;
            }
        } else {
            effectVolumeValue -= 0.1f;

            if (effectVolumeValue < 0) {
                effectVolumeValue = 0;
            }
        }

        effectVolumeButton.transform.Find ("Volume Text").GetComponent<Text>().text = Mathf.RoundToInt(effectVolumeValue * 10).ToString();

        if ((gameplayAudioSource != null && !gameplayAudioSource.isPlaying) || !SoundEffectManager.audioSource.isPlaying) {
            PlaySound (effectChangeSound);
        }
    }

    /// <summary>
    /// Plays at master times effect. For example, 1 and 0.5 play at half volume.
    /// </summary>
    void PlaySound(AudioClip audioClip) {
        if (gameplayAudioSource != null) {
            gameplayAudioSource.PlayOneShot (audioClip, masterVolumeValue * effectVolumeValue);
        } else {
            SoundEffectManager.audioSource.PlayOneShot (audioClip, masterVolumeValue * effectVolumeValue);
        }
    }

    /// <summary>
    /// Clears the selection, waits one frame, then selects the button.
    /// </summary>
    IEnumerator SelectButton(GameObject button) {
        eventSystem.SetSelectedGameObject (null);

        yield return null;

        eventSystem.SetSelectedGameObject (button);
    }

    //create a message that shows on screen
    void OnGUI() {
        if (displayDeleteMessage) {
            int width = Screen.width, height = Screen.height;

            GUIStyle style = new GUIStyle();

            // The strip and the font are both 2% of screen height, using integer division. For
            // example, a height of 1080 gives 21 pixels.
            Rect rect = new Rect(0, 0, width, height * 2 / 100);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = height * 2 / 100;
            style.normal.textColor = Color.cyan;
            GUI.Label(rect, deleteText, style);
        }
    }
}
