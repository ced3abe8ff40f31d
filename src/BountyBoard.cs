using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BountyBoard : MainMenuScreen
{
	[Header("Bounty Board")]
	[Tooltip("The buttons that will load missions")]
	public List<BountyButton> buttons;

	private GameObject mainmenu;

	[Tooltip("The button that sends the player back to the previous menu")]
	public Button backButton;

	[Tooltip("The image that displays a preview of the stage")]
	public Image previewImage;

	[Tooltip("The text that displays the stage description")]
	public Text levelText;

	[Tooltip("The text that displays the mission requirements")]
	public Text missionText;

	[Tooltip("The text that displays the reward for beating the mission")]
	public Text rewardText;

	[Tooltip("The text that displays the high score for the mission")]
	public Text scoreText;

	[Tooltip("The area that contains the reward for the highlighted mission")]
	public GameObject rewardField;

	[Tooltip("The area that contains the high score for the highlighted mission")]
	public GameObject scoreField;

	[Tooltip("The save file")]
	public PlayerSaveData playerStats;

	[Tooltip("The button that shuffles the missions")]
	public BountyButton shuffleButton;

	[Header("Debug")]
	[Tooltip("If true, shuffling the missions will not cost scrap")]
	public bool freeShuffle;

	private List<Text> buttonText = new List<Text>();
	private List<Mission> missions = new List<Mission>();
	private bool switching;

	private void Start()
	{
		mainmenu = GameObject.FindGameObjectWithTag("MainMenu");
		buttonText.Clear();

		for (int i = 0; i < buttons.Count; i++)
			buttonText.Add(buttons[i].GetComponentInChildren<Text>());
		switching = false;

		SaveLoadManager.LoadGame(playerStats);
		GetMissions();
	}

	private void OnEnable()
	{
		SaveLoadManager.LoadGame(playerStats);
	}

	// Assign a mission per button
	private void SpawnButton(int buttonCount)
	{
		Mission newMission = null;
		if (playerStats.missionNames.Count > buttonCount) // If there are missions that have been passed in
		{
			// No break, so if two missions share a name the last match wins.
			for (int i = 0; i < missions.Count; i++) // Find the passed mission
			{
				if (missions[i].name == playerStats.missionNames[buttonCount])
				{
					newMission = missions[i];
				}
			}

			if (newMission == null) // If it didn't find a mission, something went wrong so reshuffle
			{
				playerStats.missionNames.RemoveRange(buttonCount, playerStats.missionNames.Count - buttonCount);

				// The earlier buttons keep their names and only this one is saved back here, so the
				// following buttons see fewer saved names than their index and roll fresh missions.
				int rand = UnityEngine.Random.Range(0, missions.Count);
				newMission = missions[rand];
				playerStats.missionNames.Add(newMission.name);
			}
		}
		else // If there aren't any passed through, generate a random + send it back to stats
		{
			int rand = UnityEngine.Random.Range(0, missions.Count);
			newMission = missions[rand];
			playerStats.missionNames.Add(newMission.name);
		}

		// Called again on every shuffle, so old listeners must go or one click would fire every
		// past mission's handlers.
		buttons[buttonCount].GetComponent<Button>().onClick.RemoveAllListeners(); // Make sure it only has one event and clear its listeners

		buttons[buttonCount].bountyBoard = this;
		if (!buttons[buttonCount].overrideMission)
		{
			buttonText[buttonCount].text = (newMission.levelName + "\n- " + newMission.missionName + " -\n" + newMission.difficultyName).ToUpper(); // Change the button text to the mission name and difficulty
			// newMission is a local captured per call, so each button keeps its own mission even
			// after the list changes.
			buttons[buttonCount].GetComponent<Button>().onClick.AddListener(() => mainmenu.GetComponent<MainMenuScript>().ChooseScene(newMission.sceneName)); // Change the behavior of the button click
			buttons[buttonCount].GetComponent<Button>().onClick.AddListener(() => PlayerPrefs.SetString("Mission", newMission.name));
			buttons[buttonCount].GetComponent<Button>().onClick.AddListener(() => mainmenu.GetComponent<MainMenuScript>().GoToMenu("ShipSelectMenu"));
			buttons[buttonCount].mission = newMission;
			// Picks for later buttons draw from what is left, so there must be at least as many
			// missions as non-override buttons or Random.Range gets an empty list.
			missions.Remove(newMission); // Remove this mission so two buttons don't have the same one
		}
		else
		{
			buttonText[buttonCount].text = buttons[buttonCount].mission.levelName + "\n- " + buttons[buttonCount].mission.missionName + " -\n" + buttons[buttonCount].mission.difficultyName; // Change the button text to the mission name and difficulty
			// This lambda reads buttons[buttonCount].mission when clicked, not when wired, so a
			// later change to the override mission takes effect.
			buttons[buttonCount].GetComponent<Button>().onClick.AddListener(() => mainmenu.GetComponent<MainMenuScript>().ChooseScene(buttons[buttonCount].mission.sceneName)); // Change the behavior of the button click
			buttons[buttonCount].GetComponent<Button>().onClick.AddListener(() => PlayerPrefs.SetString("Mission", buttons[buttonCount].mission.name));
			buttons[buttonCount].GetComponent<Button>().onClick.AddListener(() => mainmenu.GetComponent<MainMenuScript>().GoToMenu("ShipSelectMenu"));
		}
	}

	public void UpdateDescription(Mission selectedMission)
	{
		previewImage.sprite = selectedMission.missionPreview;
		levelText.text = selectedMission.levelDescription.ToUpper();
		missionText.text = "MISSION: " + selectedMission.missionDescription.ToUpper();
		rewardText.text = "REWARD: " + selectedMission.reward + " SCRAP";
		rewardField.SetActive(true);
		scoreField.SetActive(true);
			
		int score = 0;
		bool scoreFound = false;
		for (int i = 0; i < SaveLoadManager.saveFile.highScores.Count; i++)
		{
			if (SaveLoadManager.saveFile.highScores[i].missionName == selectedMission.name)
			{
				scoreFound = true;
				score = SaveLoadManager.saveFile.highScores[i].score;
			}
		}

		// Adds a zero entry the first time a mission is highlighted, so later score lookups always
		// find one.
		if (!scoreFound)
		{
			SaveLoadManager.HighScore newScore;
			newScore.score = 0;
			newScore.missionName = selectedMission.name;
			SaveLoadManager.saveFile.highScores.Add(newScore);
			score = 0;
		}

		scoreText.text = "HIGH SCORE: " + score;

		previewImage.gameObject.SetActive(true);
	}

	public void BackHighlighted(string desc)
	{
		// Only the shuffle button's text carries the current scrap count.
		if (desc.Contains("SHUFFLE"))
		{
			desc += "\nHAVE: " + playerStats.scrap + " SCRAP";
		}
		previewImage.sprite = null;
		levelText.text = string.Empty;
		missionText.text = desc.ToUpper();
		rewardText.text = string.Empty;
		scoreText.text = string.Empty;
		rewardField.SetActive(false);
		scoreField.SetActive(false);
		previewImage.gameObject.SetActive(false);
	}

	public void GetMissions()
	{
		missions.Clear();
		List<Object> missionsToLoad = new List<Object>();
		// Every asset in the folder is cast to Mission below, so anything else placed there throws
		// an InvalidCastException.
		missionsToLoad = Resources.LoadAll("Missions").ToList(); // Gets all missions

		if (SteamFunctions.CheckStageDLC())
			missionsToLoad.AddRange(Resources.LoadAll("DLCMissions").ToList());

		foreach (Mission m in missionsToLoad) // Turn each mission into an actual mission class
			missions.Add(m);

		for (int i = 0; i < buttons.Count; i++)
		{
			SpawnButton(i);
		}

		SaveLoadManager.SaveGame(playerStats);
	}

	public void ShuffleMissions()
	{
		if (!switching)
		{
			// A shuffle costs 50 scrap; with 60 the player is left with 10, with 49 nothing
			// happens.
			if (playerStats.scrap >= 50 || freeShuffle)
			{
				// Clearing the saved names makes GetMissions roll new picks instead of restoring
				// the old ones.
				playerStats.missionNames.Clear();

				switching = true;
				StartCoroutine(Shuffle());

				if (!freeShuffle)
				{
					playerStats.scrap -= 50;
					string desc = shuffleButton.genericDescription;
					desc += "\nHAVE: " + playerStats.scrap + " SCRAP";
					missionText.text = desc.ToUpper();
				}

				// Saved right away so the cost and the cleared names persist even if the fade is
				// cut off.
				SaveLoadManager.SaveGame(playerStats);
			}
		}
	}

	public IEnumerator Shuffle()
	{
		// One shared flag; the first tween to finish ends the wait, which is fine since all use
		// the same 0.5 second length.
		bool fading = true;

		backButton.interactable = false;

		// Fade out button text and re-pick mission choices
		for (int i = 0; i < buttonText.Count; i++)
		{
			buttons[i].GetComponent<Button>().interactable = false;
			if (!buttons[i].overrideMission)
			{
				buttonText[i].DOFade(0f, 0.5f).OnComplete(delegate {
					fading = false;
				});
			}
		}

		// If every button overrides its mission, no fade starts and this loop never ends.
		while (fading)
		{
			yield return null;
		}

		GetMissions();
		fading = true;

		// Fade back in the new missions
		for (int i = 0; i < buttonText.Count; i++)
		{
			buttonText[i].DOFade(1f, 0.5f).OnComplete(delegate {
				fading = false;
			});
		}

		while (fading)
		{
			yield return null;
		}

		backButton.interactable = true;
		for (int i = 0; i < buttonText.Count; i++)
		{
			buttons[i].GetComponent<Button>().interactable = true;
		}
		switching = false;
	}
}
