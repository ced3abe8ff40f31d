/*
 * Draws the in-run HUD from the player's state. Each Update recomputes the marker radius in
 * pixels, moves every tracked marker, then refreshes the score, multiplier, boost, survive timer
 * and fuel displays. CreateMarker instantiates a prefab by marker type, places it and adds it to
 * activeMarkers; RemoveMarker destroys the icon and drops the entry. MoveScaleMarker projects each
 * marked object to the screen and pins off-screen or behind-camera targets to a circle around the
 * centre, with an arrow toward them. The hideScore option decides whether the score shows outside
 * multipliers, and StartMultiplier and EndMultiplier tween it in and out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Canvas))]
public class UIScript : MonoBehaviour
{
    /// <summary>
    /// Chooses the prefab in CreateMarker; MainObjective markers are also the only type
    /// MoveScaleMarker never resizes by distance.
    /// </summary>
    public enum MarkerType { MainObjective, Enemy, PowerUp, Missile, OutOfRange };

    /// <summary>
    /// Links a world object to its HUD icon; MoveScaleMarker treats the icon's child 0 as the
    /// direction arrow and child 1 as the distance Text.
    /// </summary>
    public struct Marker
    {
        public GameObject markedObject;
        public GameObject markerIcon;
        public MarkerType markerType;
    }

    [Header("Marker Controls")]
    [Range(0, 1), Tooltip("How far from the centre of the screen the objective markers can move, 1 makes markers touch the border of the screen")]
    public float markerRadius;
    [Tooltip("How far away does a marked object need to be for the marker to reach it's minimum size")]
    public float markerScaleDistance;
    [Range(0, 1), Tooltip("How small is a marker when it's at the maximum distnace")]
    public float markerScaleMinimum;
    [Tooltip("Prefab for the main objective marker")]
    public GameObject markerPrefabMain;
    [Tooltip("Prefab for the enemy marker")]
    public GameObject markerPrefabEnemy;
    [Tooltip("Prefab for the power-up marker")]
    public GameObject markerPrefabPower;
    [Tooltip("Prefab for the missile marker")]
    public GameObject markerPrefabMissile;
    [Tooltip("Prefab for the lock on marker")]
    public GameObject markerPrefabLockOn;

    /// <summary>
    /// Marker circle radius in pixels; for example, markerRadius 0.8 on a 1920x1080 screen gives
    /// 0.8 / 2 * 1080 = 432.
    /// </summary>
    private float mRadius;
    /// <summary>
    /// Every marker currently shown; MoveMarkers walks this list each frame.
    /// </summary>
    private List<Marker> activeMarkers = new List<Marker>();

    [Header("Prefabs")]
    [Tooltip("The player object, used for things like score and distance to objectives")]
    public PlayerScript player;
    [Tooltip("The camera used to get screen space info")]
    public Camera mainCamera;
    [Tooltip("The CanvasGroup object that holds all the hud elements")]
    public CanvasGroup group;
    [Tooltip("Text object that displays the players score on the screen, is the child of this object")]
    public Text scoreText;
    [Tooltip("Image that represents the timer for multipliers")]
    public Image multiplierTimerSprite;
    [Tooltip("Image that represents the timer for boosts")]
    public Image boostTimerSprite;
    [Tooltip("Text ojbect that tells the player ow much time is left in a survive mission")]
    public Text surviveTimerText;
    [Tooltip("The black image that covers the screen at the end of a run, child of the OverlayCanvas object")]
    public Image blackOverlay;

    [Tooltip("The image that displays the players remaining fuel")]
    public Image fuelBar;
    [Tooltip("The image that displays the border for the fuel bar")]
    public Image fuelContainer;
    [Tooltip("The colours that the fuel bar changes to based on how much fuel is remaining")]
    public Gradient fuelColour;
    [Tooltip("The colours that the fuel bar container changes to when at low health")]
    public Gradient fuelContainerColour;

    /// <summary>
    /// Runs from 0 to just under 1 while fuel is low, and picks the container colour from
    /// fuelContainerColour.
    /// </summary>
    private float fuelWarningTimer;

    void Start ()
    {
        // Sets the starting score alpha directly, so the fades in UpdatePlayerHUD, which test for
        // alpha exactly 0 or 1, begin from a known value.
        if(!SaveLoadManager.optionsFile.hideScore)
            scoreText.color = new Color(scoreText.color.r, scoreText.color.g, scoreText.color.b, 1);
        else
            scoreText.color = new Color(scoreText.color.r, scoreText.color.g, scoreText.color.b, 0);
        fuelWarningTimer = 0;

        // The survive countdown is visible only in Survive missions; UpdatePlayerHUD also rewrites
        // its text only in that mode.
        if (player.missionManager.missionType == MissionType.Survive)
            surviveTimerText.color = new Color(surviveTimerText.color.r, surviveTimerText.color.g, surviveTimerText.color.b, 255);
        else
            surviveTimerText.color = new Color(surviveTimerText.color.r, surviveTimerText.color.g, surviveTimerText.color.b, 0);
    }

    void Update()
    {
        // Recomputed every frame so a resolution change moves the marker circle at once; it must
        // be set before MoveMarkers reads it.
        mRadius = markerRadius / 2 * Mathf.Min(Screen.width, Screen.height);

        MoveMarkers();
        UpdatePlayerHUD();
    }
    
    private void MoveMarkers()
    {
        for (int m = 0; m < activeMarkers.Count; m++)
        {
            // A marker whose object is inactive in the hierarchy is not moved; its removal is
            // handed to that object's MarkerObject component.
            if (activeMarkers[m].markedObject.activeInHierarchy)
            {
                MoveScaleMarker(activeMarkers[m]);
            }
            else
            {
                activeMarkers[m].markedObject.GetComponent<MarkerObject>().DeleteMarker();
            }
        }
    }

    private void UpdatePlayerHUD()
    {
        // Updates the players current score
        int intScore = (int)(player.score);
        scoreText.text = intScore.ToString();

        if (!SaveLoadManager.optionsFile.hideScore)
        {
            if (scoreText.color.a == 0)
                scoreText.DOFade(1, 0.5f);
        }
        else
        {
            // With hideScore on, the score fades out only while no multiplier is active, so it
            // stays visible during a multiplier.
            if (scoreText.color.a == 1 && player.multiplierAmount <= 1)
                scoreText.DOFade(0, 0.5f); 
        }
        
        // If the player currently has a multiplier, add the multiplier amount to the score text, and update the multiplier timer bar
        if (player.multiplierAmount > 1)
        {
            // Produces text such as "1234 2x".
            scoreText.text += " " + player.multiplierAmount + "x";
            // Fill is the fraction of multiplier time left; for example, 3 of 6 seconds gives 0.5.
            multiplierTimerSprite.fillAmount = player.multiplierTimer / player.multiplierTime;            
        }

        // Fill is boostTimer / boostTime while a boost runs, and 0 otherwise.
        if(player.boostTimer != 0)
            boostTimerSprite.fillAmount = player.boostTimer / player.boostTime;
        else
            boostTimerSprite.fillAmount = 0;

        // If this is a survive mission, update the survive timer text
        if (player.missionManager.missionType == MissionType.Survive)
        {
            // Remaining seconds, truncated to a whole number.
            surviveTimerText.text = ((int)(player.surviveTime - player.missionManager.survivetimer)) + " Seconds Left";
        }

        fuelBar.fillAmount = player.currentFuel / player.startingFuel;
        // The gradient is read from the empty end: a full tank evaluates at 0 and an empty one at
        // 1.
        fuelBar.color = fuelColour.Evaluate(1 - (player.currentFuel / player.startingFuel));

        // For example, with startingFuel 90 the warning starts at 30 fuel or less.
        if (player.currentFuel <= player.startingFuel / 3) // If fuel is less than 1/3
        {
            fuelWarningTimer += Time.deltaTime;

            if (fuelWarningTimer >= 1) // The timer is counted from 0 to 1, then looped back to 0, using one second to count
                fuelWarningTimer--;
        }
        else // If more than 1/3, then no warning is needed
            fuelWarningTimer = 0;

        // Outside the warning the timer is always 0, so the container shows the gradient's start
        // colour.
        fuelContainer.color = fuelContainerColour.Evaluate(fuelWarningTimer);
    }
    
    /// <summary>
    /// Places one marker for the current frame. It projects the object to the screen and puts the
    /// marker inside the circle on the object, on the circle toward it, or on the circle mirrored
    /// when the object is behind the camera. It then aims the arrow, scales the icon by distance
    /// and writes the distance label.
    /// </summary>
    public void MoveScaleMarker(Marker marker)
    {
        // Negative half of the screen size, so adding it to a screen point gives that point's
        // offset from the screen centre.
        Vector3 midScreen = new Vector3(-mainCamera.pixelWidth / 2, -mainCamera.pixelHeight / 2);

        Vector3 midPoint = new Vector3(mainCamera.WorldToScreenPoint(marker.markedObject.transform.position).x, mainCamera.WorldToScreenPoint(marker.markedObject.transform.position).y);
        
        Vector3 finalPos; // Position for where the marker will be placed

        // Unit direction from the centre toward the object. For example, on 1920x1080 with a 432
        // pixel radius, an object at screen (1500, 540) has offset (540, 0), which is outside the
        // circle. Its marker goes to (432, 0) + (960, 540) = (1392, 540), with the arrow at -90
        // degrees.
        Vector3 midScreenToMidPoint = (midPoint + midScreen).normalized;

        // Checks if the object is on screen
        if ((midPoint + midScreen).magnitude <= mRadius && mainCamera.WorldToScreenPoint(marker.markedObject.transform.position).z > 0)
        {
            finalPos = midPoint; // Place the object at the actual position

            // Inside the circle the marker sits on the object itself, so the arrow is hidden.
            marker.markerIcon.transform.GetChild(0).gameObject.SetActive(false); // Disable the direction indicator
        }
        else if (mainCamera.WorldToScreenPoint(marker.markedObject.transform.position).z > 0)
        {
            // Finds the position of the marker based on the radius 
            finalPos = midScreenToMidPoint * mRadius - midScreen;

            // Determines the direction the marker is facing based on its position on screen
            if (midScreenToMidPoint.y >= 0)
                marker.markerIcon.transform.GetChild(0).eulerAngles = new Vector3(0, 0, -(midScreenToMidPoint.x) * 90);
            else
                marker.markerIcon.transform.GetChild(0).eulerAngles = new Vector3(0, 0, 180 + (midScreenToMidPoint.x) * 90);

            marker.markerIcon.transform.GetChild(0).gameObject.SetActive(true); // Enable the indicator arrow
        }
        else
        {
            // As the object is behind the camera its screen direction is mirrored,
            // so the marker is placed on the radius in the opposite direction
            finalPos = -midScreenToMidPoint * mRadius - midScreen;

            // Of the direction the marker is facing based on its position on screen
            if (midScreenToMidPoint.y >= 0)
                marker.markerIcon.transform.GetChild(0).eulerAngles = new Vector3(0, 0, 180 - (midScreenToMidPoint.x) * 90);
            else
                marker.markerIcon.transform.GetChild(0).eulerAngles = new Vector3(0, 0, (midScreenToMidPoint.x) * 90);

            marker.markerIcon.transform.GetChild(0).gameObject.SetActive(true); // Enable the indicator arrow
        }

        // Once the marked object is within the scale distance, the marker's scale will be based on distance
        if (Vector3.Distance(marker.markedObject.transform.position, player.transform.position) <= markerScaleDistance && marker.markerType != MarkerType.MainObjective)
        {
            // For example, with markerScaleDistance 100 and the object 80 away this is 0.2,
            // doubled to 0.4; at 40 away it becomes 1.2 and clamps to 1. Markers therefore reach
            // full size at half the scale distance.
            float distScale = 1 - (Vector3.Distance(marker.markedObject.transform.position, player.transform.position) / markerScaleDistance);
            distScale = Mathf.Clamp(distScale * 2, markerScaleMinimum, 1); // Clamps the scale between (maximum scale reachable as you get closer) and (the minimum scale given at max distance)

            marker.markerIcon.transform.localScale = new Vector3(distScale, distScale, distScale);
        }
        // Farther away it keeps the minimum size that it reaches at the scale distance.
        else if (marker.markerType != MarkerType.MainObjective)
        {
            marker.markerIcon.transform.localScale = new Vector3(markerScaleMinimum, markerScaleMinimum, markerScaleMinimum);
        }

        marker.markerIcon.transform.position = finalPos;

        // Updates the marker text to display the objects distance from the player
        marker.markerIcon.transform.GetChild(1).GetComponent<Text>().text = ((int)Vector3.Distance(player.transform.position, marker.markedObject.transform.position)).ToString();
    }

    /// <summary>
    /// Instantiates the prefab for the marker's type at the object's screen point and positions it
    /// once with MoveScaleMarker. Only then is it parented under the HUD group and recorded.
    /// </summary>
    public void CreateMarker(Marker newMarker)
    {
        GameObject markerObj;

        // An object that already has a marker in the list is logged and gets no second one.
        if (!activeMarkers.Exists(m => m.markedObject == newMarker.markedObject))
        {
            switch (newMarker.markerType)
            {
                case MarkerType.MainObjective:
                    markerObj = Instantiate(markerPrefabMain, mainCamera.WorldToScreenPoint(newMarker.markedObject.transform.position), markerPrefabMain.transform.rotation);
                    break;
                case MarkerType.Enemy:
                    markerObj = Instantiate(markerPrefabEnemy, mainCamera.WorldToScreenPoint(newMarker.markedObject.transform.position), markerPrefabEnemy.transform.rotation);
                    break;
                case MarkerType.PowerUp:
                    markerObj = Instantiate(markerPrefabPower, mainCamera.WorldToScreenPoint(newMarker.markedObject.transform.position), markerPrefabPower.transform.rotation);
                    break;
                case MarkerType.Missile:
                    markerObj = Instantiate(markerPrefabMissile, mainCamera.WorldToScreenPoint(newMarker.markedObject.transform.position), markerPrefabMissile.transform.rotation);
                    break;
                // Any other enum value falls back to the main objective prefab.
                default:
                    markerObj = Instantiate(markerPrefabMain, mainCamera.WorldToScreenPoint(newMarker.markedObject.transform.position), markerPrefabMain.transform.rotation);
                    Debug.Log("Marker type not set, defaulting to main objective");
                    break;
            }

            // Set on the local copy before Add, so the stored Marker carries the icon that
            // MoveMarkers and RemoveMarker later use.
            newMarker.markerIcon = markerObj;

            MoveScaleMarker(newMarker);

            newMarker.markerIcon.transform.SetParent(this.group.transform);
            // The first sibling renders before the other HUD children, so markers appear behind
            // them.
            newMarker.markerIcon.transform.SetAsFirstSibling();

            activeMarkers.Add(newMarker);
        }
        else
        {
            Debug.Log("Marker already exists for this object");
        }
    }

    /// <summary>
    /// Finds the entry by its marked object, destroys its icon and removes it; nothing happens when
    /// index stays -1.
    /// </summary>
    public void RemoveMarker(GameObject markerObj)
    {
        //Find the marker relating to the input object
        int index = -1;

        // The scan runs through the whole list, but only one entry is removed per call even when
        // several share the same object.
        for(int m = 0; m < activeMarkers.Count; m++)
        {
            if(activeMarkers[m].markedObject == markerObj)
            {
                index = activeMarkers.IndexOf(activeMarkers[m]);
            }
        }

        //Checks if a match was found, if so destroys the marker icon and removes the marker from the current markers list
        if (index >= 0)
        {
            Destroy(activeMarkers[index].markerIcon);
            activeMarkers.RemoveAt(index);
        }
    }

    /// <summary>
    /// Grows the score text and fades in the multiplier bar over half a second. With hideScore on
    /// it also fades the score in, and UpdatePlayerHUD leaves it shown while the multiplier is
    /// above 1.
    /// </summary>
    public void StartMultiplier()
    {
        if (SaveLoadManager.optionsFile.hideScore)
            scoreText.DOFade(1, 0.5f);
        scoreText.transform.DOScale(1.25f, 0.5f);
        multiplierTimerSprite.DOFade(1, 0.5f);
    }


    /// <summary>
    /// Reverses StartMultiplier: the score returns to normal scale, the bar fades out, and with
    /// hideScore on the score fades out again.
    /// </summary>
    public void EndMultiplier()
    {
        if (SaveLoadManager.optionsFile.hideScore)
            scoreText.DOFade(0, 0.5f);
        scoreText.transform.DOScale(1, 0.5f);
        multiplierTimerSprite.DOFade(0, 0.5f);

    }
}
