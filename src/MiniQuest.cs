/*
 * Base for timed side challenges. A subclass puts its per-frame checks in UpdateQuest, and while
 * questStatus is Active, Update runs it each frame. As soon as the status turns Completed or
 * Failed, Update tells the player and hides the status UI; because the status is then no longer
 * Active, that report happens only once.
 */
using UnityEngine;

public class MiniQuest : MonoBehaviour {

    //References
    protected PlayerScript player;

    //Shared variables

    public enum QuestStatus
    {
        Inactive,       //Quest has not been started
        Active,         //Quest has been started and is currently active
        Completed,      //Quest has been completed
        Failed          //Quest has been failed
    }

    [HideInInspector]
    public QuestStatus questStatus;

    [Tooltip("How much scrap the player recieves for completing this quest")]
    public int reward;

    [HideInInspector]
    public string description;

    [HideInInspector]
    public QuestStatusUI statusUI;

    protected virtual void Start()
    {
        player = ApplicationManager.player;

        questStatus = QuestStatus.Inactive;

        // Subclasses call base.Start and then append their own text to this upper-cased prefix.
        description = "Challenge: ".ToUpper();
    }

    protected virtual void Update()
    {
        if (questStatus == QuestStatus.Active)
        {
            UpdateQuest();

            if (questStatus == QuestStatus.Completed)
            {
                player.CompleteQuest();
                statusUI.HideStatus();
            }
            else if (questStatus == QuestStatus.Failed)
            {
                player.FailQuest();
                statusUI.HideStatus();
            }
        }
    }

    protected virtual void UpdateQuest() { }

    //The method that the player calls any time something would make a quest fail
    //"data" is specific data that gets sent along with notification that a quest has failed
    public virtual void SendQuestData(string data) { }
}
