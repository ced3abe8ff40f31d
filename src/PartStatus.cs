/*
 * Serializable record of one ship part's save-file name and its DLC, unlocked and purchasable
 * flags.
 */
using UnityEngine;

[System.Serializable]
public class PartStatus {
    [Tooltip("What the save file refers to this part as")]
    public string internalName;
    [Tooltip("Is this part DLC")]
    public bool DLC;
    [Tooltip("Is this part unlocked")]
    public bool unlocked;
    [Tooltip("Can this part be purchased")]
    public bool findable;
}
