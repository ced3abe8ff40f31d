/*
 * Slides a quest notification down from the top edge of the screen, holds it for displayTime, then
 * slides it back up and destroys it. When a new notification starts, it first sends its sibling
 * notifications back off screen, so older ones leave as the new one arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;

public class QuestNotification : MonoBehaviour {

	private Vector3 startPos;
	[Tooltip("How long it takes for the notification to move on and off screen")]
	public float moveTime;
	[Tooltip("How long the notification stays on screen for")]
	public float displayTime;

	private bool moving;

	private RectTransform rectTransform;

	// Use this for initialization
	private void Start () {
		// GetComponentsInChildren also returns this object, hence the self check below.
		List<QuestNotification> otherQuests = new List<QuestNotification> ();
		otherQuests = transform.parent.GetComponentsInChildren<QuestNotification> ().ToList ();
		for (int i = 0; i < otherQuests.Count; i++) {
			if (otherQuests[i] != this) {
				// This runs before this object's own entry tween exists, so the Kill inside
				// MoveBack stops only the older notifications' entry tweens.
				otherQuests[i].MoveBack ();
			}
		}


		rectTransform = GetComponent<RectTransform> ();
		startPos = new Vector3 (0, Screen.height, 0);

		rectTransform.position = new Vector2(rectTransform.position.x, startPos.y);
		rectTransform.DOMoveY (0.82f*Screen.height, moveTime, false).OnComplete(() => {
			moving = false;
			StartCoroutine (WaitBeforeMoving ());
		}).SetId("QuestNotif");
	}

	/// <summary>
	/// Because moving is false during the entry tween, a newer notification can interrupt this one
	/// on its way in; once leaving, further calls are ignored.
	/// </summary>
	public void MoveBack () {
		if (!moving) {
			DOTween.Kill ("QuestNotif");
			moving = true;
			rectTransform.DOMoveY (startPos.y, moveTime, false).OnComplete (() => {
				Destroy (gameObject);
			});
		}
	}

	private IEnumerator WaitBeforeMoving () {
		yield return new WaitForSeconds (displayTime);
		MoveBack ();
	}
}
