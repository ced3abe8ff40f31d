/*
 * Shows and hides a menu screen's buttons by fading their graphics, and keeps the inherited state
 * field in step with the fades. MainMenuScript waits on that state, looping while it reads
 * FadingOut or FadingIn.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSelect : MainMenuScreen
{
    [Tooltip("The buttons that are displayed on the screen")]
    public List<Button> buttons = new List<Button>();

    public override void MenuStart()
    {
        // State is set before any tween starts, so a caller checking right after this call already
        // sees FadingIn.
        state = MenuState.FadingIn;
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].targetGraphic.color = new Color(buttons[i].targetGraphic.color.r, buttons[i].targetGraphic.color.g, buttons[i].targetGraphic.color.b, 0);
            buttons[i].gameObject.SetActive(true);
            // Every tween lasts 0.5 seconds, so only the last button's tween sets Active, once the
            // fade-in finishes.
            if (i == buttons.Count-1)
            {
                buttons[i].targetGraphic.DOFade(1, .5f).OnComplete(() => { state = MenuState.Active; }).SetId("MenuFade");
            }
            else
            {
                buttons[i].targetGraphic.DOFade(1, .5f).SetId("MenuFade");
            }
        }
    }
    public override void MenuEnd()
    {
        state = MenuState.FadingOut;
        for (int i = 0; i < buttons.Count; i++)
        {
            if (i == buttons.Count - 1)
            {
                // The last tween's callback marks the screen Inactive and deactivates every
                // button.
                buttons[i].targetGraphic.DOFade(0, .5f).OnComplete(() => { state = MenuState.Inactive; for (int j = 0; j < buttons.Count; j++) { buttons[j].gameObject.SetActive(false); } }).SetId("MenuFade");
            }
            else
            {
                buttons[i].targetGraphic.DOFade(0, .5f).SetId("MenuFade");
            }
        }
    }
}
