/*
 * Keeps an EventSystem selection alive for controller and keyboard navigation. Each frame it
 * remembers the selected object. When the selection has been null for more than one frame and the
 * last active controller is not a mouse, it selects the remembered object again. Other scripts can
 * pause this with stopReselect.
 */
using UnityEngine;
using UnityEngine.EventSystems ;
using Rewired;

public class EventManagerScript : MonoBehaviour
{
    private EventSystem eventSystem;
    private GameObject lastSelected;
    /// <summary>
    /// Counts frames with no selection. It is reset only after a reselect, not when a selection
    /// shows up again by other means.
    /// </summary>
    private int nullFrames;
	[HideInInspector]
	public bool stopReselect = false;
	[HideInInspector]
	public Player playerControls;

    // Use this for initialization
    private void Awake ()
    {
        eventSystem = GetComponent<EventSystem>();
        nullFrames = 0;
		playerControls = ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    void Update ()
    {
		Controller lastController =playerControls.controllers.GetLastActiveController();

        if(eventSystem.currentSelectedGameObject != null)
        {
            lastSelected = eventSystem.currentSelectedGameObject;
        }
        else if (!stopReselect && eventSystem.currentSelectedGameObject == null)
        {
			// Mouse users are allowed to have nothing selected. The case where no controller has
			// been used yet counts as non-mouse.
			if (lastController == null || lastController.type != ControllerType.Mouse)
			{
				nullFrames++;

				if (nullFrames > 1)// to fix weird controller stuff
				{
					// An object that is hidden, or has been destroyed, is not reselected. The
					// counter keeps rising until a usable object is remembered.
					if (lastSelected != null  && lastSelected.activeInHierarchy)
					{
                        
                        // The SoundEffectManager skipNext flag is raised just before the reselect.
                        SoundEffectManager.skipNext = true;
						eventSystem.SetSelectedGameObject(lastSelected);
						nullFrames = 0;
                    }
				}
			}
		}
	}
}
