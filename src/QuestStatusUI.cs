/*
 * Drops a quest status panel into place from 100 units above its anchor, and on HideStatus tweens
 * it back up and destroys it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class QuestStatusUI : MonoBehaviour {

	private Vector3 startPos;
	[Tooltip("How long it takes for the notification to move on and off screen")]
	public float moveTime;

	[Tooltip("The image that represents the players remaining time")]
	public Image questTimer;
	[Tooltip("The text that displays the quest progress")]
	public Text desc;

	private RectTransform rectTransform;

	// Use this for initialization
	private void Start () {
		rectTransform = GetComponent<RectTransform> ();
		// Both references are looked up here, replacing any values set in the inspector; the timer
		// must be on a direct child named QuestTimer.
		desc = GetComponentInChildren<Text> ();

		questTimer = transform.Find ("QuestTimer").GetComponent<Image> ();

		startPos = new Vector3 (0, Screen.height, 0);
		
		rectTransform.anchoredPosition = new Vector2 (-20, -20);
		// From() makes the tween start at y 100 and end at the -20 set just above.
		rectTransform.DOAnchorPosY (100, moveTime).From();
	}

	public void HideStatus () {
		rectTransform.DOAnchorPosY (100, moveTime).OnComplete (() => {
			Destroy (gameObject);
		});
	}
}
