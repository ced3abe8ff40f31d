/*
 * When the event system selects this button, it passes its row index to the selection menu's
 * SetRow.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShipSelectButton : MonoBehaviour, ISelectHandler {
	[Tooltip("The ship selection menu")]
	public ShipSelectionScript shipSelect;
	[Tooltip("The index for this buttons row")]
	public int rowindex;
	public void OnSelect(BaseEventData eventData) {
		shipSelect.SetRow(rowindex);
	}
}
