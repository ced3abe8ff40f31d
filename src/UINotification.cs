/*
 * Places a notification in the first free slot among its siblings, slides it in from the left,
 * holds it for displayTime, then slides it off and destroys it. Each notification renames itself
 * to its slot, which is how later ones find gaps.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using DG.Tweening;

public class UINotification : MonoBehaviour
{
	Vector3 startPos;
	[Tooltip("How long it takes for the notification to move on and off screen")]
	public float moveTime;
	[Tooltip("How long the notification stays on screen for")]
	public float displayTime;

	RectTransform rectTransform;
	// Use this for initialization
	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		startPos = new Vector3(3, Screen.height * 0.75f);

		var all = transform.parent.GetComponentsInChildren<UINotification>().ToList();
		int missingNum = 0;
		for(int i = 0; i < all.Count; i++)
		{
			bool isThere = false;
			for(int f = 0; f < all.Count; f++)
			{
				// The whole name, so "Notification12" counts only as slot 12.
				if(all[f].name == "Notification" + i)
				{
					isThere = true;
				}
			}
			// Only the first gap counts; slot 0 never does, since missingNum 0 means none found.
			if(isThere == false && missingNum == 0)
			{
				missingNum = i;
			}
		}
		if(missingNum == 0)
		{
			missingNum = all.Count;
		}
		// Slot 1 sits at 75% of screen height and each further slot 17% lower, e.g. slot 3 at 41%.
		startPos -= new Vector3(0, missingNum * (Screen.height * 0.17f) - Screen.height * 0.17f);
		rectTransform.position = startPos;
		name = "Notification" + missingNum;

		rectTransform.DOLocalMoveX(-700, moveTime).From().OnComplete(() =>
			{StartCoroutine(WaitBeforeMoving());});

	
	}
	IEnumerator WaitBeforeMoving()
	{
		yield return new WaitForSeconds(displayTime);
		rectTransform.DOMoveX(-700, moveTime).OnComplete(() => { Destroy(gameObject); });
	}

}
