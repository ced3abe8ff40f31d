using System.Collections.Generic;
using UnityEngine;

//saves the player's data

public class PlayerSaveData : MonoBehaviour
{
    //scrap is currency
    [HideInInspector]
    public int scrap;
    //current parts in use
    [HideInInspector]
    public ShipPartsList shipParts;
    //short for experience level
    [HideInInspector]
    public int level;
    //short for experience points
    [HideInInspector]
    public int exp;
    [HideInInspector]
    public PlayerScript player;
    //active missions
    [HideInInspector]
    public List<string> missionNames = new List<string>();
    public List<string> missionNamesDemo = new List<string>();
}
