using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ScoreCanvasScript : MonoBehaviour
{
    //----------------------------------------------------------------------------
    //
    //Class: ScoreCanvasScript
    //
    // Description: Makes some effects for a fun score screen. 
    //
    //----------------------------------------------------------------------------

    [Tooltip("Button that goes to the EXP menu")]
    public Button nextButton;
    [Tooltip("Button that goes to the leaderboard menu")]
    public Button leaderboardButton;
    private PlayerScript player;

    //-----------------------------------
    //Score Vars
    //-----------------------------------
    private int playerScore;            //Player's score for score tween
    private int timeScore;              //Player's time bonus for score tween
    private int fuelScore;              //Player's fuel bonus for score tween
    private int playerScrap;            //Player's scrap won for score tween
    private int totalScore;             //Player's total score for score tween
    private bool finished;              //Done with score tween

    //-------------------------------------------
    //Text Fields
    //-------------------------------------------
    private Text statusText;            //Text that displays missionStatus end text
    [Tooltip("Text that shows the players score without the win bonus")]
    public Text currentScoreText;       //Text that displays players non bonus score
    [Tooltip("Text that shows the win bonus")]
    public Text timeScoreText;          //Text that displays time bonus
    [Tooltip("Text that shows the fuel bonus")]
    public Text fuelScoreText;          //Text that displays fuel bonus
    [Tooltip("Text that shows how much scrap the player won")]
    public Text scrapText;              //Text that displays scrap won
    [Tooltip("The players total score")]
    public Text totalScoreText;         //Text that displays total score

    [Tooltip("The eventSystem")]
    public EventSystem eventSystem;
    [Tooltip("How long it takes to tally each s")]
    public float scoreTallyTime;

    [Tooltip("The colliders that are used to use the mouse through the renderTexture")]
    public GameObject buttonColliders;

    private void Awake()
    {
        nextButton.gameObject.SetActive(false);
        leaderboardButton.gameObject.SetActive(false);
        player = ApplicationManager.player;

        //Find text Fields
        statusText = transform.Find("WinText").GetComponent<Text>();

        //Set status Text
        statusText.text = player.endText;

        //Get score data from player
        playerScore = player.gameplayScore;
        timeScore = player.winScore;
        fuelScore = player.fuelScore;
        playerScrap = 0;
        totalScore = 0;

        //Set the texts to default values
        currentScoreText.text = "Score: " + playerScore;
        if(player.missionManager.missionType == MissionType.Survive)
        {
            timeScoreText.text = "Win Bonus: " + timeScore;
        }
        else
        {
            timeScoreText.text = "Time Bonus: " + timeScore;
        }
        
        fuelScoreText.text = "Remaining Fuel: " + fuelScore;
        scrapText.text = "Reward: " + 0 + " Scrap!";
        totalScoreText.text = "Final Score: " + 0;

        //Set colors of text to invisible
        currentScoreText.color = new Color(currentScoreText.color.r, currentScoreText.color.g, currentScoreText.color.b, 0.0f);
        timeScoreText.color = new Color(timeScoreText.color.r, timeScoreText.color.g, timeScoreText.color.b, 0.0f);
        fuelScoreText.color = new Color(fuelScoreText.color.r, fuelScoreText.color.g, fuelScoreText.color.b, 0.0f);
        scrapText.color = new Color(scrapText.color.r, scrapText.color.g, scrapText.color.b, 0.0f);
        totalScoreText.color = new Color(totalScoreText.color.r, totalScoreText.color.g, totalScoreText.color.b, 0.0f);

        //Start animation tween
        GameScoreTween();
    }

    void OnEnable()
    {
        buttonColliders.SetActive(true);

        if(finished)
            StartCoroutine(SelectNextButton());
    }

    void OnDisable()
    {
        eventSystem.SetSelectedGameObject(null);
        buttonColliders.SetActive(false);
    }

    private void GameScoreTween()
    {
        //Fade the total score text in
        totalScoreText.DOFade(1.0f, 1.0f);

        //Fade everything in at the same time, then wait and tally player score
        currentScoreText.DOFade(1.0f, 1.0f).OnComplete(() =>
        {
            DOTween.To(() => totalScore, x => totalScore = x, totalScore + player.gameplayScore, scoreTallyTime).OnComplete(() =>
            {
                //Check if player won
                if (player.playerWon)
                {
                    WinTween();
                }
                else if (player.scrapFromScore > 0)
                {
                    ScrapBonusTween();
                }
                else
                {
                    StartCoroutine(FinishTween());
                }
            }).SetId("ScoreTween");
        }).SetId("ScoreTween");
    }

    private void WinTween()
    {
        //Fade everything in at the same time, then wait and tally player score
        timeScoreText.DOFade(1.0f, 1.0f).OnComplete(() =>
        {
            DOTween.To(() => totalScore, x => totalScore = x, totalScore + (int)Mathf.Floor(player.winScore), scoreTallyTime).OnComplete(() =>
            {
                fuelScoreText.DOFade(1.0f, 1.0f).OnComplete(() =>
                {
                    DOTween.To(() => totalScore, x => totalScore = x, totalScore + (int)Mathf.Floor(player.fuelScore), scoreTallyTime).OnComplete(() =>
                    {
                        if (player.scrapFromScore > 0)
                        {
                            ScrapBonusTween();
                        }
                        else
                        {
                            StartCoroutine(FinishTween());
                        }
                    }).SetId("ScoreTween");
                }).SetId("ScoreTween");
            }).SetId("ScoreTween");
        }).SetId("ScoreTween");
    }

    private void ScrapBonusTween()
    {
        //Fade everything in at the same time, then wait and tally player score
        scrapText.DOFade(1.0f, 1.0f).OnComplete(() =>
        {
            DOTween.To(() => playerScrap, x => playerScrap = x, player.scrapFromScore, scoreTallyTime).OnComplete(() =>
            {
                StartCoroutine(FinishTween());
            }).SetId("ScoreTween");
        }).SetId("ScoreTween");
    }

    private IEnumerator FinishTween()
    {
        finished = true;
        nextButton.gameObject.SetActive(true);

        //See if we are using steam
        if (ApplicationManager.steamEnabled)
        {
            leaderboardButton.gameObject.SetActive(true);
        }

        yield return null;

        //Change actual selected button to the next button
        eventSystem.SetSelectedGameObject(null);
        eventSystem.SetSelectedGameObject(nextButton.gameObject);
    }

    //Updates the text in real time while score tween animation occurs
    private void Update()
    {
        currentScoreText.text = "Score: " + playerScore;
        if (player.missionManager.missionType == MissionType.Survive)
            timeScoreText.text = "Win Bonus: " + timeScore;
        else
            timeScoreText.text = "Time Bonus: " + timeScore;
        fuelScoreText.text = "Remaining Fuel: " + fuelScore;
        scrapText.text = "Reward: " + playerScrap + " Scrap!";
        totalScoreText.text = "Final Score: " + totalScore;

        //Check skip button presse
        if(!finished && player.playerControls.GetButtonDown("Menu Submit"))
        {
            SkipTween();
        }
    }


    private void SkipTween()
    {
        //Stop scoring tween
        DOTween.Kill("ScoreTween");

        finished = true;
        playerScrap = player.scrapFromScore;
        totalScore = player.gameplayScore;
        currentScoreText.color = new Color(currentScoreText.color.r, currentScoreText.color.g, currentScoreText.color.b, 1.0f);
        
        //Check if player won
        if(player.playerWon)
        {
            timeScoreText.color = new Color(timeScoreText.color.r, timeScoreText.color.g, timeScoreText.color.b, 1.0f);
            fuelScoreText.color = new Color(fuelScoreText.color.r, fuelScoreText.color.g, fuelScoreText.color.b, 1.0f);
            totalScore += (int)Mathf.Floor(player.winScore) + (int)Mathf.Floor(player.fuelScore);
        }
        
        //Check if player got scrap reward
        if(player.scrapFromScore > 0)
        {
            scrapText.color = new Color(scrapText.color.r, scrapText.color.g, scrapText.color.b, 1.0f);
        }

        totalScoreText.color = new Color(totalScoreText.color.r, totalScoreText.color.g, totalScoreText.color.b, 1.0f);

        StartCoroutine(FinishTween());
    }

    IEnumerator SelectNextButton()
    {
        eventSystem.SetSelectedGameObject(null);
        yield return null;
        eventSystem.SetSelectedGameObject(nextButton.gameObject);
    }
}
