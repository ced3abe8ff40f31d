/*
 * Runs the experience screen after a run. Awake collects parts that are neither unlocked nor
 * findable, sets the bar to the player's starting experience and calls FillBar. FillBar tweens the
 * bar one level at a time, with a fade between levels. Each level-up makes one random locked part
 * findable and spawns an unlock canvas for it. Pressing Submit before the buttons appear calls
 * FinishExpFill, which applies all remaining levels at once. In either path,
 * SaveLevelAndExperience finally shows the buttons, writes the level and experience, and saves.
 * Entry i of nextLevelExp is the experience needed to leave level i+1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using EZObjectPools;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityStandardAssets.ImageEffects;
using UnityEngine.EventSystems;

public class ExpCanvasScript : MonoBehaviour 
{
	[Tooltip("The bar that fills up based on the players experience points")]
	public CanvasGroup expBar;
	[Tooltip("The bar that fills up based on the players experience points")]
	public Image barFill;
	[Tooltip("The text that displays the players current level")]
	public Text levelText;
	[Tooltip("The text that displays the players current experience")]
	public Text expText;
	[Tooltip("The button that will take the player to the next menu")]
	public Button nextButton;
	[Tooltip("The button that will take the player to the previous menu")]
	public Button backButton;
	PlayerScript player;
	/// <summary>
	/// The experience carried into the current level. Each level gained subtracts that level's
	/// requirement.
	/// </summary>
	int totalExp;
	[Tooltip("The eventSystem that this menu uses")]
	public EventSystem eventSystem;
	/// <summary>
	/// True while the bar fades out and in between two levels. Update shows 0 progress during that
	/// time.
	/// </summary>
	bool fading;
	bool gotLevel;
	[Tooltip("The canvasgroup that shows up if the player unlocks a ship part")]
	public UnlockCanvasScript unlockedCanvasPrefab;
	[Tooltip("The menu that this canvasgroup is a part of")]
	public MenuScript menu;
	[Tooltip("The colliders that are used to use the mouse through the renderTexture")]
	public GameObject buttonColliders;
	[Tooltip("The AudioProfile that holds the sound that plays when the player levels up")]
	public AudioProfile audioProfile;

	static TweenCallback cn;
	/// <summary>
	/// Parts are drawn from this list without replacement, so each level-up reveals a different
	/// part until the list is empty.
	/// </summary>
	List<ShipPart> lockedParts = new List<ShipPart>();
	/// <summary>
	/// Stays true until SaveLevelAndExperience runs. Update uses it to detect when the tweens have
	/// finished.
	/// </summary>
	bool filling = true;
	
	// Use this for initialization
	void Awake ()
	{
		nextButton.gameObject.SetActive(false);
		backButton.gameObject.SetActive(false);
		gotLevel = false;
		player = ApplicationManager.player;

		for (int i = 0; i < player.partsList.Ships.Count; i++)
		{
            if (!player.partsList.Ships[i].partStatus.unlocked && !player.partsList.Ships[i].partStatus.findable)
            {
                lockedParts.Add(player.partsList.Ships[i]);
            }
        }

        for (int i = 0; i < player.partsList.Wings.Count; i++)
        {
            if (!player.partsList.Wings[i].partStatus.unlocked && !player.partsList.Wings[i].partStatus.findable)
            {
                lockedParts.Add(player.partsList.Wings[i]);
            }
        }
        for (int i = 0; i < player.partsList.Engines.Count; i++)
        {
            if (!player.partsList.Engines[i].partStatus.unlocked && !player.partsList.Engines[i].partStatus.findable)
            {
                lockedParts.Add(player.partsList.Engines[i]);
            }
        }
        levelText.text = "Level: " + player.playerLevel;

		// An index past the end of nextLevelExp means the player is at the highest level, so the
		// bar is shown full.
		int levelIndex = player.playerLevel -1 ;

		if (levelIndex < player.nextLevelExp.Count)
		{
			// For example, 50 starting experience against a 200 requirement gives a fill of 0.25.
			barFill.fillAmount =  (float)player.playerStartExp / (float)player.nextLevelExp[levelIndex];
		}
		else
		{
			barFill.fillAmount = 1;
		}

		totalExp = player.playerStartExp + player.playerEarntExp;
		FillBar();
	}
	void OnEnable ()
	{
		buttonColliders.SetActive(true);

		// When the screen is shown again after filling has finished, the next button is active and
		// gets selected again.
		if (!filling)
		{

			StartCoroutine(SelectButton());
		}

	}


	void OnDisable()
	{
		eventSystem.SetSelectedGameObject(null);
		buttonColliders.SetActive(false);
	}
	// Update is called once per frame
	void Update () 
	{
		// Skipping is only possible before the buttons appear, so once the results are saved,
		// Submit no longer calls FinishExpFill.
		if (player.playerControls.GetButtonDown("Menu Submit") && !nextButton.gameObject.activeInHierarchy)
		{
			FinishExpFill();
		}
		if (filling)
		{
			// DOTween returns null when no playing tween has this id. That happens when the last
			// fill completes, or on the first frame if FillBar started nothing because the player
			// was already at the highest level.
			if (DOTween.TweensById("ExpFill", true) == null)
			{
				SaveLevelAndExperience();
			}
		}
		if (!fading)
		{
			if (player.playerLevel - 1 >= player.nextLevelExp.Count)
			{
				// At the highest level, the last requirement is shown as full, as in 500/500.
				expText.text = player.nextLevelExp[player.nextLevelExp.Count-1].ToString() + "/" + player.nextLevelExp[player.nextLevelExp.Count-1].ToString();
			}
			else
			{
				// The number is taken from the current fill, so it counts up as the tween runs. A
				// fill of 0.5 against a 200 requirement shows 100/200.
				expText.text = Mathf.Round(barFill.fillAmount * player.nextLevelExp[player.playerLevel - 1]).ToString() + "/" + player.nextLevelExp[player.playerLevel - 1];
			}
		}
		else
		{
			expText.text = 0 + "/" + player.nextLevelExp[player.playerLevel - 1];
		}

	}
	
	void FillBar()
	{
		int levelIndex = player.playerLevel - 1;
		
		// At the highest level no tween is started, and Update saves on its first frame.
		if (player.playerLevel <= player.nextLevelExp.Count)
		{
			// Enough experience for a level-up fills the bar to full over 3 seconds. The rest of
			// the level-up happens when that tween completes.
			if (levelIndex < player.nextLevelExp.Count && totalExp >= player.nextLevelExp[levelIndex])
			{
				barFill.DOFillAmount(1f,3).OnComplete(new TweenCallback(() =>
				{
					player.playerLevel++;
					// levelIndex was captured before the increment, so this subtracts the
					// requirement of the level just completed.
					totalExp -= player.nextLevelExp[levelIndex];
					levelText.text = "Level: " + player.playerLevel;
					gotLevel = true;
					SoundEffectManager.PlaySound(audioProfile.defaultSound);

					if (lockedParts.Count > 0)
					{
						// The integer overload of Random.Range excludes the upper bound, so every
						// index in the list can be picked.
						int randPart = UnityEngine.Random.Range(0, lockedParts.Count);
						lockedParts[randPart].partStatus.findable = true;
						CreatePartCanvas(lockedParts[randPart]);
						lockedParts.RemoveAt(randPart);
					}

					// A further fill only happens if the new level still has a requirement.
					// Otherwise no ExpFill tween is left and Update saves.
					if (levelIndex < player.nextLevelExp.Count && player.playerLevel <= player.nextLevelExp.Count)
					{
						fading = true;
						// The bar fades out for 0.5 s, resets to empty and fades back in for 0.5
						// s. Then FillBar runs again for the next level. Every step has the
						// ExpFill id, so Update's check and FinishExpFill's Kill both see them.
						expBar.DOFade(0f, 0.5f).OnComplete(new TweenCallback(() =>
						{
							barFill.fillAmount = 0;
							
							expBar.DOFade(1,0.5f).OnComplete(new TweenCallback(() =>
							{
								fading = false;
								FillBar();
							})).SetId("ExpFill");
						})).SetId("ExpFill");
					}
					SaveLoadManager.SaveGame(player.playerStats);
				})).SetId("ExpFill");
				
				
			}
			else if (levelIndex < player.nextLevelExp.Count)
			{
				// The partial fill ends at totalExp / requirement and takes 3 seconds scaled by
				// the earned experience over the requirement. For example, earning 50 with 120
				// total against 200 ends at 0.6 and takes 0.75 s.
				barFill.DOFillAmount((float)totalExp / (float)player.nextLevelExp[levelIndex], 3 * ((float)player.playerEarntExp / (float)player.nextLevelExp[levelIndex])).OnComplete(new TweenCallback(() =>
				{

				})).SetId("ExpFill");
			}
		}
		
	}
	
	public void FinishExpFill()
	{
		// Kill without completion means the OnComplete callbacks above never run. This loop redoes
		// their level-ups instead.
		DOTween.Kill("ExpFill");
		// Killing a fade between two levels skips its callbacks, so the bar is shown again here.
		fading = false;
		expBar.alpha = 1;
		int levelIndex = player.playerLevel - 1;
		
		// For example, 450 experience against requirements 200 and 300 raises the player one
		// level, leaves 250, then stops because 250 < 300. The bar ends at 250/300.
		while (levelIndex < player.nextLevelExp.Count && (totalExp >= player.nextLevelExp[levelIndex]))
		{
			player.playerLevel++;
			totalExp -= player.nextLevelExp[levelIndex];
			levelText.text = "Level: " + player.playerLevel;
			gotLevel = true;
			if (lockedParts.Count > 0)
			{
				int randPart = UnityEngine.Random.Range(0, lockedParts.Count);
				lockedParts[randPart].partStatus.findable = true;
				CreatePartCanvas(lockedParts[randPart]);
				lockedParts.RemoveAt(randPart);
			}
			levelIndex = player.playerLevel - 1;
		}
		// The sound plays once however many levels were gained. gotLevel stays true from level-ups
		// the tweens already finished, so the sound plays in that case too.
		if (gotLevel)
		{
            SoundEffectManager.PlaySound(audioProfile.defaultSound);
		}

		if (levelIndex < player.nextLevelExp.Count)
		{

			barFill.fillAmount = (float)totalExp / (float)player.nextLevelExp[levelIndex];
		}
		else
		{
			barFill.fillAmount = 1;
		}
		// This is called directly because the killed tweens will not reach the save in Update.
		SaveLevelAndExperience();

	}

    void SaveLevelAndExperience()
    {
        SoundEffectManager.skipNext = true;
        nextButton.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
        StartCoroutine(SelectButton());
        // Experience beyond the highest level is not kept.
        if (player.playerLevel - 1 >= player.nextLevelExp.Count)
        {
            totalExp = 0;
        }

            player.playerStats.exp = totalExp;
        player.playerStats.level = player.playerLevel;
        SaveLoadManager.SaveGame(player.playerStats);
        if (ApplicationManager.steamEnabled)
        {
			// The stat and progress updates are sent while any of these three CheckAchievement
			// calls returns false.
			if (!SteamStatsAndAchievements.CheckAchievement("SECOND_RANK_1_3") ||
				!SteamStatsAndAchievements.CheckAchievement("TENTH_RANK_1_4") ||
				!SteamStatsAndAchievements.CheckAchievement("NINETEENTH_RANK_1_14"))
			{
        		SteamStatsAndAchievements.SetStat((int)StatsID.TOTAL_LEVELS, player.playerStats.level);
        		if (gotLevel)
        		{
				    // Below level 10, progress is shown toward the level-10 achievement. From 10
				    // to 18 it is shown toward the level-19 one.
				    if (player.playerStats.level < 10)
                    {
					    SteamFunctions.IndicateAchievementProgress("TENTH_RANK_1_4", (uint)player.playerStats.level, 10);
                    }
				    else if (player.playerStats.level < 19)
				    {
					    SteamFunctions.IndicateAchievementProgress("NINETEENTH_RANK_1_14", (uint)player.playerStats.level, 19);
				    }
			    }
            }
        }

        // Clearing this stops Update from saving again on later frames.
        filling = false;
    }

	void CreatePartCanvas (ShipPart newPart)
    {
		// Builds the preview for a newly findable part. The part is cloned under a clone of the
		// canvas's camera prefab, its rigidbodies are made kinematic, and it and all its children
		// are put on layer 17. Its particles are stopped and its "_R" child is hidden for wings
		// and engines. It starts at zero scale.
		GameObject canvasClone = Instantiate(unlockedCanvasPrefab.gameObject) ;
		UnlockCanvasScript cloneScript = canvasClone.GetComponent<UnlockCanvasScript>();
		ShipPart partClone = Instantiate(newPart.gameObject).GetComponent<ShipPart>();

		GameObject shipCam = Instantiate(cloneScript.cameraPrefab);

        foreach (Rigidbody r in partClone.GetComponentsInChildren<Rigidbody>())
        {
            r.isKinematic = true;
        }
        partClone.transform.SetParent(shipCam.transform);
		partClone.gameObject.layer = 17;
        foreach (Transform t in partClone.GetComponentsInChildren<Transform>())
        {
			t.gameObject.layer = 17;
        }
        foreach(ParticleSystem p in partClone.GetComponentsInChildren<ParticleSystem>())
        {
            p.Stop();
        }

        if (partClone.type == ShipPart.PartType.Wing)
        {
            partClone.transform.Find("Wing_R").gameObject.SetActive(false);
        }

        if (partClone.type == ShipPart.PartType.Engine)
        {
            partClone.transform.Find("Engine_R").gameObject.SetActive(false);
        }

		partClone.transform.localEulerAngles = Vector3.zero;
		if (partClone.type == ShipPart.PartType.Wing)
		{
			// Wings are placed 1.4 lower than other parts in front of the preview camera.
			partClone.transform.localPosition = new Vector3(0, -1.4f, 6);
		}
		else
		{
			partClone.transform.localPosition = new Vector3(0, 0, 6);
		}
		partClone.transform.localScale = new Vector3(0, 0, 0);
		cloneScript.transform.SetParent(menu.transform);
		cloneScript.partModel = partClone.GetComponent<ShipPart>();
		cloneScript.partText.text = newPart.displayName + " for " + newPart.unlockPrice + " Scrap!";
		cloneScript.scrapText.text = "Have: \n" + player.playerStats.scrap + " Scrap";
		cloneScript.transform.localPosition = new Vector3(0, 0, 0);
		cloneScript.transform.localEulerAngles = new Vector3(0, 0, 0);
		cloneScript.eventSystem = this.eventSystem;
		// Every new canvas is inserted at index 3 of menu.menus. When several parts are unlocked
		// in one session, later ones end up ahead of earlier ones in the list.
		menu.menus.Insert(3, cloneScript.GetComponent<CanvasGroup>());
	}


	/// <summary>
	/// Clears the selection, waits one frame, then selects the next button. The button may only
	/// have been activated this frame.
	/// </summary>
	IEnumerator SelectButton()
    {
		eventSystem.SetSelectedGameObject(null);
		yield return null; 
		eventSystem.SetSelectedGameObject(nextButton.gameObject);
	}
}
