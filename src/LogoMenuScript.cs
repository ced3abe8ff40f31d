using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using Rewired;

public class LogoMenuScript : MainMenuScreen {
    [Header("Logos")]
    [Tooltip("The menu that the player is sent to after pressing start")]
    public MainMenuScreen nextMenu;

    [Tooltip("The logo that is present in the scene")]
    public GameObject logoText;
    [Tooltip("How far upwards the logo moves when going to the next menu")]
    public float logoYPos;
    [HideInInspector]
    public Vector3 logoTextPos;

    MainMenuScript menu;

    //buttons sounds
    [Tooltip("The audio profile that contains the sounds that are played when the start button is pressed")]
    public MenuButtonAudioProfile audioProfile;

    [Tooltip("The EventSystem that contols the main menu")]
    public EventSystem eventSystem;

    [Tooltip("The text that shows the URL for the store page in demo and trade show builds")]
    public GameObject PurchaseText;

    void Awake () {
        menu = transform.parent.GetComponent<MainMenuScript>();

        //gets the starting position of the logo, and sets the menu text inactive for later use
        if (logoTextPos == Vector3.zero) {
            logoTextPos = logoText.transform.position;
        }
        PurchaseText.SetActive(false);
    }
	
	void Update () {
        // Selection is cleared every frame, so only the submit button works on this screen.
        eventSystem.SetSelectedGameObject(null);

        //takes the player to the next screen
        if (playerControls.GetButtonDown("Menu Submit") && !menu.isFading) {
            SoundEffectManager.skipNext = false; //allows the sound effect manager to play the next sound event
            SoundEffectManager.PlaySound(audioProfile.selectSound);

            menu.GoToMenu(nextMenu);
        }
    }

    public override void MenuStart() {
        base.MenuStart();

        //logo is moved to its starting position

        ShortcutExtensions.DOMove(logoText.transform, logoTextPos, 1.0f);
    }
    public override void MenuEnd()
    {
        base.MenuEnd();

        //the logo is slided upwards the upwards position stored
        Vector3 newPos = new Vector3(logoTextPos.x, logoTextPos.y + logoYPos, logoTextPos.z);
        ShortcutExtensions.DOMove(logoText.transform, newPos, 1.0f);
    }

    //Purchase Text when app is a demo
    public void LaunchWebsite(string url) {
        Application.OpenURL(url);
    }
}
