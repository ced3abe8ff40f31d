/*
 * When the event system selects this button, it asks its bounty board to show the assigned
 * mission's details, or, with no mission, this button's own generic text. Nothing in this class
 * assigns the board reference, so it must be set before selection. The Button component is looked
 * up once at startup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Attached to every mission button in BountyBoard.
/// </summary>
public class BountyButton : MonoBehaviour, ISelectHandler
{
    /// <summary>
    /// Set automatically
    /// </summary>
    [HideInInspector]
    public BountyBoard bountyBoard;
    /// <summary>
    /// The mission that's assigned to this button
    /// </summary>
    [Tooltip("The mission that's assigned to this button")]
    public Mission mission;
    /// <summary>
    /// What the menu displays when this button is highlighted, assuming this button doesn't have a mission assigned to it
    /// </summary>
    [Tooltip("What the menu displays when this button is highlighted, assuming this button doesn't have a mission assigned to it")]
    public string genericDescription;
    /// <summary>
    /// If true, this button will display the mission manually passed in instead of the one assigned to it by BountyBoard
    /// </summary>
    [Tooltip("If true, this button will display the mission manually passed in instead of the one assigned to it by BountyBoard")]
    public bool overrideMission;
    /// <summary>
    /// Set automatically
    /// </summary>
    [HideInInspector]
    public Button button;

    void Awake()
    {
        // This stays null if the GameObject has no Button component.
        button = GetComponent<Button>();
    }

    /// <summary>
    /// With no board set, selection does nothing and the displayed text stays unchanged.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        // When this button is selected...
        if (bountyBoard != null)
        {
            // If this button has a mission assigned to it,  this button to show the mission conents
            if (mission != null)
            {
                bountyBoard.UpdateDescription(mission);
            }
            // Otherwise, show the generic description
            else
            {
                // A null mission always leads here, and the generic text is passed as is, even
                // when empty.
                bountyBoard.BackHighlighted(genericDescription);
            }
        }
    }
}
