/*
 * Runs the purchase screen for one unlocked ship part. Awake enlarges the part model, chooses the
 * focused button from the player's scrap and fills the three stat bars; Update keeps the scrap
 * text current and spins the model. UnlockPart spends the scrap, marks the part unlocked in the
 * ship parts list, reports achievement progress and saves. It then calls NextMenu, which shrinks
 * the model before handing over to the parent MenuScript.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class UnlockCanvasScript : MonoBehaviour
{
    [Tooltip("The part that was unlocked")]
    public ShipPart partModel;
    [Tooltip("The text that displays the name of the part")]
    public Text partText;
    [Tooltip("The PartCamera prefab")]
    public GameObject cameraPrefab;
    [Tooltip("The Button that is used to purchase the part")]
    public Button buyButton;
    [Tooltip("The text on buyButton")]
    public Text buyButtonText;
    [Tooltip("The text that displays how much scrap the player has")]
    public Text scrapText;
    [Tooltip("The bars that display the stats for the stat confgurations")]
    public List<GameObject> statBars = new List<GameObject>();
    [Tooltip("The button that closes the menu without purchasing the part")]
    public Button cancelButton;
    [Tooltip("The players save data")]
    public PlayerSaveData saveData;
    [Tooltip("The ship part list")]
    public ShipPartsList shipList;
    [Tooltip("The AudioProfile that holds the sound that plays when a part is purchased")]
    public AudioProfile purchaseProfile;
    /// <summary>
    /// Set on the first UnlockPart call and never cleared, so repeated presses during the closing
    /// tween charge only once.
    /// </summary>
    bool purchased;

    [HideInInspector]
    public EventSystem eventSystem;

    void Awake()
    {
        // Engines scale to 4 and other parts to 2, over half a second.
        if (partModel.type == ShipPart.PartType.Engine)
            partModel.transform.DOScale(4.0f, 0.5f);
        else
            partModel.transform.DOScale(2.0f, 0.5f);

        // Without enough scrap, the buy button is disabled and focus goes to cancel, so selection
        // never rests on the disabled button.
        if (saveData.scrap < partModel.unlockPrice)
        {
            buyButton.interactable = false;
            buyButtonText.text = "Not Enough Scrap";
            StartCoroutine(SelectButton(cancelButton.gameObject));
        }
        else
        {
            StartCoroutine(SelectButton(buyButton.gameObject));
        }

        DisplayStats();
    }

    void Update()
    {
        scrapText.text = "Have: \n" + saveData.scrap + " Scrap";

        // Turns the model 30 degrees per second around its y axis.
        if (partModel != null)
            partModel.transform.Rotate(0, 30 * Time.deltaTime, 0);
    }

    public void UnlockPart()
    {
        if (!purchased)
        {
            purchased = true;

            // Takes the cost of the part from the players scrap
            saveData.scrap -= partModel.unlockPrice;

            SoundEffectManager.PlaySound(purchaseProfile.defaultSound);

            // Marks the part as unlocked in the ship parts list
            if (partModel.type == ShipPart.PartType.Ship)
            {
                // Every entry with the same internalName is marked, not only the first; findable
                // is cleared as well as unlocked being set.
                for (int s = 0; s < shipList.Ships.Count; s++)
                {
                    if (shipList.Ships[s].partStatus.internalName == partModel.partStatus.internalName)
                    {
                        shipList.Ships[s].partStatus.unlocked = true;
                        shipList.Ships[s].partStatus.findable = false;
                    }
                }
            }
            else if (partModel.type == ShipPart.PartType.Wing)
            {
                for (int w = 0; w < shipList.Wings.Count; w++)
                {
                    if (shipList.Wings[w].partStatus.internalName == partModel.partStatus.internalName)
                    {
                        shipList.Wings[w].partStatus.unlocked = true;
                        shipList.Wings[w].partStatus.findable = false;
                    }
                }
            }
            else if (partModel.type == ShipPart.PartType.Engine)
            {
                for (int e = 0; e < shipList.Engines.Count; e++)
                {
                    if (shipList.Engines[e].partStatus.internalName == partModel.partStatus.internalName)
                    {
                        shipList.Engines[e].partStatus.unlocked = true;
                        shipList.Engines[e].partStatus.findable = false;
                    }
                }
            }

            // One more owned part; the achievement block below reads the new total.
            ApplicationManager.totalParts++;

            // Update Steam Stats and Achievements
            if (ApplicationManager.steamEnabled && !SteamStatsAndAchievements.CheckAchievement("TWENTY_ONE_PARTS_1_6"))
            {
                SteamStatsAndAchievements.SetStat((int)StatsID.PARTS_AVAILABLE, ApplicationManager.totalParts);

                // Progress is reported only while the later achievement is still locked: below 10
                // parts toward the first, from 10 to 20 toward the second.
                if (ApplicationManager.totalParts < 10)
                    SteamFunctions.IndicateAchievementProgress("TEN_PARTS_1_5", (uint)ApplicationManager.totalParts, 8);
                else if (ApplicationManager.totalParts < 21)
                    SteamFunctions.IndicateAchievementProgress("TWENTY_ONE_PARTS_1_6", (uint)ApplicationManager.totalParts, 16);
            }

            // Saved before NextMenu, so the spent scrap and the unlock are stored even though the
            // menu change waits for a tween.
            SaveLoadManager.SaveGame(saveData);
            NextMenu();
        }
	}

    // Updates the stat bars to match the part being reviewed
    private void DisplayStats()
    {
        // Check if there is the nesscery amount of stat bar icons to display the current build
        if (statBars[0].transform.childCount < partModel.speedStat + 3)
            Debug.LogWarning("Not enough stat bar icons to display current ship setup, create more stat bar icons");

        // Each bar shows stat + 3 icons; a speedStat of 2 turns on the first 5 children and hides
        // the rest. A shortfall is only logged, and every existing icon stays on.
        for (int s = 0; s < statBars[0].transform.childCount; s++)
        {
            if (s < partModel.speedStat + 3)
                statBars[0].transform.GetChild(s).gameObject.SetActive(true);
            else
                statBars[0].transform.GetChild(s).gameObject.SetActive(false);
        }

        // Check if there is the nesscery amount of stat bar icons to display the current build
        if (statBars[1].transform.childCount < partModel.turnStat + 3)
            Debug.LogWarning("Not enough stat bar icons to display current ship setup, create more stat bar icons");

        for (int t = 0; t < statBars[1].transform.childCount; t++)
        {
            if (t < partModel.turnStat + 3)
                statBars[1].transform.GetChild(t).gameObject.SetActive(true);
            else
                statBars[1].transform.GetChild(t).gameObject.SetActive(false);
        }

        // Check if there is the nesscery amount of stat bar icons to display the current build
        if (statBars[2].transform.childCount < partModel.rollStat + 3)
            Debug.LogWarning("Not enough stat bar icons to display current ship setup, create more stat bar icons");
        
        for (int r = 0; r < statBars[2].transform.childCount; r++)
        {
            if (r < partModel.rollStat + 3)
                statBars[2].transform.GetChild(r).gameObject.SetActive(true);
            else
                statBars[2].transform.GetChild(r).gameObject.SetActive(false);
        }
    }

    public void NextMenu()
    {
        // The menu change runs in the tween's completion callback, after the model has shrunk to 0
        // over half a second; the parent must carry a MenuScript.
        partModel.transform.DOScale(0, 0.5f).OnComplete(() =>
        {
            MenuScript currMenu = transform.parent.GetComponent<MenuScript>();
            currMenu.GoToNextMenu(true);
        });
        
    }

    // Clears the selection, waits a frame, then selects the given button
    IEnumerator SelectButton(GameObject button)
    {
        eventSystem.SetSelectedGameObject(null);
        // The wait puts the new selection one frame after the clear, outside Awake.
        yield return null;
        eventSystem.SetSelectedGameObject(button);
    }
}
