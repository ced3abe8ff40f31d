/*
 * Sets up the end-of-run screen. It wires the retry and menu buttons to the player's restart and
 * menu calls. When the player won, it relabels retry as Play Again and widens it. On each enable,
 * it picks a default selected button in the event system and shows the mouse colliders while the
 * canvas is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RetryCanvasScript : MonoBehaviour {

	private PlayerScript player;

	[Tooltip("Button that reloads the current game scene, child of this object")]
	public Button retryButton;
	[Tooltip("Button that opens the upgrades menu, child of this object")]
	public Button upgradeButton;
	[Tooltip("Button that returns player to the main menu, child of this object")]
	public Button menuButton;

	[Tooltip("The eventSystem that this menu uses")]
	public EventSystem eventSystem;

	[Tooltip("The colliders that are used to use the mouse through the renderTexture")]
	public GameObject buttonColliders;

	private GameObject highlightButton;

	// Use this for initialization
	private void Start () {
		player = ApplicationManager.player;

		retryButton.onClick.AddListener (delegate {
			player.RestartScene ();
		});

		menuButton.onClick.AddListener (delegate {
			player.GoToMenu ();
		});

		// On a win the menu button becomes the default selection; otherwise retry does.
		if (player.playerWon) {
			retryButton.GetComponentInChildren<Text> ().text = "Play Again";

			Vector2 sizeDelta = retryButton.GetComponent<RectTransform> ().sizeDelta;
			retryButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (175, sizeDelta.y); 
			highlightButton = menuButton.gameObject;
		} else {
			highlightButton = retryButton.gameObject;
		}
	}

	private void OnEnable () {
		SoundEffectManager.skipNext = true;
		// OnEnable runs before Start on the first enable, so selecting right away could use a
		// highlightButton that is still null.
		StartCoroutine (SelectRetryButton ());
		buttonColliders.SetActive (true);
	}

	private void OnDisable () {
		// The render-texture mouse colliders are active only while this canvas is.
		buttonColliders.SetActive (false);
	}

	private IEnumerator SelectRetryButton () {
		eventSystem.SetSelectedGameObject (null);
		// Waiting one frame lets Start assign highlightButton before it is selected; clearing
		// first drops any earlier selection.
		yield return null;
		eventSystem.SetSelectedGameObject (highlightButton);
	}
}
