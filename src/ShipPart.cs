/*
 * Describes one ship, wing or engine part for the menus: its name, its unlock price and its effect
 * on speed, turning and rolling.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipPart : MonoBehaviour
{
    public enum PartType
    {
        Ship,
        Wing,
        Engine
    };

    /// <summary>
    /// On load, SaveLoadManager replaces this with the saved entry at the same list index when the
    /// save has one.
    /// </summary>
    public PartStatus partStatus;

    //Descriptions
    [Tooltip("What type of part this is")]
    public PartType type;
    [Tooltip("How much of an effect does this part have on the ships speed")]
    public int speedStat;
    [Tooltip("How much of an effect does this part have on the ships turning")]
    public int turnStat;
    [Tooltip("How much of an effect does this part have on the ships barrel rolling")]
    public int rollStat;

    [Tooltip("How much it costs to purchase this part")]
    public int unlockPrice;

    [Tooltip("What the menus refer to this part as")]
    public string displayName;
}
