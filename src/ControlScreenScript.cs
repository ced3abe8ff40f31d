/*
 * On each enable, opens the Rewired ControlMapper for remapping and places two instruction panels
 * side by side, with the visible one at local x 0 and the other 800 units off to one side. Which
 * panel shows first depends on whether player 0's last active controller is a joystick. Menu Right
 * and Menu Left then slide both panels together with DOTween tweens that share the id
 * "ControlScreenMove". The onController flag records which panel is in view and lets each button
 * act only from the matching side.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Rewired.UI.ControlMapper;
using DG.Tweening;

public class ControlScreenScript : MainMenuScreen 
{
    [Header("Control Screen")]
    [Tooltip("How fast the images move when switching")]
    public float scrollSpeed;
    [Tooltip("The audio profile that contains the sound that plays when scrolling between contoll schemes")]
    public MenuButtonAudioProfile audioProfile;
    private GameObject ControllerScreen;
    private GameObject KeyboardScreen;
    private bool onController;
    [Tooltip("The Rewired ControlMapper that creates the menu that lets you remap controls")]
    public ControlMapper controlMapper;

    private void Awake()
    {
        // transform.Find matches the exact child name, and it returns null if the child is not
        // there. Reading .gameObject on that null throws.
        ControllerScreen = transform.Find("Controller Instructions").gameObject;
        KeyboardScreen = transform.Find("Keyboard Instructions").gameObject;
    }

    // Use this for initialization
    void OnEnable () 
    {
        playerControls = ReInput.players.GetPlayer(0);
        Controller lastController = playerControls.controllers.GetLastActiveController();
        controlMapper.Open();
        // A null last controller, when there has been no input yet, takes the keyboard layout
        // along with mouse and keyboard input.
        if (lastController != null && lastController.type == ControllerType.Joystick)
        {
            
            // A duration of 0 snaps the panels into place at once. The id lets Update kill these
            // tweens.
            ControllerScreen.transform.DOLocalMoveX(0,0).SetId("ControlScreenMove");
            KeyboardScreen.transform.DOLocalMoveX(800, 0).SetId("ControlScreenMove");
            onController = true;
        }
        else
        {
            ControllerScreen.transform.DOLocalMoveX(-800,0).SetId("ControlScreenMove");
            KeyboardScreen.transform.DOLocalMoveX(0, 0).SetId("ControlScreenMove");
            onController = false;
        }
    }

    void Update()
    {
        if (playerControls.GetButtonDown("Menu Right") && onController)
        {
            // Killing any running slide first stops old and new tweens from moving the same
            // transforms in opposite directions.
            DOTween.Kill("ControlScreenMove");
            // This is the fraction of the 800-unit trip still left, so the slide speed stays the
            // same when a slide reverses partway. With the keyboard panel at x 800 the fraction is
            // 1 and the slide takes the full scrollSpeed; at x 400 it is 0.5 and takes half as
            // long.
            float keyboardDist = ((KeyboardScreen.transform.localPosition.x) /800);
            ControllerScreen.transform.DOLocalMoveX(-800, scrollSpeed * keyboardDist).SetId("ControlScreenMove");
            KeyboardScreen.transform.DOLocalMoveX(0, scrollSpeed * keyboardDist).SetId("ControlScreenMove");
            onController = false;
            SoundEffectManager.PlaySound(audioProfile.highlightSound);


        }
        else if (playerControls.GetButtonDown("Menu Left") && !onController)
        {
            DOTween.Kill("ControlScreenMove");
            // This mirrors the keyboard case. The controller panel at -800 gives 1, and at -200 it
            // gives 0.25.
            float controllerDist = ((ControllerScreen.transform.localPosition.x)/ -800);
            ControllerScreen.transform.DOLocalMoveX(0, scrollSpeed * controllerDist).SetId("ControlScreenMove");
            KeyboardScreen.transform.DOLocalMoveX(800, scrollSpeed * controllerDist).SetId("ControlScreenMove");
            onController = true;
            SoundEffectManager.PlaySound(audioProfile.highlightSound);


        }
    }
}
