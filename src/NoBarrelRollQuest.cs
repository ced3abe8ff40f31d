/*
 * A challenge the player wins by going timeLimit seconds without a barrel roll and loses as soon
 * as a roll is reported through SendQuestData.
 */
using UnityEngine;

public class NoBarrelRollQuest : MiniQuest
{
    [Tooltip("How much time the player has to complete the mission")]
    public int timeLimit;

    //Private variables
    private float timer;

    protected override void Start()
    {
        base.Start();
        description += "Don't barrel roll for " + timeLimit + " Seconds";
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void UpdateQuest()
    {
        // The fill shows the fraction of time left: with timeLimit 20 and timer 5, (20 − 5) / 20 =
        // 0.75.
        timer += Time.deltaTime;

        //Update status ui
        statusUI.questTimer.fillAmount = (timeLimit - timer) / timeLimit;
        statusUI.desc.text = "No Rolls";
        

        if (timer >= timeLimit)     //If enough time has passed
        {
            questStatus = QuestStatus.Completed;
            statusUI.questTimer.fillAmount = 0;
        }
    }

    public override void SendQuestData(string data)
    {
        // Failure is reported and the UI hidden here directly, because the base Update only
        // reports status changes made inside UpdateQuest.
        if (data == "BarrelRoll")       //If player has barrel rolled
        {
            questStatus = QuestStatus.Failed;
            statusUI.questTimer.fillAmount = 0;
            player.FailQuest();
            statusUI.HideStatus();
        }
    }
}
