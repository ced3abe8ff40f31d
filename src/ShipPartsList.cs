/*
 * Asset holding three editable lists of ship parts, Ships, Wings and Engines, creatable from the
 * Ships asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShipPartList", menuName = "Ships/New Ship Part List", order = 2)]
[ExecuteInEditMode]
public class ShipPartsList : ScriptableObject {
    public List<ShipPart> Ships = new List<ShipPart>();
    public List<ShipPart> Wings = new List<ShipPart>();
    public List<ShipPart> Engines = new List<ShipPart>();
}
