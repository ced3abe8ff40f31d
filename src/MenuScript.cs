/*
 * Switches between menu screens held as CanvasGroups, either instantly or with an alpha
 * cross-fade, and can start a scene load or quit. Awake shows the first list entry and hides the
 * rest. Every switch then goes through SwitchMenu, which uses isFading to refuse a new switch
 * while a fade runs. A fade spends half of fadeTime fading out and half fading in, with the
 * EventSystem switched off during the fade-out so nothing is selected mid-fade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using System.Linq;
using Rewired;

public class MenuScript : MonoBehaviour {
    [Tooltip("If true, menus will fade in and out when switching")]
    public bool fadeMenus;
    [Tooltip("How long it takes for one menu to fade out, and another to fade in, only works if 'Fade Menus' is set to true")]
    public float fadeTime;
    [HideInInspector]
    public bool isFading;
    [HideInInspector]
    public CanvasGroup currentMenu;
    [Tooltip("The screens that are displayed in the main menu, the first menu in the list will be the one that is displayed first")]
    public List<CanvasGroup> menus = new List<CanvasGroup>();
    [HideInInspector]
    public PlayerScript player;
    [Tooltip("The EventSystem that controls what menu element is currently selected")]
    public EventSystem eventSystem;
    private string sceneToLoad;

    /// <summary>
    /// Needs at least one entry in menus, since menus[0] is read with no check.
    /// </summary>
    void Awake()
    {
        //find the player
        GameObject find_player = GameObject.FindGameObjectWithTag("Player");
        if (find_player != null)
        {
            player = find_player.GetComponent<PlayerScript>();
        }
        //get the first menu in the list
        currentMenu = menus[0];
        // Keeps SwitchMenu from acting until the first menu is fully shown.
        isFading = true;
        //turn off and reset all other menus in main menu
        for (int i = 1; i < menus.Count; i++)
        {
            menus[i].gameObject.SetActive(false);
            menus[i].alpha = 0;
        }
        menus[0].gameObject.SetActive(true);
        if (fadeMenus)
        {
            eventSystem.enabled = false;
            menus[0].alpha = 0;
            // With fadeTime 1 the first menu fades in over 0.5 seconds, and input returns only
            // when that finishes.
            menus[0].DOFade(1, fadeTime / 2.0f).OnComplete(() => {
                isFading = false;
                eventSystem.enabled = true;
            }).SetId("MenuFade");
        }
        else
        {
            isFading = false;
            menus[0].alpha = 1;
        }

        ApplicationManager.isPlayingMusic = true;
    }

    //the functions that switch menus
    public void GoToMenu(CanvasGroup nextMenu)
    {
        SwitchMenu(nextMenu, false);
    }
    public void GoToMenu(int nextMenuIndex)
    {
        SwitchMenu(menus[nextMenuIndex], false);
    }
    /// <summary>
    /// The loop does not stop at a match, so if two menus share a name the later one in the list
    /// wins.
    /// </summary>
    public void GoToMenu(string nextMenuName)
    {
        CanvasGroup nextMenu = null;
        for (int i = 0; i < menus.Count; i++)
        {
            if (menus[i].name == nextMenuName)
            {
                nextMenu = menus[i];
            }
        }
        if (nextMenu != null)
        {
            SwitchMenu(nextMenu, false);
        }
        else
        {
            Debug.Log("No Menu with the name " + nextMenuName + " exists");
        }
    }

    //go to the next menu in the list based on which menu is active, if the current menu is the last in the menu list do nothing
    public void GoToNextMenu(bool deleteCurrent)
    {
        // With three menus and the current one at index 1 this moves to index 2. At index 2, the
        // last entry, nothing happens.
        if (menus.IndexOf(currentMenu) < menus.Count-1)
        {
            SwitchMenu(menus[menus.IndexOf(currentMenu) + 1], deleteCurrent);
        }
    }

    /// <summary>
    /// previousMenu is captured before any change, because currentMenu is reassigned before the old
    /// menu can be removed from the list.
    /// </summary>
    void SwitchMenu(CanvasGroup nextMenu, bool deleteCurrent)
    {
        CanvasGroup previousMenu = currentMenu;
        // This only logs. The Contains check below is what stops the switch.
        if (!menus.Contains(nextMenu))
        {
            Debug.LogError(nextMenu + " is not in the menu list located in the " + name + "objects MenuScript component");
        }
        //if the script isnt currently switching scenes, proceed
        if (!isFading && menus.Contains(nextMenu))
        {
            // With fadeTime 0.8 the old menu fades out over 0.4 seconds, then the new one fades in
            // over 0.4 seconds. isFading stays true across both.
            if (fadeMenus)
            {
                isFading = true;
                eventSystem.enabled = false;
                menus[menus.IndexOf(currentMenu)].DOFade(0, fadeTime / 2.0f).OnComplete(() => {
                    menus[menus.IndexOf(currentMenu)].gameObject.SetActive(false);
                    menus[menus.IndexOf(nextMenu)].gameObject.SetActive(true);
                    // Input comes back as soon as the screens swap, before the fade-in ends, but
                    // currentMenu still names the old menu until the fade-in completes.
                    eventSystem.enabled = true;
                    menus[menus.IndexOf(nextMenu)].DOFade(1, fadeTime / 2.0f).OnComplete(() => {
                        isFading = false;
                        currentMenu = menus[menus.IndexOf(nextMenu)];
                        if (deleteCurrent)
                        {
                            // Removal shifts later entries down by one. From [A, B, C],
                            // GoToNextMenu(true) on A leaves [B, C], so B is then index 0 for
                            // GoToMenu(int).
                            menus.Remove(menus[menus.IndexOf(previousMenu)]);
                        }
                    }).SetId("MenuFade");
                }).SetId("MenuFade");
            }
            else
            {
                // The instant path swaps alpha and active state in one step, so isFading is never
                // set.
                menus[menus.IndexOf(currentMenu)].alpha = 0;
                menus[menus.IndexOf(currentMenu)].gameObject.SetActive(false);
                menus[menus.IndexOf(nextMenu)].alpha = 1;
                menus[menus.IndexOf(nextMenu)].gameObject.SetActive(true);
                currentMenu = menus[menus.IndexOf(nextMenu)];
                if (deleteCurrent)
                {
                    menus.Remove(menus[menus.IndexOf(previousMenu)]);
                }
            }
        }
    }

    //change the scene that will be switched to
    public void ChooseScene (string scene)
    {
        sceneToLoad = scene;
    }

    //when a button is pressed, load the designated scene
    public void GoToScene()
    {
        // Does nothing until ChooseScene has stored a name. Otherwise the current menu fades out
        // first, and the analytics event and scene load run in that fade's completion callback.
        if (sceneToLoad != null)
        {
            menus[menus.IndexOf(currentMenu)].DOFade(0, fadeTime / 2.0f).OnComplete(() =>
            {
                Analytics.CustomEvent("SessionStarted");
                isFading = false;
                ApplicationManager.LoadScene(sceneToLoad);
            });
        }
    }

    //display an object
    public void ShowObject(GameObject target)
    {
        target.SetActive(true);
    }
    //hide an object
    public void HideObject(GameObject target)
    {
        target.SetActive(false);
    }

    public void SaveControls()
    {
        // Saves only when Rewired has a user data store.
        if (ReInput.userDataStore != null)
        {
            ReInput.userDataStore.Save();
        }
    }

    //quitting the game
    public void QuitGame()
    {
        ApplicationManager.QuitGame();
    }
}
