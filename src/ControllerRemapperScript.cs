/*
 * Ties Rewired's control remapping screen to the main menu's screen states: starting the menu
 * shows the object two levels up, an inactive state hides it again every frame, and ending the
 * menu saves the remapped controls when Rewired has a user data store.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Rewired.UI.ControlMapper;

public class ControllerRemapperScript : MainMenuScreen
{
    /// <summary>
    /// The Rewired ControlMapper that creates the menu that lets you remap controls
    /// </summary>
    [Header("Remapper")]
    [Tooltip("The Rewired ControlMapper that creates the menu that lets you remap controls")]
    public ControlMapper controlMapper;

    public void Update()
    {
        if(state == MenuState.Inactive)
        {
            transform.parent.parent.gameObject.SetActive(false);
        }
    }

    public override void MenuStart()
    {
        base.MenuStart();

        transform.parent.parent.gameObject.SetActive(true);
    }

    public override void MenuEnd()
    {
        base.MenuEnd();

        //Save options to a file if they are stored
        if (ReInput.userDataStore != null)
        {
            ReInput.userDataStore.Save();
        }
    }
}
