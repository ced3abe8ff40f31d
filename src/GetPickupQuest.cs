/*
 * Picks a random number of pickups to collect when the quest starts and adds it to the
 * description. SendQuestData counts each "GotPickup" message, and every UpdateQuest call advances
 * a timer, fills the radial timer and sets the quest to Failed or Completed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetPickupQuest : MiniQuest {
    [Tooltip("The minimum number of pickups that the player will be asked to preform")]
    public int minPickups;
    [Tooltip("The maximum number of pickups that the player will be asked to preform")]
    public int maxPickups;
    int pickupsRequired;
    int pickupCount;

    [Tooltip("How many seconds the player has to complete the mission")]
    public float timeLimit;
    float timer;

    protected override void Start() {
        base.Start();
        // The integer Random.Range excludes its upper bound, so 1 is added to let the count run
        // from minPickups to maxPickups.
        pickupsRequired = Random.Range(minPickups, maxPickups + 1);
        // The time limit is 1.5 times longer in every scene except AsteroidField, so 20 seconds
        // becomes 30.
        if (ApplicationManager.GetSceneName() != "AsteroidField") {
            timeLimit *= 1.5f;
        }

        description += "Get " + pickupsRequired + " pickups";
    }

    protected override void Update () {
        base.Update();
	}

    protected override void UpdateQuest() {
        timer += Time.deltaTime;
        // The fill runs from 1 down to 0 as time passes; with a 20 second limit and 5 seconds gone
        // it is 0.75.
        statusUI.questTimer.fillAmount = (timeLimit - timer) / timeLimit; //radial fill effect
        statusUI.desc.text = pickupCount + "/" + pickupsRequired;

        // Time running out is checked first, so if the limit is reached in the same frame as the
        // last pickup, the quest fails.
        if (timer >= timeLimit) {
            questStatus = QuestStatus.Failed;
            statusUI.questTimer.fillAmount = 0.0f;
        }else if(pickupCount >= pickupsRequired) {
            questStatus = QuestStatus.Completed;
            statusUI.questTimer.fillAmount = 0.0f;
        }
    }

    public override void SendQuestData(string data) {
        if(data == "GotPickup") {
            pickupCount += 1;
        }
    }
}
