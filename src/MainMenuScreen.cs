using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;

public class MainMenuScreen : MonoBehaviour {
    [Header("Menu Screen")]
    [Tooltip("The object that MainMenuScript uses to determine the cameras transform for this menu")]
    public GameObject cameraPos; //the position and rotation of the camera when viewing this menu

    [HideInInspector]
    public MenuState state;

    protected CanvasGroup menuCanvas; //the menu screen being edited, used to fade in when the menu is opened, and fade out when the menu is closed

    [HideInInspector]
    public Player playerControls;

    [Tooltip("The colliders that correspond to this menus buttons")]
    public List<GameObject> screenColliders = new List<GameObject>();

    /// <summary>
    /// menuCanvas is loaded lazily in MenuStart and MenuEnd too, because they may run before Start.
    /// </summary>
    void Start () {
        menuCanvas = GetComponent<CanvasGroup>();

        playerControls = ReInput.players.GetPlayer(0);
    }

    // Used for changing menu states, used when two different menus need to act in a certain way at certain times during the fade function, 
    //leading to them needing to being split into its own function
    public virtual void MenuStart() {
        if(menuCanvas == null) {
            menuCanvas = GetComponent<CanvasGroup>();
        }
        state = MenuState.FadingIn;

        menuCanvas.alpha = 0.0f;
        // The state only becomes Active when the fade ends, and killing the "MenuFade" id leaves
        // it at FadingIn.
        menuCanvas.DOFade(1.0f, 0.5f).OnComplete(() => {
            state = MenuState.Active;
        }).SetId("MenuFade"); //SetID makes it able to turn off individual tweens without touching the DOTween that uses similar chnages
    }

    public virtual void MenuEnd() {
        if (menuCanvas == null) {
            menuCanvas = GetComponent<CanvasGroup>();
        }
        state = MenuState.FadingOut;

        menuCanvas.DOFade(0.0f, 0.5f).OnComplete(() =>
        {
            state = MenuState.Inactive;
        }).SetId("MenuFade"); //SetID makes it able to turn off individual tweens without touching the DOTween that uses similar chnages
    }

    //Turns the colliders for this menu on and off, used to stop the USER from navigating through menus they shouldn't be able to
    public void ShowColliders() {
        for (int i = 0; i < screenColliders.Count; i++) {
            screenColliders[i].SetActive(true);
        }
    }

    public void HideColliders() {
        for (int i = 0; i < screenColliders.Count; i++) {
            screenColliders[i].SetActive(false);
        }
    }
}
