/*
 * Defines a ScriptableObject asset, made from the Create menu under Audio Profile/Player, that
 * adds one AudioClip slot per player event to the base AudioProfile. The class has no logic: each
 * field is an asset reference set in the Inspector, and a field stays empty when no sound is
 * assigned. The slots follow the game's flow: flight and pickup events first, then round start,
 * quests and results, then pause and photo mode.
 */
using UnityEngine;

//Holds all audio the player can play
[CreateAssetMenu(fileName = "PlayerAudioProfile", menuName = "Audio Profile/Player", order = 2)]
public class PlayerAudioProfile : AudioProfile
{
    [Tooltip("The sound that is played when the player barrel rolls")]
    public AudioClip barrelRollSound;
    [Tooltip("The sound that is played when the player loses a wing")]
    public AudioClip damageSound;
    [Tooltip("The sound that is played when the player repairs a wing")]
    public AudioClip repairSound;
    [Tooltip("The sound that is played when the player gets a multiplier")]
    public AudioClip multiplierSound;
    [Tooltip("The sound that is played when the player gets a point bonus from a pickup that they don't need")]
    public AudioClip scoreSound;
    [Tooltip("The sound that is played when the player gets scrap")]
    public AudioClip scrapSound;
    [Tooltip("The sound that is played when the player gets a shield")]
    public AudioClip shieldStartSound;
    [Tooltip("The sound that is played when the player loses a shield")]
    public AudioClip shieldEndSound;
    /// <summary>
    /// Boost has three clips: one for the start, one for a reset when a boost pickup arrives during
    /// a boost, and one for the end.
    /// </summary>
    [Tooltip("The sound that is played when the player gets a boost")]
    public AudioClip boostStartSound;
    [Tooltip("The sound that is played when the player gets a boost pickup while already boosting, resetting the timer")]
    public AudioClip boostResetSound;
    [Tooltip("The sound that is played when the player loses a boosst")]
    public AudioClip boostEndSound;
    [Tooltip("The sound that is played when the player explodes")]
    public AudioClip explosionSound;
    [Tooltip("The sound that is played when the player gets to the portal")]
    public AudioClip warpSound;
    [Tooltip("The sound that is played when the player gets a notification")]
    public AudioClip notificationSound;
    [Tooltip("The sound that is played when the player gets a fuel pickup")]
    public AudioClip fuelSound;
    [Tooltip("The sound that is played when the player gets an objective")]
    public AudioClip objectiveSound;

    [Tooltip("The sound that is played during the starting countdown")]
    public AudioClip countdownSound;
    [Tooltip("The sound that is played when gameplay starts")]
    public AudioClip startSound;
    [Tooltip("The sound that is played when a quest starts")]
    public AudioClip questStartSound;
    [Tooltip("The sound that is played when a quest is won")]
    public AudioClip questWinSound;
    [Tooltip("The sound that is played when a quest is lost")]
    public AudioClip questLoseSound;
    [Tooltip("The sound that is played when the results screen moves into view")]
    public AudioClip resultsScreenAppearSound;

    /// <summary>
    /// Menu-state clips for pausing, unpausing and closing photo mode.
    /// </summary>
    [Tooltip("The sound that is played when the game is paused")]
    public AudioClip pauseSound;
    [Tooltip("The sound that is played when the game is unpaused")]
    public AudioClip unpauseSound;
    [Tooltip("The sound that is played when the photo mode is closed")]
    public AudioClip stopPhotoCameraSound;
}
