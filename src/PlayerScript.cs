/*
 * Runs one flight for the player's ship. Awake loads the save, sets the leaderboard name, builds
 * the chosen ship from parts and resets all run state. Update then plays the countdown, steers and
 * scores the ship, or, once isDead is set, drifts it until the results are shown. Triggers and
 * collisions send pickups, quests and hits to the matching methods. Every run ends through EndRun,
 * which adds bonuses and starts PlayerDied; DisplayResults then pays out scrap and experience,
 * records scores and stats, saves, and spawns the results screen. Boost, refuel, damage and shield
 * timing are tweens with string ids, so later calls can pause, complete or kill them.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;


/// <summary>
/// The required Rigidbody is the one EndRun frees of its constraints and pushes with impulses, so
/// the ship tumbles after a crash.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PlayerScript : ShipScript
{
    //--Variables--//

    #region Camera Controls
    //Editor Variables//

    [Tooltip("How long the camera takes to catch up with the players rotation takes in seconds")]
    public float cameraCurveLength;

    /// <summary>
    /// Largest camera turn in degrees per second. MoveCamera scales it down by the acceleration
    /// curve and by how far the camera trails the ship.
    /// </summary>
    [Tooltip("How fast the camera can turn to keep up with the player")]
    public float cameraTurnSpeed;

    /// <summary>
    /// Sampled with curveTimerCam only while that timer is at most 1. After that the camera turns
    /// at the full cameraTurnSpeed budget.
    /// </summary>
    [Header("Camera Controls")]
    [Tooltip("Curve that determines how the camera follows the ships rotation")] 
    public AnimationCurve cameraAccelerationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Tooltip("How long it takes for camera to move back to the ship in seconds")]
    public float cameraFollowTime;

    /// <summary>
    /// Sampled with cameraStartTimer during the countdown. The camera's world height is 10 minus
    /// ten times this value, so it drops from y 10 to y 0.
    /// </summary>
    [Tooltip("Curve that determines how the camera moves at the start of a run")] 
    public AnimationCurve cameraStartCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Tooltip("How close the camera gets to the player before snapping it to the correct position")]
    public float cameraSnapDistance;

    /// <summary>
    /// Tweened from 0 to 1 in Awake over the whole countdown, and read only by the countdown branch
    /// of MoveCamera.
    /// </summary>
    float cameraStartTimer;

    /// <summary>
    /// Reset to 0 when a turn starts from full rest, then advanced by deltaTime /
    /// cameraCurveLength. With cameraCurveLength 0.5 it reaches 1, and the full camera speed, after
    /// half a second.
    /// </summary>
    float curveTimerCam;
    #endregion

    #region PickUps
    //Editor Variables//
    [Header("PickUps")]

    [Tooltip("How long the boost lasts")]
    public float boostTime;

    [Tooltip("How long the boost lasts at the start of a round")]
    public float startBoostTime;

    /// <summary>
    /// Target of the boostAmountCurrent tween. UpdatePlayerTimers counts the boost as running only
    /// once boostAmountCurrent has reached this value, so the 0.3 second ramp-up doesn't use up
    /// boostTimer.
    /// </summary>
    [Tooltip("How much boosting increases your speed by, uses multiplication so 2 = 2x, 3 = 3x, etc.")]
    public float boostAmount;

    /// <summary>
    /// Counts down while boosted and is reset to boostTime by every boost pickup, so a second
    /// pickup extends the boost rather than stacking it.
    /// </summary>
    [HideInInspector]
    public float boostTimer;

    /// <summary>
    /// Set to 0 when a boost ends and raised back to 1 over half a second. While it is below 1 the
    /// engine gradient blends back to normal. It starts at 1 so no blend runs at the start of a
    /// run.
    /// </summary>
    float postBoostTimer;

    /// <summary>
    /// Never exceeds maxShields. Each absorbed hit removes one, and the shield models only hide
    /// once it reaches zero.
    /// </summary>
    [HideInInspector]
    public int shieldCount;

    [Tooltip("How many shields the player can have at once")]
    public int maxShields;

    /// <summary>
    /// True for shieldLossInvulnerabilityTime after a shield is lost. During that time hits bounce
    /// the ship or are ignored instead of crashing it.
    /// </summary>
    bool invulnerabilityState;

    [Tooltip("How long after losing a shield does it take before the player can be hit")]
    public float shieldLossInvulnerabilityTime;

    [Tooltip("How long multipliers last")]
    public float multiplierTime;

    /// <summary>
    /// Counts down while multiplierAmount is above 1. When it drops below zero the multiplier goes
    /// back to 1.
    /// </summary>
    [HideInInspector]
    public float multiplierTimer;

    /// <summary>
    /// Starts at 1. Each pickup adds its value minus 1, so two 2x pickups give 3x rather than 4x.
    /// </summary>
    [HideInInspector]
    public float multiplierAmount;
    #endregion

    #region Combat & Game Loop
    //Editor Variables//
    [Header("Combat & Game Loop")]

    [Tooltip("How many points are needed for the player to earn 1 scrap at the end of a run")]
    public float pointsForScrap;

    [Tooltip("The number of experience points needed to reach the next level")]
    public List<int> nextLevelExp = new List<int>();

    /// <summary>
    /// Refuel target, and the denominator of both the refuel duration and the fuel bonus.
    /// </summary>
    [Tooltip("How much fuel the player starts with")]
    public float startingFuel;

    [HideInInspector]
    public float currentFuel;

    /// <summary>
    /// Drain used in every mission type except Checkpoint, which takes checkpointFuelLoss from the
    /// mission instead.
    /// </summary>
    [Tooltip("How much fuel is lost per second")]
    public float fuelLossPerSecond;

    /// <summary>
    /// Per-second drain chosen in SetVariables, so mission type decides it once per run.
    /// </summary>
    float fuelLoss;

    /// <summary>
    /// True while a refuel tween is running. Drain pauses and further Refuel calls are ignored
    /// until the tween completes.
    /// </summary>
    bool fuelFilling = false;

    /// <summary>
    /// Cleared by pausing and by photo mode. While false, Update skips movement, countdown and
    /// camera, but still reads the Pause button so the game can resume.
    /// </summary>
    [HideInInspector]
    public bool inControl;

    [HideInInspector]
    public int scrapFromScore;

    /// <summary>
    /// Set by PlayerDied, which EndRun starts. It switches Update to the end-of-run branch and
    /// makes AddScore and notifications ignore further calls.
    /// </summary>
    [HideInInspector]
    public bool isDead = false;

    [HideInInspector]
    public bool playerWon = false;

    /// <summary>
    /// Set when the winning turn-around tween finishes. It switches the post-run drift from 15 to
    /// 45 units per second along the ship's own forward.
    /// </summary>
    bool victoryMove = false;

    /// <summary>
    /// Seconds of flight after the countdown. It feeds the win bonus formula and the analytics
    /// events.
    /// </summary>
    float lifeTimer;

    [Tooltip("The minimum amount of time that can pass before a new quest is geven to a player")]
    public float minQuestWaitTime;

    [Tooltip("The maximum amount of time that can pass before a new quest is geven to a player")]
    public float maxQuestWaitTime;

    /// <summary>
    /// Copied from the save file in SetVariables and raised to 1 if the save holds zero or less.
    /// </summary>
    [HideInInspector]
    public int playerLevel;

    [HideInInspector]
    public int playerStartExp;

    /// <summary>
    /// DisplayResults adds the floored final score here, bonuses included.
    /// </summary>
    [Tooltip("The number of experience points the player earned during the run")]
    public int playerEarntExp;

    /// <summary>
    /// Score snapshot taken in EndRun before the win and fuel bonuses are added.
    /// </summary>
    [HideInInspector]
    public int gameplayScore;

    [HideInInspector]
    public int winScore;

    [HideInInspector]
    public int fuelScore;

    /// <summary>
    /// Reset to 0 in SetVariables. While it stays zero, the personal-best block in Update never
    /// starts.
    /// </summary>
    [HideInInspector]
    public int personalScore;

    /// <summary>
    /// Half-way and passed notifications for this value run only when it is non-zero and differs
    /// from personalScore.
    /// </summary>
    [HideInInspector]
    public int topScore;

    [Tooltip("How long after dying it takes for the results screen to appear")]
    public float deathTime;

    [Tooltip("How much force is applied to the ship when it hits an obstacle")]
    public float deathLaunchAmount;

    /// <summary>
    /// Float total. Flying adds moveAmount each unpaused frame, times the multiplier. It is floored
    /// wherever it is saved, uploaded or turned into scrap and experience.
    /// </summary>
    [HideInInspector]
    public float score;

    /// <summary>
    /// Either actualCam's object or photoCamera, switched by the photo mode methods.
    /// </summary>
    [HideInInspector]
    public GameObject currentCamera;

    [Tooltip("How much force is applied to an obstacle with a rigidbody when hit by the player")]
    public float obstacleHitLaunchForce;

    [Tooltip("What the drag gets set to on an obstacle with a rigidbody when hit by the player")]
    public float obstacleHitLaunchDrag;
    #endregion

    #region Start Variables
    //Editor Variables//
    [Tooltip("How many numbers in the countdown at the start of the round")]
    public int startTime;
    /// <summary>
    /// Builds up frame time during the countdown. Each time it passes startCountdownTime, that
    /// amount is subtracted and startTime drops by one, so any overshoot carries into the next
    /// step.
    /// </summary>
    float startTimer;
    [Tooltip("How fast the player moves during the countdown")]
    public float startMoveSpeed;
    [Tooltip("How long it takes for the numbers to change in the countdown")]
    public float startCountdownTime;

    /// <summary>
    /// False during the countdown. Update then moves the ship at startMoveSpeed and ignores
    /// steering.
    /// </summary>
    [HideInInspector]
    public bool canMove;
    #endregion

    #region Movement Variables

    /// <summary>
    /// PlaceCheckPoint treats a candidate position as blocked when a 15-unit sphere there overlaps
    /// this mask.
    /// </summary>
    [Tooltip("The layermask used to check where to place a checkpoint in a checkpoint mission")]
    public LayerMask checkpointMask;

    /// <summary>
    /// After a run, the ship drifts only while a radius 1 sphere just ahead is clear of this mask.
    /// </summary>
    [Tooltip("The layermask used to check if the player can move forward after a successful mission")]
    public LayerMask victoryMoveMask;

    /// <summary>
    /// Position at the end of the last Update. EndRun compares it with the current position to
    /// build the crash impulse.
    /// </summary>
    Vector3 previousPosition;

    /// <summary>
    /// Ship model Euler angles at the end of the last Update. They are used for the crash spin
    /// torque.
    /// </summary>
    Vector3 previousRotation;

    #endregion

    #region Steam Achievements

    /// <summary>
    /// Ends up as "Out Of Fuel", "You Crashed!" or "Mission Complete!". EndRun writes the last one
    /// for every win, even after a crash handler set another text.
    /// </summary>
    [HideInInspector]
    public string endText;

    /// <summary>
    /// Each flag makes its notification fire once per run. The found flags mark that a score has
    /// been seen.
    /// </summary>
    bool foundPersonalScore, halfPersonalScoreNotification, PersonalScoreNotification;
    bool foundTopScore, halfTopScoreNotification, topScoreNotification;
    /// <summary>
    /// Set by DisplayResults once the results fade starts. Update and PlayerDied both check it, so
    /// the results screen spawns only once.
    /// </summary>
    bool displayedResults;
    #endregion

    #region Achievement Variables

    /// <summary>
    /// Remember whether each axis was held last frame. Curve timers then reset only on the press
    /// edge and reverse curves start only on the release edge. rollPressed blocks another barrel
    /// roll until every roll button is released.
    /// </summary>
    bool axisPressedX, axisPressedY, axisPressedZ, rollPressed;
    /// <summary>
    /// Seconds the roll axis has been held without a break. It is reset to 0 on release.
    /// </summary>
    float axisPressedZTimer;

    /// <summary>
    /// Filled from the mission in Survive missions. UpdatePlayerTimers ends the run as a win when
    /// the survive timer reaches it.
    /// </summary>
    [HideInInspector]
    public float surviveTime;
    #endregion

    #region Visual Effects

    //Editor Variables//
    [Header("Visual Effects")]
    [Tooltip("Density of the speed particles at normal speed")]
    public float normalParticleDensity;
    [Tooltip("Density of the speed particles at boost speed")]
    public float boostParticleDensity;
    [Tooltip("Cameras FOV at normal speed")]
    public float normalFOV;
    [Tooltip("Cameras FOV at boost speed")]
    public float boostFOV;
    [Tooltip("Engine Colours at normal speed")]
    public Gradient normalEngineColour;
    [Tooltip("Engine Colours at boost speed")]
    public Gradient boostEngineColour;
    /// <summary>
    /// Working copy of the engine gradient. UpdatePlayerTimers rewrites its colour keys each frame
    /// and Update pushes it to every engine emitter. Its keys are matched by index with the normal
    /// and boost gradients, so those need at least as many colour keys.
    /// </summary>
    Gradient currentEngineColour;
    [Tooltip("Show much the screen blurs while boosting")]
    public float boostBlurAmount;
    [Tooltip("Show much the screen desaturates while boosting")]
    public float boostDesaturateAmount;
    /// <summary>
    /// Used as the duration of the blur, desaturate and field-of-view tweens, and as a rate factor
    /// in the engine colour blend.
    /// </summary>
    [Tooltip("How long the boost effects take to fade in")]
    public float BoostEffectFadeInTime;
    [Tooltip("How long the boost effects take to fade out")]
    public float BoostEffectFadeOutTime;
    #endregion

    #region Player Prefabs
    //Editor Variables//

    bool firstUpdate = false;

    /// <summary>
    /// Built from four PlayerPrefs floats. A channel whose key is absent reads as 0.
    /// </summary>
    [HideInInspector]
    public Color textureColour;
    [Header("Player Prefabs")]

    [FMODUnity.EventRef]
    [Tooltip("The FMOD event that plays in this scene")]
    public string musicEvent;

    /// <summary>
    /// Besides any emitters set in the inspector, SetShipParts appends every non-boost emitter
    /// under the wing and engine slots.
    /// </summary>
    public List<ParticleSystem> engineParticleEmitters = new List<ParticleSystem>();

    /// <summary>
    /// Filled with emitters whose names contain "EngineRingBoost". They play only while boosting
    /// and after a win.
    /// </summary>
    List<ParticleSystem> boostParticleEmitters = new List<ParticleSystem>();

    /// <summary>
    /// SetVariables unparents this object, so it follows the ship only through MoveCamera and never
    /// inherits the ship's rotation directly.
    /// </summary>
    [Tooltip("The object containing the camera and the screen shake, used to rotate around the player. IMPORTANT: make sure local position is (0,0,0), to change the local position of the camera use actualCam")]
    public GameObject playerCam;

    [Tooltip("The object containing the camera, used to create screen shake. IMPORTANT: make sure local position is (0,0,0), to change the local position of the camera use actualCam")]
    public CameraShake shakeCam;

    [Tooltip("The actual camera object, used for changing where the camera is facing")]
    public Camera actualCam;
    /// <summary>
    /// Taken from actualCam in SetVariables. The boost tweens drive its vignette blur and
    /// desaturation.
    /// </summary>
    ScreenEffectsManager screenEffects;

    [Tooltip("The camera that is used for photo mode, child of actualCam")]
    public GameObject photoCamera;

    /// <summary>
    /// Every child with "Shields" in its name, found after the parts are spawned. All of them show
    /// or hide together, whatever the shield count.
    /// </summary>
    List<GameObject> shieldModels = new List<GameObject>();

    [Tooltip("The object that the ships headlights are parented to")]
    public GameObject headlights;

    /// <summary>
    /// Optional. When it exists, every collected pickup is replaced by a new one spawned at the
    /// edge.
    /// </summary>
    RandomSpawning objectSpawner;

    [Tooltip("The explosion that appears when the player dies")]
    public GameObject explosionEffect;

    [Tooltip("Prefab of the checkpoint object")]
    public GameObject CheckpointPrefab;

    /// <summary>
    /// Found by name under the ship. The last character of a slot name picks which child of the
    /// part prefab is spawned there.
    /// </summary>
    List<GameObject> wingSlots = new List<GameObject>();
    List<GameObject> engineSlots = new List<GameObject>();
    /// <summary>
    /// Collision scripts of the spawned wings, used to reattach them on repair and to break them
    /// off in a crash.
    /// </summary>
    List<WingCollisionScript> wings = new List<WingCollisionScript>();

    [Tooltip("The canvas object that displays the HUD on the screen during gameplay")]
    public UIScript uiCanvas;
    [Tooltip("The canvas object that gets turned on and off when the game is paused and unpaused")]
    public GameObject pauseCanvas;
    [Tooltip("The GameObject that displays the challenge on the pause menu")]
    public GameObject challengeDisplay;
    [Tooltip("The text that displays the mission on the pause menu")]
    public Text missionText;
    [Tooltip("The text that displays the challenge on the pause menu")]
    public Text challengeText;

    /// <summary>
    /// WaitToSpawnQuest picks one at random, so the list has to hold at least one quest when the
    /// timer fires.
    /// </summary>
    [Tooltip("The quests that can show up during gameplay")]
    public List<MiniQuest> quests = new List<MiniQuest>();

    /// <summary>
    /// Child named "TurningEmitters". SetVariables expects it to hold the TurnUp, TurnDown,
    /// TurnLeft, TurnRight, RollLeft and RollRight children.
    /// </summary>
    GameObject allEmitters;
    List<ParticleSystem> TurnUpEmitterList = new List<ParticleSystem>(), TurnDownEmitterList = new List<ParticleSystem>(), TurnLeftEmitterList = new List<ParticleSystem>(), TurnRightEmitterList = new List<ParticleSystem>();
    List<ParticleSystem> RollLeftEmitterList = new List<ParticleSystem>(), RollRightEmitterList = new List<ParticleSystem>();
    List<ParticleSystem> AllTurnEmitterList = new List<ParticleSystem>();

    [Tooltip("Text that is displayed during countdown")]
    public Text startText;
    [Tooltip("The text object that appears when a notifiation is displayed")]
    public UINotification notificationText;
    [Tooltip("The text object that appears when a quest is started or ended")]
    public QuestNotification questText;
    [Tooltip("The text object that appears while a quest is active")]
    public QuestStatusUI questStatusText;
    [Tooltip("The menus that show up after a run, use the prefab in 'Prefabs/HUD'")]
    public GameObject resultsScreen;
    [Tooltip("Particle emitter that creates speed lines when the player moves")]
    public ParticleSystem speedParticles;
    /// <summary>
    /// Unity particle modules are handles to the system, so setting rateOverTime on this stored
    /// copy changes the live emitter.
    /// </summary>
    ParticleSystem.EmissionModule speedParticleEmission;

    #endregion

    #region Assigned Variables

    /// <summary>
    /// Loaded in Awake. Scrap is added to it during the run and at the results, and DisplayResults
    /// saves it.
    /// </summary>
    public PlayerSaveData playerStats;

    [Tooltip("Object that contains all the ship parts in the game")]
    public ShipPartsList partsList;

    /// <summary>
    /// Found by tag in Awake, so a tagged MissionManager must be in the scene before this ship
    /// wakes.
    /// </summary>
    [HideInInspector]
    public MissionManager missionManager;

    /// <summary>
    /// Null when no challenge is running. Only one challenge can be active at a time.
    /// </summary>
    MiniQuest currentQuest;

    /// <summary>
    /// Rewired player 0, assigned at the end of Awake. Update reads it every frame.
    /// </summary>
    [HideInInspector]
    public Rewired.Player playerControls;

    #endregion

    #region Sounds

    //Editor Variables//
    [Header("Sounds")]

    [Tooltip("The audio profile that contains all the player sound effects")]
    public PlayerAudioProfile audioProfile;

    [Tooltip("The AudioSource that plays a looping engine sound")]
    public AudioSource engineAudio;

    [Tooltip("The AudioSource that plays a looping engine sound while the ship is boosting, used to make the engine sound louder")]
    public AudioSource boostAudio;

    #endregion

    #region Debug Variables

    //Editor Variables//
    [Header("Debug")]

    [Tooltip("Should the ship use the stats they get from the save file, if false it will use whatever's set in the inspector")]
    public bool useLevel;

    /// <summary>
    /// When false, every collider on the ship model becomes a trigger, so solid collisions never
    /// reach OnCollisionEnter.
    /// </summary>
    [Tooltip("Should the ship be able to collide with obstacles in the scene")]
    public bool useCollision;

    [Tooltip("Should the ship be able fly forever without running out of fuel")]
    public bool infiniteFuel;

    /// <summary>
    /// With this set, DisplayResults uploads uploadScore in place of the run's score.
    /// </summary>
    [Tooltip("If set to true, the players leaderboard entry will be deleted, and replaced with the value passed into uploadScore")]
    public bool overrideSteamScore;

    [Tooltip("The score that is uploaded if overrideSteamScore is set to true")]
    public int uploadScore;
    #endregion

    //--Setup--//
    protected override void Awake()
    {
        //Steam
        ApplicationManager.CheckSteam();

        //Music
        ApplicationManager.StartMusic(musicEvent);
		// Audio and save data are set up before anything below reads the options or plays a sound.
		SoundEffectManager.GetAudioSource();

        //Game Data
        SaveLoadManager.LoadGame(playerStats);
        SaveLoadManager.LoadOptions();

        //Reset Timescale in case of upgop
        Time.timeScale = 1;

        //Assign
        missionManager = GameObject.FindGameObjectWithTag("MissionManager").GetComponent<MissionManager>();

        // Registers this ship globally before the part setup and the leaderboard work that follow.
        ApplicationManager.player = this;

        // Builds the leaderboard identity from scene, mission type and difficulty. It runs only
        // when the platform layer is active.
        if (ApplicationManager.steamEnabled)
        {
            string scene = ApplicationManager.GetSceneName();

            // Stays empty for any scene not named below, which leaves the stage number out of the
            // leaderboard name.
            string stageNumber = string.Empty;
            var type = missionManager.missionType;
            string leaderboardType = string.Empty;
            string diff = string.Empty;

            if (scene == "AsteroidField")
            {
                stageNumber = "1";
            }
            else if (scene == "ShipGraveyard")
            {
                stageNumber = "2";
            }
            else if (scene == "CrystalCaves")
            {
                stageNumber = "3";
            }
            else if (scene == "AlienSpace")
            {
                stageNumber = "4";
            }
            else if (scene == "BlockadeRun")
            {
                stageNumber = "5";
            }

            // Upper-case mission type tag, matching the leaderboard naming scheme above.
            if (type == MissionType.Goal)
            {
                leaderboardType = "GOAL";
            }
            else if (type == MissionType.Collect)
            {
                leaderboardType = "COLLECT";
            }
            else if (type == MissionType.Survive)
            {
                leaderboardType = "SURVIVE";
            }
            else if (type == MissionType.Checkpoint)
            {
                leaderboardType = "CHECKPOINT";
            }

            // Difficulty 0, 1 and 2 map to EASY, NORMAL and HARD.
            if (missionManager.difficulty == 0)
            {
                diff = "EASY";
            }
            else if (missionManager.difficulty == 1)
            {
                diff = "NORMAL";
            }
            else if (missionManager.difficulty == 2)
            {
                diff = "HARD";
            }

            // Leaderboard name in steam:
            // STAGE_<number>_<leaderboard type>_<leaderboard difficulty>
            Debug.Log("STAGE_" + stageNumber + "_" + leaderboardType + "_" + diff);

            // Upload to Leaderboard:
            // <Mission name>, <leaderboard type> , <Difficulty>
            string leaderboardEnum = missionManager.mission.levelName + ", " + leaderboardType.First() + leaderboardType.Substring(1).ToLower() + ", " + diff.First() + diff.Substring(1).ToLower();
            // Stores a readable form for later use. For example a level named Rift with GOAL and
            // HARD gives "Rift, Goal, Hard": first letter kept, the rest lower-cased.
            PlayerPrefs.SetString("Leaderboard", leaderboardEnum);

            SteamFunctions.FindLeaderboard(stageNumber, leaderboardType, diff);
        }

        // The ship model is spawned here and the part stats applied before base.Awake. The
        // colouring below reads shipModel right after.
        SetShipParts();
        base.Awake();

        //Change player colour
        ColourPicker playerColour = GetComponent<ColourPicker>();
        textureColour = new Color (PlayerPrefs.GetFloat("PlayerColourR"), PlayerPrefs.GetFloat("PlayerColourG"), PlayerPrefs.GetFloat("PlayerColourB"), PlayerPrefs.GetFloat("PlayerColourA"));
		// Colours the renderer on the root of the spawned ship model.
		playerColour.colouredGameObject = shipModel.GetComponent<Renderer>();
        playerColour.textureColour = textureColour;
        playerColour.SetColour();

        // Must follow SetShipParts, because it reads allEmitters, boostParticleEmitters and
        // shieldModels, which that method fills.
        SetVariables();

        // Duration is the whole countdown, read before Update starts lowering startTime. With 3
        // counts of 1 second, the camera descends over 3 seconds.
        DOTween.To(()=> cameraStartTimer, x => cameraStartTimer = x, 1, startTime*startCountdownTime);

        // Tells the first countdown frame to play the opening tick.
        firstUpdate = true;

        playerControls = ReInput.players.GetPlayer(0);

        ApplicationManager.SetDS4LightColour();

        // Hidden last, once the ship, camera and controls are ready.
        LoadingScreen.HideLoading();
    }

    /// <summary>
    /// Resets the controller light colour set in Awake when the application closes.
    /// </summary>
    void OnApplicationQuit()
    {
        ApplicationManager.StopDS4LightColour();
    }

    //--Update--//
    protected override void Update()
    {
        // While alive, Update runs the input, countdown and flight path. After death it runs the
        // drift and skip-to-results path.
        if (!isDead)
        {
            // Read before the inControl check so Pause can still close the pause menu while
            // control is off.
            if (playerControls.GetButtonDown("Pause"))
            {
                PauseAndUnpause();
            }

            if (inControl)
            {
                if (canMove)
                {

                    // The shared ship update runs only after the countdown, so steering has no
                    // effect while canMove is false.
                    base.Update();

                    //Update variables
                    UpdatePlayerTimers();

                    // Keeps flight score from building up while the game is paused.
                    if (Time.timeScale == 1)
                    {
                        AddScore(moveAmount, true);
                    }
                }
                else
                {
                    // The countdown plays one tick on its first frame, then one more each time the
                    // number changes.
                    if (firstUpdate)
                    {
                        SoundEffectManager.PlaySound(audioProfile.countdownSound);
                        firstUpdate = false;
                    }
                    startTimer += Time.deltaTime;
                    float startMove = startMoveSpeed * Time.deltaTime;
                    // Moves the ship straight along the rotation object's forward at
                    // startMoveSpeed while the player can't steer.
                    transform.Translate(rotObj.transform.forward * startMove, Space.World);

                    // Example with startCountdownTime 1 and 0.3-second frames: after four frames
                    // the timer is 1.2, it drops to 0.2 and startTime goes from 3 to 2.
                    if (startTimer > startCountdownTime)
                    {
                        startTimer -= startCountdownTime;
                        startTime--;

                        // Reaching 0 hands control over. It also places the first checkpoint,
                        // starts the challenge timer and schedules "GO!" to hide.
                        if (startTime == 0)
                        {
                            startText.text = "GO!";
                            canMove = true;

                            if (missionManager.missionType == MissionType.Checkpoint)
                            {
                                // The first checkpoint goes straight ahead, not at a random spot.
                                PlaceCheckPoint(true);
                            }
                            StartCoroutine(WaitToSpawnQuest());

                            StartCoroutine(EndStartText());

							SoundEffectManager.PlaySound(audioProfile.startSound);
                        }
                        else
                        {
                            startText.text = startTime.ToString();

							SoundEffectManager.PlaySound(audioProfile.countdownSound);
                        }
                    }
                }

                // Runs during the countdown too, where it lowers the camera along
                // cameraStartCurve.
                MoveCamera();
            }
        }
        else
        {
            // After a run ends, the ship drifts onward until the results appear.
            if (!displayedResults)
            {
                if (gameObject.activeInHierarchy)
                {
					// 45 units per second applies only after the winning turn-around has finished.
					float victoryMoveDistance = 45 * Time.deltaTime;

					if (!victoryMove)
                    {
						// Before that, or after a crash, the ship creeps at 15 units per second
						// along the camera's forward, and only while the space just ahead is
						// clear.
						victoryMoveDistance = 15 * Time.deltaTime;
						if (!Physics.CheckSphere(transform.position + (transform.forward * victoryMoveDistance), 1, victoryMoveMask, QueryTriggerInteraction.Ignore))
						{
							transform.Translate(playerCam.transform.forward * victoryMoveDistance, Space.World);
						}
                    }
					else
					{
						transform.Translate(transform.forward * victoryMoveDistance, Space.World);
					}
                }

                //Press OK button to skip to results
                var playerAccept = playerControls.GetButtonDown("Menu Submit");
                // Either Menu Submit or Pause skips the death delay and shows the results at once.
                var playerOverride = playerControls.GetButtonDown("Pause");
                if (playerAccept || playerOverride)
                {
                    DisplayResults();
                }
            }
			
        }

        // Score notifications run only when the platform layer is active and the player has
        // enabled them in options.
        if (ApplicationManager.steamEnabled && SaveLoadManager.optionsFile.scoreNotifs)
        {
            // The first time personalScore is non-zero, it is written into the save's high score
            // list for this mission. An existing entry is replaced only if it is lower.
            if (!foundPersonalScore && personalScore > 0)
            {
                foundPersonalScore = true;

                if (SaveLoadManager.saveFile.highScores.Count > 0)
                {
                    bool foundMission = false;

                    for (int i = 0; i < SaveLoadManager.saveFile.highScores.Count; i++)
                    {
                        if (SaveLoadManager.saveFile.highScores[i].missionName == missionManager.mission.name)
                        {
                            foundMission = true;

                            if (SaveLoadManager.saveFile.highScores[i].score < Mathf.Floor(personalScore))
                            {
                                SaveLoadManager.HighScore newHighScore;
                                newHighScore.score = (int)Mathf.Floor(personalScore);
                                newHighScore.missionName = missionManager.mission.name;

                                SaveLoadManager.saveFile.highScores[i] = newHighScore;
                            }
                        }
                    }

                    // No entry for this mission yet, so a new one is appended.
                    if (!foundMission)
                    {
                        SaveLoadManager.HighScore newHighScore;
                        newHighScore.score = (int)Mathf.Floor(personalScore);
                        newHighScore.missionName = missionManager.mission.name;

                        SaveLoadManager.saveFile.highScores.Add(newHighScore);
                    }
                }
                else
                {
                    SaveLoadManager.HighScore newHighScore;
                    newHighScore.score = (int)Mathf.Floor(personalScore);
                    newHighScore.missionName = missionManager.mission.name;

                    SaveLoadManager.saveFile.highScores.Add(newHighScore);
                }
            }

            // Example: with a personal best of 10,000, this fires once when the score reaches
            // 5,000 and shows "5000 POINTS TO PERSONAL BEST!".
            if (foundPersonalScore && !halfPersonalScoreNotification && score >= personalScore / 2)
            {
                CreateNotification(Mathf.Floor(personalScore - score) + " POINTS TO PERSONAL BEST!", false);
                halfPersonalScoreNotification = true;
            }

            // Requires the half-way message first, so a run fires the two messages in order.
            if (halfPersonalScoreNotification && !PersonalScoreNotification && score >= personalScore)
            {
                CreateNotification("NEW PERSONAL BEST!", false);
                PersonalScoreNotification = true;
            }

            // When the top score is the player's own best, only the personal messages are shown.
            if (topScore != personalScore)
            {
                if (!foundTopScore && topScore != 0)
                {
                    foundTopScore = true;
                }

                if (foundTopScore && !halfTopScoreNotification && score >= topScore / 2)
                {
                    CreateNotification(Mathf.Floor(topScore - score) + " POINTS TO TOP SCORE!", false);
                    halfTopScoreNotification = true;
                }

                if (halfTopScoreNotification && !topScoreNotification && score >= topScore)
                {
                    CreateNotification("NEW TOP SCORE!", false);
                    topScoreNotification = true;
                }
            }
        }

        // Copies the working gradient to every engine emitter each frame, so the boost blend in
        // UpdatePlayerTimers shows up.
        for (int i = 0; i < engineParticleEmitters.Count; i++)
        {
            var particleColour = engineParticleEmitters[i].colorOverLifetime;
            particleColour.color = currentEngineColour;
        }

        // Recorded at the end of the frame. A crash handled in the next physics step compares
        // against last frame's pose.
        previousPosition = transform.position;
        previousRotation = shipModel.transform.eulerAngles;
    }

    /// <summary>
    /// Resets all per-run state and wires the camera, effects and emitter lists. It assumes
    /// SetShipParts has already run.
    /// </summary>
    void SetVariables()
    {
        //Get Particle Emission Module
        speedParticleEmission = speedParticles.emission;
        // Speed lines start at normal density. ActivateBoost and EndBoost switch this rate.
        speedParticleEmission.rateOverTime = normalParticleDensity;

        //Set Camera FOV
        actualCam.fieldOfView = normalFOV;

        //Get Post Processing Manager
        screenEffects = actualCam.GetComponent<ScreenEffectsManager>();

        //Disable Boost Emitters
        for (int j = 0; j < boostParticleEmitters.Count; j++)
        {
            // Boost rings start off and only play while a boost is active.
            boostParticleEmitters[j].Stop();
        }

        //Play Engine Emitters
        for (int j = 0; j < engineParticleEmitters.Count; j++)
        {
            engineParticleEmitters[j].Play();
        }

        // With collision turned off, every ship collider becomes a trigger. Pickups still fire
        // OnTriggerEnter but obstacles can't crash the ship.
        if (!useCollision)
        {
            Collider[] colliders = shipModel.GetComponentsInChildren<Collider>();
            for (int j = 0; j < colliders.Length; j++)
            {
                colliders[j].isTrigger = true;
            }
        }

        //Gets the initial colour
        currentEngineColour = new Gradient();
        // A new Gradient built from the normal keys, so the per-frame colour edits never change
        // the gradient assigned in the inspector.
        currentEngineColour.SetKeys(normalEngineColour.colorKeys, normalEngineColour.alphaKeys);
        playerLevel = playerStats.level;
        playerStartExp = playerStats.exp;

        //Set level minimum to 1
        if (playerLevel <= 0)
        {
            // A save with level 0 or less is treated as level 1.
            playerLevel = 1;
        }

        //Disable Photo Camera
        photoCamera.SetActive(false);

        // At start of playing the game, player movement is at a constant speed,
        // until the countdown passes and they can control the ship again
        canMove = false;
        // Shows the first countdown number before Update starts counting down.
        startText.text = startTime.ToString();

        //Set Bools
        isDead = false;
        playerWon = false;
        victoryMove = false;
        displayedResults = false;
        // The run starts unpaused and in control. Movement stays locked by canMove until the
        // countdown ends.
        inControl = true;

        //Set non zero values
        shieldCount = 0;
        // 1 is the unboosted factor. ActivateBoost tweens it up to boostAmount and EndBoost tweens
        // it back.
        boostAmountCurrent = 1;
        multiplierAmount = 1;
        // Starting at 1 means the post-boost colour blend does not run until a boost has ended.
        postBoostTimer = 1;
        currentFuel = startingFuel;
        invulnerabilityState = false;
        personalScore = 0;

        // Achievement bools
        axisPressedX = false;
        axisPressedY = false;
        axisPressedZ = false;
        rollPressed = false;

        //Start Timers Early
        startTimer = 0f;

        //Set Current Camera
        currentCamera = actualCam.gameObject;

        //Make the camera a child of nothing
        playerCam.transform.parent = null;

        // Both canvases are detached so the ship's tumble and turn-around never move the HUD.
        uiCanvas.transform.SetParent(null);
        pauseCanvas.transform.SetParent(null);

        //Set All Engine Emitter Lists
        if (allEmitters != null)
        {
            // Each named group must exist under TurningEmitters, or Find returns null and this
            // line throws.
            TurnUpEmitterList = allEmitters.transform.Find("TurnUp").GetComponentsInChildren<ParticleSystem>().ToList();
            TurnDownEmitterList = allEmitters.transform.Find("TurnDown").GetComponentsInChildren<ParticleSystem>().ToList();
            TurnLeftEmitterList = allEmitters.transform.Find("TurnLeft").GetComponentsInChildren<ParticleSystem>().ToList();
            TurnRightEmitterList = allEmitters.transform.Find("TurnRight").GetComponentsInChildren<ParticleSystem>().ToList();

            RollLeftEmitterList = allEmitters.transform.Find("RollLeft").GetComponentsInChildren<ParticleSystem>().ToList();
            RollRightEmitterList = allEmitters.transform.Find("RollRight").GetComponentsInChildren<ParticleSystem>().ToList();

            // Every turning emitter, so they can all be stopped at once when input stops or the
            // ship crashes.
            AllTurnEmitterList = allEmitters.GetComponentsInChildren<ParticleSystem>().ToList();
        }

        //Disable Shields
        for (int j = 0; j < shieldModels.Count; j++)
        {
            // Shields start hidden and appear with the first shield pickup.
            shieldModels[j].SetActive(false);
        }

        //Find Level Spawner
        GameObject spawner = GameObject.FindGameObjectWithTag("LevelSpawner");
        // Levels without a tagged spawner simply get no replacement pickups.
        if (spawner != null)
        {
            objectSpawner = spawner.GetComponent<RandomSpawning>();
        }

        //Set Goal Position
        if (missionManager.gate != null)
        {
            // In Goal missions the gate is placed on the world Z axis at the distance set for the
            // difficulty.
            if (missionManager.difficulty == 0)
            {
                if (missionManager.missionType == MissionType.Goal)
                {
                    missionManager.gate.transform.position = new Vector3(0, 0, missionManager.gateDistanceEasy);
                }
            }
            else if (missionManager.difficulty == 1)
            {
                if (missionManager.missionType == MissionType.Goal)
                {
                    missionManager.gate.transform.position = new Vector3(0, 0, missionManager.gateDistanceMedium);
                }
            }
            else if (missionManager.difficulty == 2)
            {
                if (missionManager.missionType == MissionType.Goal)
                {
                    missionManager.gate.transform.position = new Vector3(0, 0, missionManager.gateDistanceHard);
                }
            }
        }

        //Set Survive Time
        if (missionManager.missionType == MissionType.Survive)
        {
            surviveTime = missionManager.mission.surviveTime;
        }

        //Set Checkpoint Fuel Loss
        if (missionManager.missionType == MissionType.Checkpoint)
        {
            // Checkpoint missions use their own drain rate, because each checkpoint refills the
            // tank.
            fuelLoss = missionManager.mission.checkpointFuelLoss;
        }
        else
        {
            fuelLoss = fuelLossPerSecond;
        }

        //Set Challenge
        missionText.text = "Current Mission:\n" + missionManager.mission.missionDescription;
        // The challenge panel stays hidden until a challenge is picked up.
        challengeDisplay.SetActive(false);

        //Start Movement
        MoveCamera();
    }

    /// <summary>
    /// Spawns the selected ship, wings and engines from PlayerPrefs indices, adds their stats, and
    /// sorts their emitters into engine and boost lists. Shield objects are collected once
    /// everything has been spawned.
    /// </summary>
    void SetShipParts()
    {
        playerStats.player = this;

        //Spawn Ship Model
        ShipPart currentShipPart = GetShip(PlayerPrefs.GetInt("Ship"));
        // Parented to this object, so the model moves with the player transform.
        shipModel = Instantiate(currentShipPart.gameObject, transform);
        shipModel.tag = "Player";

        // Headlights follow the model, so they turn with the ship's tilt.
        headlights.transform.SetParent(shipModel.transform);

        //Get Ship Slots
        List<Transform> shipPartTransformChildren = new List<Transform>(GetComponentsInChildren<Transform>(true));

        // The search includes inactive children because it passes true, so disabled slots and
        // emitter groups are still found.
        for (int i = 0; i < shipPartTransformChildren.Count; i++)
        {
            //If a wing slot then assign it to the list
            if (shipPartTransformChildren[i].name.Contains("Wing Slot"))
            {
                wingSlots.Add(shipPartTransformChildren[i].gameObject);
            }

            //If an engine slot then assign it to the list
            if (shipPartTransformChildren[i].name.Contains("Engine Slot"))
            {
                engineSlots.Add(shipPartTransformChildren[i].gameObject);
            }

            if (shipPartTransformChildren[i].name.Contains("TurningEmitters"))
            {
                allEmitters = shipPartTransformChildren[i].gameObject;
            }
        }

        //Spawn parts
        if (partsList != null)
        {

            //Stats, apply after spawning part
            if (useLevel)
            {
                // Each stat point adds 5 to speed or turning and takes 0.1 off the roll curve
                // length. For example, rollStat 3 makes the roll 0.3 shorter.
                moveSpeed += currentShipPart.speedStat * 5;
                turnSpeed += currentShipPart.turnStat * 5;
                dodgeCurveLength -= currentShipPart.rollStat * 0.1f;
            }

            //SPAWN WINGS
            for (int i = 0; i < wingSlots.Count; i++)
            {
                //Spawn the wing
                ShipPart currentWing = GetWing(PlayerPrefs.GetInt("Wing"));
                // A slot whose name ends in "2" takes the child "Wing_2" from the wing prefab.
                GameObject wingTemp = currentWing.transform.Find("Wing_" + wingSlots[i].name.Last()).gameObject;
                GameObject wing = Instantiate(wingTemp, wingSlots[i].transform.position, wingSlots[i].transform.rotation, wingSlots[i].transform);
                // The template's local offset and rotation are copied after parenting, so the part
                // sits in the slot the same way it sits in the prefab.
                wing.transform.localPosition = wingTemp.transform.localPosition;
                wing.transform.localRotation = wingTemp.transform.localRotation;
                // Each spawned wing needs a WingCollisionScript, which repair and crash logic use
                // later.
                wings.Add(wing.GetComponent<WingCollisionScript>());

                //Stats
                if (useLevel)
                {
                    //Apply wing 0 stats because all wings are the same, just different models
                    if (wingSlots[i] == wingSlots.First())
                    {
                        // Stats are added only for the first slot, so a wing counts once however
                        // many slots it fills.
                        moveSpeed += currentWing.GetComponent<ShipPart>().speedStat * 5;
                        turnSpeed += currentWing.GetComponent<ShipPart>().turnStat * 5;
                        dodgeCurveLength -= currentWing.GetComponent<ShipPart>().rollStat * 0.1f;
                    }
                }

                // Emitters under the slot go to the boost list if their name contains
                // "EngineRingBoost". All others go to the engine list.
                ParticleSystem[] slotEmitters = wingSlots[i].GetComponentsInChildren<ParticleSystem>();

                for (int j = 0; j < slotEmitters.Length; j++)
                {
                    if (slotEmitters[j].name.Contains("EngineRingBoost"))
                        boostParticleEmitters.Add(slotEmitters[j]);
                    else
                        engineParticleEmitters.Add(slotEmitters[j]);
                }
            }

            //SPAWN ENGINES
            for (int i = 0; i < engineSlots.Count; i++)
            {
                //Spawn the engine
                ShipPart currentEngine = GetEngine(PlayerPrefs.GetInt("Engine"));
                // Same slot-suffix rule as the wings. A slot ending in "1" takes "Engine_1".
                GameObject engineTemp = currentEngine.transform.Find("Engine_" + engineSlots[i].name.Last()).gameObject;
                GameObject engine = Instantiate(engineTemp, engineSlots[i].transform.position, engineSlots[i].transform.rotation, engineSlots[i].transform);
                engine.transform.localPosition = engineTemp.transform.localPosition;
                engine.transform.localRotation = engineTemp.transform.localRotation;

                //Stats
                if (useLevel && engineSlots[i] == engineSlots.First())
                {
                    // The engine's stats count once, from the first engine slot.
                    moveSpeed += currentEngine.GetComponent<ShipPart>().speedStat * 5;
                    turnSpeed += currentEngine.GetComponent<ShipPart>().turnStat * 5;
                    dodgeCurveLength -= currentEngine.GetComponent<ShipPart>().rollStat * 0.1f;
                }

                //Get Emitters
                ParticleSystem[] slotEmitters = engineSlots[i].GetComponentsInChildren<ParticleSystem>();

                for (int j = 0; j < slotEmitters.Length; j++)
                {
                    if (slotEmitters[j].name.Contains("EngineRingBoost"))
                        boostParticleEmitters.Add(slotEmitters[j]);
                    else
                        engineParticleEmitters.Add(slotEmitters[j]);
                }
            }
        }
        else
        {
            // Without a parts list only the ship body is built, so no wings or engines are
            // spawned.
            Debug.Log("Did not find ShipPartList, can not load modular parts");
        }

        //Get Shields
        shipPartTransformChildren = new List<Transform>(GetComponentsInChildren<Transform>(true));
        // Scans again after spawning, so shield objects inside the new parts are included.
        for (int i = 0; i < shipPartTransformChildren.Count; i++)
        {
            //If a shield part then assign it to the list
            if (shipPartTransformChildren[i].name.Contains("Shields"))
            {
                shieldModels.Add(shipPartTransformChildren[i].gameObject);
            }
        }
    }

    //Function For Parts
    ShipPart GetShip(int newIndex)
    {
        // Falls back to the first ship when the stored index is out of range or that ship is
        // locked. For example, index 5 with three ships gives Ships[0].
        if (newIndex < partsList.Ships.Count && newIndex < partsList.Ships.Count)
        {
            if (partsList.Ships[newIndex].partStatus.unlocked)
            {
                return partsList.Ships[newIndex];
            }
        }

        return partsList.Ships[0];
    }

    /// <summary>
    /// Returns the stored wing if it is in range and unlocked, otherwise the first wing.
    /// </summary>
    ShipPart GetWing(int newIndex)
    {
        if (newIndex < partsList.Wings.Count)
        {
            if (partsList.Wings[newIndex].partStatus.unlocked)
            {
                return partsList.Wings[newIndex];
            }
        }

        return partsList.Wings[0];
    }

    /// <summary>
    /// Returns the stored engine if it is in range and unlocked, otherwise the first engine.
    /// </summary>
    ShipPart GetEngine(int newIndex)
    {
        if (newIndex < partsList.Engines.Count)
        {
            if (partsList.Engines[newIndex].partStatus.unlocked)
            {
                return partsList.Engines[newIndex];
            }
        }

        return partsList.Engines[0];
    }

    /// <summary>
    /// Hides the "GO!" text one scaled second after control starts.
    /// </summary>
    IEnumerator EndStartText()
    {
        yield return new WaitForSeconds(1f);
        startText.gameObject.SetActive(false);
    }

    //--Updates--//
    void UpdatePlayerTimers()
    {
        // Counts flight time only after the countdown, because Update calls this method only when
        // canMove is true.
        lifeTimer += Time.deltaTime;

        // A boost counts as active only when boostAmountCurrent has reached boostAmount, so the
        // 0.3 second ramp-up does not consume boostTimer.
        if (boostAmountCurrent >= boostAmount)
        {
            boostTimer -= Time.deltaTime;

            // When the timer runs out, the boost ends and the boost timer sprite is shown if it is
            // hidden.
            if (boostTimer < 0)
            {
                EndBoost();
                SoundEffectManager.PlaySound(audioProfile.boostEndSound);

                if (!uiCanvas.boostTimerSprite.gameObject.activeInHierarchy)
                {
                    uiCanvas.boostTimerSprite.gameObject.SetActive(true);
                }
            }

            GradientColorKey[] newColorKeys = new GradientColorKey[currentEngineColour.colorKeys.Length];
            for (int i = 0; i < currentEngineColour.colorKeys.Length; i++)
            {
                // Blend factor is elapsed boost time multiplied by BoostEffectFadeInTime. With
                // boostTime 5, half a second gone and a fade-in of 2, the factor reaches 1, full
                // boost colour. Each frame blends from the already blended keys.
                newColorKeys[i] = new GradientColorKey(Color.Lerp(currentEngineColour.colorKeys[i].color, boostEngineColour.colorKeys[i].color, (boostTime - boostTimer) * BoostEffectFadeInTime), currentEngineColour.colorKeys[i].time);
            }

            currentEngineColour.SetKeys(newColorKeys, currentEngineColour.alphaKeys);
        }
        else if (postBoostTimer < 1)
        {
            // Rises by 2 per second, so the colour fade-back lasts half a second.
            postBoostTimer += Time.deltaTime / 0.5f;

            GradientColorKey[] newColorKeys = new GradientColorKey[currentEngineColour.colorKeys.Length];
            for (int i = 0; i < currentEngineColour.colorKeys.Length; i++)
            {
                newColorKeys[i] = new GradientColorKey(Color.Lerp(currentEngineColour.colorKeys[i].color, normalEngineColour.colorKeys[i].color, postBoostTimer * BoostEffectFadeOutTime), currentEngineColour.colorKeys[i].time);
            }

            currentEngineColour.SetKeys(newColorKeys, currentEngineColour.alphaKeys);
        }

        // Multipliers run out as a whole: the amount goes straight back to 1, not down one pickup
        // at a time.
        if (multiplierAmount > 1)
        {
            multiplierTimer -= Time.deltaTime;

            if (multiplierTimer < 0)
            {
                multiplierAmount = 1;
                multiplierTimer = 0;
                uiCanvas.EndMultiplier();
            }
        }

        // Keeps advancing the camera acceleration curve between turn starts.
        curveTimerCam += Time.deltaTime / cameraCurveLength;

        if (missionManager.missionType == MissionType.Survive)
        {
            missionManager.survivetimer += Time.deltaTime;
            // Reaching the survive time is a win. EndRun then sets isDead, so this check doesn't
            // fire again.
            if (missionManager.survivetimer >= surviveTime)
            {
                EndRun(true, true);
            }
        }

        if (!infiniteFuel)
        {
            if (!fuelFilling)
            {
                // Drain stops while a refuel tween is filling the tank.
                currentFuel -= Time.deltaTime * fuelLoss;

                // An empty tank ends the run as a loss with the ship still shown.
                if (currentFuel <= 0)
                {
                    endText = "Out Of Fuel";
                    EndRun(false, true);
                }
            }
        }
    }

    /// <summary>
    /// Toggles the pause menu. Pausing always works at normal time scale, but resuming works only
    /// from the top pause page.
    /// </summary>
    public void PauseAndUnpause()
    {
        if(Time.timeScale == 1f)
        {
            // Stopping time freezes tweens and physics that use scaled time. inControl is cleared
            // so Update skips flight logic.
            Time.timeScale = 0f;
            pauseCanvas.SetActive(true);
            inControl = false;
            SoundEffectManager.PlaySound(audioProfile.pauseSound);
            return;
        }
        else if(pauseCanvas.activeInHierarchy)
        {
            MenuScript pauseMenu = pauseCanvas.GetComponent<MenuScript>();
            // Pressing Pause inside a sub-menu does nothing. Only the page whose name contains
            // "Pause" can resume play.
            if (pauseMenu.currentMenu.name.Contains("Pause"))
            {
                // Control comes back immediately, but time scale and the canvas change a frame
                // later, inside Unpause.
                StartCoroutine(Unpause());
                inControl = true;
                SoundEffectManager.PlaySound(audioProfile.unpauseSound);
                return;
            }
        }
    }

    /// <summary>
    /// A plain null yield waits one frame whatever the time scale, so this still runs while time is
    /// stopped.
    /// </summary>
    IEnumerator Unpause()
    {
        yield return null;
        Time.timeScale = 1f;
        pauseCanvas.SetActive(false);
    }

    /// <summary>
    /// Supplies the player's input step for the ship movement.
    /// </summary>
    protected override void HandleInput()
    {
        PlayerMovementInput();
    }

    /// <summary>
    /// Reads the three turn axes and the four roll buttons each frame. It sets the turn direction,
    /// the curve timers and flags, and starts barrel rolls.
    /// </summary>
    void PlayerMovementInput()
    {
        var vertical = playerControls.GetAxisRaw("Vertical Movement");
        var horizontal = playerControls.GetAxisRaw("Horizontal Movement");
        var roll = playerControls.GetAxisRaw("Roll Movement");


        // Vertical input drives the x component (pitch) and horizontal drives y (yaw). Roll is
        // negated into z.
        inputDirection = new Vector3(vertical, horizontal, -roll);
        // Pitch is flipped unless the invert option is on, so the default is pull-back-to-climb.
        if (!SaveLoadManager.optionsFile.invertY)
            inputDirection.x *= -1;


        #region Turning

        if (inputDirection != Vector3.zero)
        {
            if (inputDirection.magnitude > 1)
            {
                // Keeps diagonals from turning faster. For example, (1, 1, 0) has length 1.414 and
                // becomes (0.707, 0.707, 0).
                inputDirection.Normalize();
            }

            // The camera acceleration curve restarts only when a turn begins from full rest, not
            // when input changes during a turn.
            if (!isTurning && turnVelocity == Vector3.zero)
            {
                curveTimerCam = 0;
            }

            turnDirection = inputDirection;
            isTurning = true;

            HandleEmitters();
        }
        else
        {
            for (int i = 0; i < AllTurnEmitterList.Count; i++)
            {
                AllTurnEmitterList[i].Stop();
            }

            if (isTurning)
            {
                // Releasing all turn input restarts the per-axis curve timers for the next turn.
                curveTimerX = 0;
                curveTimerY = 0;
                curveTimerZ = 0;
            }
            turnDirection = Vector3.zero;
            isTurning = false;
        }

        if (!Mathf.Approximately(playerControls.GetAxis("Horizontal Movement"), 0f))
        {
            // On the press edge of horizontal input, curveTimerY restarts and any reverse curve
            // for that axis is cancelled.
            if (!axisPressedX)
            {
                curveTimerY = 0;
                reverseCurveX = false;
            }
            axisPressedX = true;
        }
        else
        {
            if (axisPressedX == true)
            {
                reverseCurveX = true;
                // On release, the current turn speed is stored as a fraction of the maximum for
                // the reverse curve. For example, 45 out of 90 gives 0.5.
                turnAmountX = turnVelocity.y / turnSpeed;
            }
            axisPressedX = false;
        }

        if (!Mathf.Approximately(playerControls.GetAxis("Vertical Movement"), 0f))
        {
            if (!axisPressedY)
            {
                curveTimerX = 0;
                reverseCurveY = false;
            }
            axisPressedY = true;
        }
        else
        {
            if (axisPressedY == true)
            {
                reverseCurveY = true;
                turnAmountY = turnVelocity.x / turnSpeed;
            }
            axisPressedY = false;
        }

        if (!Mathf.Approximately(playerControls.GetAxis("Roll Movement"), 0f))
        {
            if (!axisPressedZ)
            {
                curveTimerZ = 0;
                reverseCurveZ = false;
            }
            axisPressedZ = true;

            // Builds up only while roll is held. Sixty seconds without letting go unlocks the
            // achievement once.
            axisPressedZTimer += Time.deltaTime;
            if (ApplicationManager.steamEnabled)
            {
                if (!SteamStatsAndAchievements.CheckAchievement("ROLL_MINUTE_1_15") && axisPressedZTimer > 60f)
                {
                    // Unlock ROLL_MINUTE_1_15 : Rolling Stone
                    SteamStatsAndAchievements.SetAchievement("ROLL_MINUTE_1_15");
                }
            }
        }
        else
        {
            if (axisPressedZ == true)
            {
                reverseCurveZ = true;
                turnAmountZ = turnVelocity.z / turnSpeed;
            }
            axisPressedZ = false;
            axisPressedZTimer = 0;
        }

        #endregion

        #region Dodging
        bool playerRolled = false;
        // A new roll needs the previous roll finished and every roll button released since it
        // started.
        if (!isDodging && !rollPressed)
        {
            if (playerControls.GetButtonDown("Barrel Roll Left"))
            {
                // A horizontal and a vertical roll can combine. Left plus up gives (-1, 1), which
                // is normalized below to (-0.707, 0.707).
                dodgeDirection.x = -1;
                rollPressed = true;
                playerRolled = true;
            }
            else if (playerControls.GetButtonDown("Barrel Roll Right"))
            {
                dodgeDirection.x = 1;
                rollPressed = true;
                playerRolled = true;
            }

            if (playerControls.GetButtonDown("Barrel Roll Up"))
            {
                dodgeDirection.y = 1;
                rollPressed = true;
                playerRolled = true;
            }
            else if (playerControls.GetButtonDown("Barrel Roll Down"))
            {
                dodgeDirection.y = -1;
                rollPressed = true;
                playerRolled = true;
            }
        }

        if (playerControls.GetButtonUp("Barrel Roll Left") || playerControls.GetButtonUp("Barrel Roll Right") ||
            playerControls.GetButtonUp("Barrel Roll Up") || playerControls.GetButtonUp("Barrel Roll Down"))
        {
            // rollPressed clears only when none of the four roll buttons is still held, so
            // releasing one of two held buttons doesn't allow a new roll.
            if (!playerControls.GetButton("Barrel Roll Left") && !playerControls.GetButton("Barrel Roll Right") &&
                !playerControls.GetButton("Barrel Roll Up") && !playerControls.GetButton("Barrel Roll Down"))
            {
                rollPressed = false;
            }
        }

        if (playerRolled && currentQuest!=null)
        {
            // Reports each new roll press to the active challenge.
            currentQuest.SendQuestData("BarrelRoll");
        }

        if (dodgeDirection != Vector3.zero && !isDodging)
        {
            if (dodgeDirection.magnitude > 1)
            {
                dodgeDirection.Normalize();
            }
            // Starts the roll coroutine and plays its sound once per new roll, because isDodging
            // blocks this branch while a roll runs.
            StartCoroutine(StartRoll());

            SoundEffectManager.PlaySound(audioProfile.barrelRollSound);
        }
        #endregion

        // Once turning has fully stopped, the reverse curves are cleared so the next release
        // starts fresh.
        if (turnVelocity == Vector3.zero)
        {
            reverseCurveX = false;
            reverseCurveY = false;
            reverseCurveZ = false;
        }
    }

    /// <summary>
    /// Plays or stops each thruster group from the sign of the input. Positive y is right and
    /// negative y is left. Negative x is up and positive x is down. Negative z rolls right and
    /// positive z rolls left.
    /// </summary>
    void HandleEmitters()
    {
        if (inputDirection.y > 0)
        {
            for (int i = 0; i < TurnRightEmitterList.Count; i++)
            {
                TurnRightEmitterList[i].Play();
            }
        }
        else
        {
            for (int i = 0; i < TurnRightEmitterList.Count; i++)
            {
                TurnRightEmitterList[i].Stop();
            }
        }

        if (inputDirection.y < 0)
        {
            for (int i = 0; i < TurnLeftEmitterList.Count; i++)
            {
                TurnLeftEmitterList[i].Play();
            }
        }
        else
        {
            for (int i = 0; i < TurnLeftEmitterList.Count; i++)
            {
                TurnLeftEmitterList[i].Stop();
            }
        }

        if (inputDirection.x < 0)
        {
            for (int i = 0; i < TurnUpEmitterList.Count; i++)
            {
                TurnUpEmitterList[i].Play();
            }
        }
        else
        {
            for (int i = 0; i < TurnUpEmitterList.Count; i++)
            {
                TurnUpEmitterList[i].Stop();
            }
        }

        if (inputDirection.x > 0)
        {
            for (int i = 0; i < TurnDownEmitterList.Count; i++)
            {
                TurnDownEmitterList[i].Play();
            }
        }
        else
        {
            for (int i = 0; i < TurnDownEmitterList.Count; i++)
            {
                TurnDownEmitterList[i].Stop();
            }
        }

        if (inputDirection.z < 0)
        {
            for (int i = 0; i < RollRightEmitterList.Count; i++)
            {
                RollRightEmitterList[i].Play();
            }
        }
        else
        {
            for (int i = 0; i < RollRightEmitterList.Count; i++)
            {
                RollRightEmitterList[i].Stop();
            }
        }
        if (inputDirection.z > 0)
        {
            for (int i = 0; i < RollLeftEmitterList.Count; i++)
            {
                RollLeftEmitterList[i].Play();
            }
        }
        else
        {
            for (int i = 0; i < RollLeftEmitterList.Count; i++)
            {
                RollLeftEmitterList[i].Stop();
            }
        }
    }

    #region Cosmetic

    /// <summary>
    /// During flight the camera rig follows the ship's position exactly and turns toward its
    /// rotation at a limited rate. During the countdown it only lowers toward the ship.
    /// </summary>
    void MoveCamera()
    {
        if (canMove)
        {
            if (isDodging && curveTimerDodge <= 1)
            {
                // While a barrel roll is in progress, the rig is pushed sideways by the same curve
                // as the ship, so the roll's shift shows on screen.
                playerCam.transform.Translate(transform.right * dodgeDirection.x * dodgeMoveCurve.Evaluate(curveTimerDodge) * dodgeSpeedMove, Space.World);
            }

            float maxCamMove = cameraTurnSpeed * Time.deltaTime;

            if (curveTimerCam <= 1)
            {
                maxCamMove *= cameraAccelerationCurve.Evaluate(curveTimerCam);
            }

            float CamAngle = Quaternion.Angle(playerCam.transform.rotation, transform.rotation);
            // The turn step grows with the gap. With cameraTurnSpeed 200 and a 0.02 s frame the
            // budget is 4 degrees, and a 50 degree gap scales it to 2 degrees this frame.
            playerCam.transform.rotation = Quaternion.RotateTowards(playerCam.transform.rotation, Quaternion.Euler(AdjustRotation(transform.eulerAngles)), maxCamMove*(CamAngle/100));

            playerCam.transform.position = transform.position;
        }
        else
        {
            // Only the height is animated. x and z track the ship while y falls from 10 to 0 as
            // the start curve goes from 0 to 1.
            playerCam.transform.position = new Vector3(transform.position.x, 10 - (cameraStartCurve.Evaluate(cameraStartTimer) * 10), transform.position.z);
        }
    }

    /// <summary>
    /// Adds a shield while below maxShields. At the cap, a pickup that has a text gives 100 points
    /// times the multiplier instead.
    /// </summary>
    public void ActivateShields(Text shieldPickup)
    {
        if (shieldCount < maxShields)
        {
            shieldCount++;

            //Enable Shield Models
            for (int i = 0; i < shieldModels.Count; i++)
            {
                shieldModels[i].SetActive(true);
            }

            if (shieldPickup != null)
            {
                shieldPickup.text = "SHIELD";
            }

            SoundEffectManager.PlaySound(audioProfile.shieldStartSound);
        }
        else if (shieldPickup != null)
        {
            AddScore(100, true);
            // The text shows the multiplied points. With a 3x multiplier it reads "+300 POINTS".
            shieldPickup.text = "+" + (100 * multiplierAmount) + " POINTS";

            SoundEffectManager.PlaySound(audioProfile.scoreSound);
        }
    }

    /// <summary>
    /// Starts or extends a boost. The speed factor ramps up, the timer refills and the camera
    /// effects fade in.
    /// </summary>
    public void ActivateBoost()
    {
        // Boost emitters and the start sound are used only when no boost is running. A pickup
        // during a boost plays the reset sound.
        if (boostAmountCurrent < boostAmount)
        {
            //Enable Boost Emitters
            for (int i = 0; i < boostParticleEmitters.Count; i++)
            {
                boostParticleEmitters[i].Play();
            }

            SoundEffectManager.PlaySound(audioProfile.boostStartSound);
        }
        else
        {
            SoundEffectManager.PlaySound(audioProfile.boostResetSound);
        }

        // Pauses any wind-down tweens left by EndBoost, so they don't pull the speed, view or blur
        // back down against the new boost.
        DOTween.Pause("BoostCooldown");

        // The speed factor reaches boostAmount over 0.3 seconds. Only then does UpdatePlayerTimers
        // start counting boostTimer down.
        DOTween.To(() => boostAmountCurrent, x => boostAmountCurrent = x, boostAmount, 0.3f);

        //Reset the timer
        boostTimer = boostTime;

        //Change camera properties
        speedParticleEmission.rateOverTime = boostParticleDensity;
        DOTween.To(() => screenEffects.lensAbberations.vignette.blur, x => screenEffects.lensAbberations.vignette.blur = x, boostBlurAmount, BoostEffectFadeInTime);
        DOTween.To(() => screenEffects.lensAbberations.vignette.desaturate, x => screenEffects.lensAbberations.vignette.desaturate = x, boostDesaturateAmount, BoostEffectFadeInTime);
        DOTween.To(() => actualCam.fieldOfView, x => actualCam.fieldOfView = x, boostFOV, BoostEffectFadeInTime);

        boostAudio.Play();
    }

    /// <summary>
    /// Winds the boost down over one second and tags those tweens, so a later ActivateBoost can
    /// pause them.
    /// </summary>
    void EndBoost()
    {
        float boostEndSpeed = 1;
        // OnComplete forces exactly 1 at the end, so the speed factor finishes at the unboosted
        // value.
        DOTween.To(() => boostAmountCurrent, x => boostAmountCurrent = x, 1, boostEndSpeed).OnComplete(()=> {
            boostAmountCurrent = 1;
        }).SetId("BoostCooldown");

        // Cleared so a leftover negative value doesn't carry into the next boost.
        boostTimer = 0;

		speedParticleEmission.rateOverTime = normalParticleDensity;

        DOTween.To(() => actualCam.fieldOfView, x => actualCam.fieldOfView = x, normalFOV, BoostEffectFadeOutTime * boostEndSpeed).SetId("BoostCooldown");
        DOTween.To(() => screenEffects.lensAbberations.vignette.blur, x => screenEffects.lensAbberations.vignette.blur = x, 0, BoostEffectFadeOutTime * boostEndSpeed).SetId("BoostCooldown");
        DOTween.To(() => screenEffects.lensAbberations.vignette.desaturate, x => screenEffects.lensAbberations.vignette.desaturate = x, 0, BoostEffectFadeOutTime * boostEndSpeed).SetId("BoostCooldown");

        for (int i = 0; i < boostParticleEmitters.Count; i++)
        {
            boostParticleEmitters[i].Stop();
        }

        // Starts the half-second engine colour fade-back in UpdatePlayerTimers.
        postBoostTimer = 0;

        boostAudio.Stop();
    }

    /// <summary>
    /// Adds the pickup's scrap and points and writes both on its popup text.
    /// </summary>
    public void ScrapPickup(PickUp scrapPickup, Text scrapText)
    {
        CollectScrap(scrapPickup.value);

        // Scrap is rounded and points use the multiplier. A value of 4.6 at 2x reads "+5 SCRAP"
        // and "+200 POINTS".
        scrapText.text = "+" + Mathf.RoundToInt(scrapPickup.value) + " SCRAP\n+" + (100 * multiplierAmount) + " POINTS";
    }

    /// <summary>
    /// Scrap goes straight into playerStats and is only saved by DisplayResults. Each call also
    /// gives 100 points times the multiplier.
    /// </summary>
    public void CollectScrap(float value)
    {
        playerStats.scrap += Mathf.RoundToInt(value);
        AddScore(100, true);

        SoundEffectManager.PlaySound(audioProfile.scrapSound);
    }

    /// <summary>
    /// Stacks additively and restarts the full multiplier timer. At 2x, a 3x pickup gives 4x.
    /// </summary>
    public void ActivateMultiplier(float value, Text multiplierText)
    {
        multiplierAmount += value - 1;
        multiplierTimer = multiplierTime;

        uiCanvas.StartMultiplier();

        if (multiplierText != null)
        {
            multiplierText.text = "MULTIPLIER";
        }

        SoundEffectManager.PlaySound(audioProfile.multiplierSound);
    }

    /// <summary>
    /// Counts objectives only in Collect missions. Reaching the required count ends the run as a
    /// win.
    /// </summary>
    public void CollectObjective(Text objectivePickup)
    {
        if (missionManager.missionType == MissionType.Collect)
        {
            missionManager.collectablesCurrent ++;
            // The popup shows progress, for example "3/5".
            objectivePickup.text = missionManager.collectablesCurrent + "/" + missionManager.mission.collectCount;

            if (missionManager.collectablesCurrent >= missionManager.mission.collectCount)
            {
                EndRun(true, true);
            }

            SoundEffectManager.PlaySound(audioProfile.objectiveSound);
        }
    }

    /// <summary>
    /// Refuels in every mission. In Checkpoint missions it also counts progress and either wins the
    /// run or places the next checkpoint.
    /// </summary>
    public void PassCheckpoint(Text checkpointPickup)
    {
        // skipNext is set just before Refuel, whose fuel sound is the next PlaySound call.
        SoundEffectManager.skipNext = true;
        Refuel();
        if (missionManager.missionType == MissionType.Checkpoint)
        {
            missionManager.checkpointsCurrent ++;
            checkpointPickup.text = missionManager.checkpointsCurrent + "/" + missionManager.mission.checkpointCount;

            if (missionManager.checkpointsCurrent >= missionManager.mission.checkpointCount)
            {
                EndRun(true, true);
            }
            else
            {
                PlaceCheckPoint(false);
            }

            SoundEffectManager.PlaySound(audioProfile.objectiveSound);
        }
    }

    /// <summary>
    /// Spawns one checkpoint, either straight ahead or at a random point on a sphere around the
    /// ship. The distance grows with difficulty.
    /// </summary>
    public void PlaceCheckPoint(bool spawnInFront)
    {
        bool checkpointValid = false;
        int index = 0;
        Vector3 checkpointPosition = new Vector3();
        if (spawnInFront)
        {
            // Straight ahead along world Z at 300 units plus 100 per difficulty level. Difficulty
            // 1 gives 400 units.
            checkpointPosition = transform.position + new Vector3(0, 0, 300 + (100 * missionManager.difficulty));
        }
        else
        {
            do
            {
                Vector3 checkpointView;
                do
                {
                    // Each candidate starts the stop flag afresh; it is set once 200 candidates
                    // have been tried.
                    checkpointValid = index >= 200;

                    // Candidates lie on a sphere of the same radius around the ship. On hard
                    // (difficulty 2) that is 500 units.
                    checkpointPosition = transform.position + (UnityEngine.Random.onUnitSphere * (300 + (100 * missionManager.difficulty)));
                    index++;

                    // A candidate with no checkpointMask overlap inside 15 units ends the search
                    // once it is in view.
                    if (!Physics.CheckSphere(checkpointPosition, 15f, checkpointMask, QueryTriggerInteraction.Collide))
                        checkpointValid = true;

                    // A negative z means the candidate is behind the main camera, and the inner
                    // loop then tries again.
                    checkpointView = Camera.main.WorldToScreenPoint(checkpointPosition);
                }
                while (checkpointView.z < 0);
            }
            while (!checkpointValid);
        }

        Instantiate(CheckpointPrefab, checkpointPosition, CheckpointPrefab.transform.rotation);
    }

    /// <summary>
    /// Tops the tank back up to startingFuel, taking time in proportion to the missing fuel.
    /// </summary>
    public void Refuel()
    {
        if (!fuelFilling)
        {
            fuelFilling = true;
            // With 25 out of 100 fuel left it takes 0.75 seconds. A full tank takes 0 seconds.
            // fuelFilling clears when the tween completes.
            DOTween.To(() => currentFuel, x => currentFuel = x, startingFuel, (1 * (1 - (currentFuel / startingFuel)))).OnComplete(delegate { fuelFilling = false; });
            SoundEffectManager.PlaySound(audioProfile.fuelSound);
        }
    }

    /// <summary>
    /// Reattaches every detached wing. If nothing needed repair and there is a popup, it gives 100
    /// points times the multiplier instead.
    /// </summary>
    public void RepairParts(Text repairPickup)
    {
        // Finishes any running damage-modifier tweens at once, before the wings reattach.
        DOTween.Complete("DamageModifier");

        bool repair = false;

        for (int i = 0; i < wings.Count; i++)
        {
            if (!wings[i].attached)
            {
                wings[i].AttachWing();
                repair = true;
            }
        }

        if (repairPickup != null)
        {
            if (!repair)
            {
                AddScore(100, true);
                repairPickup.text = "+" + (100 * multiplierAmount) + " POINTS";
                SoundEffectManager.PlaySound(audioProfile.scoreSound);
            }
            else
            {
                repairPickup.text = "REPAIR";
                SoundEffectManager.PlaySound(audioProfile.repairSound);
            }
        }
    }
    #endregion

    #region Ending

    /// <summary>
    /// Fades out the HUD and marks the player dead, then shows the results after deathTime unless a
    /// button press already showed them.
    /// </summary>
    IEnumerator PlayerDied()
    {
        uiCanvas.group.DOFade(0, 0.5f);

        // Set before the first yield. StartCoroutine runs up to that point at once, so isDead is
        // already true when EndRun returns.
        isDead = true;

        yield return new WaitForSeconds(deathTime);

        if (!displayedResults)
        {
            DisplayResults();
        }
    }

    /// <summary>
    /// Turns the final score into scrap and experience and updates this mission's high score. It
    /// then reports stats, leaderboard and achievements, saves, and fades into the results screen
    /// once.
    /// </summary>
    void DisplayResults()
    {
        // One scrap per pointsForScrap points, rounded down. A score of 25,300 with 1,000 points
        // per scrap gives 25.
        scrapFromScore = (int)Mathf.Floor(score / pointsForScrap);

        if (playerWon)
        {
            // A won mission adds its fixed scrap reward on top.
            scrapFromScore += missionManager.mission.reward;
        }

        playerStats.scrap += scrapFromScore;
        playerEarntExp += (int)Mathf.Floor(score);

        // Same high score rule as in Update, but using the final score with bonuses. It replaces
        // this mission's entry if the entry is lower, or adds one.
        if (SaveLoadManager.saveFile.highScores.Count > 0)
        {
            bool foundMission = false;

            for (int i = 0; i < SaveLoadManager.saveFile.highScores.Count; i++)
            {
                if (SaveLoadManager.saveFile.highScores[i].missionName == missionManager.mission.name)
                {
                    foundMission = true;

                    if (SaveLoadManager.saveFile.highScores[i].score < (int)Mathf.Floor(score))
                    {
                        SaveLoadManager.HighScore newHighScore;
                        newHighScore.score = (int)Mathf.Floor(score);
                        newHighScore.missionName = missionManager.mission.name;

                        SaveLoadManager.saveFile.highScores[i] = newHighScore;
                    }
                }
            }

            if (!foundMission)
            {
                SaveLoadManager.HighScore newHighScore;
                newHighScore.score = (int)Mathf.Floor(score);
                newHighScore.missionName = missionManager.mission.name;

                SaveLoadManager.saveFile.highScores.Add(newHighScore);
            }
        }
        else
        {
            SaveLoadManager.HighScore newHighScore;
            newHighScore.score = (int)Mathf.Floor(score);
            newHighScore.missionName = missionManager.mission.name;

            SaveLoadManager.saveFile.highScores.Add(newHighScore);
        }

        if (ApplicationManager.steamEnabled)
        {
            if (!SteamStatsAndAchievements.CheckAchievement("TOTAL_SCORE_1_2"))
            {
                // Reports progress only when this run crosses a 100,000 step. A total of 180,000
                // plus 30,000 crosses 200,000 and reports 210,000 of 500,000.
                if ((ApplicationManager.totalScore < 100000 && ApplicationManager.totalScore + (int)Mathf.Floor(score) >= 100000) ||
                    (ApplicationManager.totalScore < 200000 && ApplicationManager.totalScore + (int)Mathf.Floor(score) >= 200000) ||
                    (ApplicationManager.totalScore < 300000 && ApplicationManager.totalScore + (int)Mathf.Floor(score) >= 300000) ||
                    (ApplicationManager.totalScore < 400000 && ApplicationManager.totalScore + (int)Mathf.Floor(score) >= 400000))
                {
                    // Indicate TOTAL_SCORE_1_2 progress
                    SteamFunctions.IndicateAchievementProgress("TOTAL_SCORE_1_2", (uint)(ApplicationManager.totalScore + (int)Mathf.Floor(score)), 500000);
                }
            }

            if (!SteamStatsAndAchievements.CheckAchievement("TOTAL_SCRAP_1_8"))
            {
                // Reports progress when this run's scrap crosses a 500 step of the lifetime total,
                // up to 2,000.
                if ((ApplicationManager.totalScrap < 500 && ApplicationManager.totalScrap + scrapFromScore >= 500) ||
                    (ApplicationManager.totalScrap < 1000 && ApplicationManager.totalScrap + scrapFromScore >= 1000) ||
                    (ApplicationManager.totalScrap < 1500 && ApplicationManager.totalScrap + scrapFromScore >= 1500))
                {
                    // Indicate TOTAL_SCRAP_1_8 progress
                    SteamFunctions.IndicateAchievementProgress("TOTAL_SCRAP_1_8", (uint)(ApplicationManager.totalScrap + scrapFromScore), 2000);
                }
            }

            if (!SteamStatsAndAchievements.CheckAchievement("KEEP_SCRAP_1_9"))
            {
                // Checks the scrap held after this run's payout, not the lifetime total.
                if (playerStats.scrap >= 1000)
                {
                    // Unlock KEEP_SCRAP_1_9 : Scrap Horder
                    SteamStatsAndAchievements.SetAchievement("KEEP_SCRAP_1_9");
                }
            }

            // When the DebugCommands flag on this object is set, no score is uploaded.
            if (!GetComponent<DebugCommands>().dirtyCheater)
            {
                if (overrideSteamScore)
                {
                    SteamFunctions.UploadScore(uploadScore);
                }
                else
                {
                    SteamFunctions.UploadScore((int)Mathf.Floor(score));
                }
            }
            else
            {
                Debug.Log("You're lousy!");
            }

            // Requests the leaderboard entries around the player and logs if the request can't
            // start.
            if (!SteamFunctions.DownloadScoresGlobalAround())
            {
                Debug.Log("Could not download leaderboard entires");
            }
        }

        // Totals are raised only after the threshold checks above, which compare the old totals
        // with the old plus this run.
        ApplicationManager.totalScore += (int)Mathf.Floor(score);
        ApplicationManager.totalScrap += scrapFromScore;

        if (ApplicationManager.steamEnabled)
        {
            SteamStatsAndAchievements.SetStat((int)StatsID.SCORE, ApplicationManager.totalScore);
            SteamStatsAndAchievements.SetStat((int)StatsID.SCRAP, ApplicationManager.totalScrap);
        }

        // Saves the scrap, experience and high scores changed above.
        SaveLoadManager.SaveGame(playerStats);

        if (!displayedResults)
        {
            displayedResults = true;
            uiCanvas.blackOverlay.DOFade(1, 0.5f).OnComplete(delegate
            {
                // The results prefab is spawned 1,000 units behind its own position. Its camera
                // eases in from a height of 2.
                GameObject results = Instantiate(resultsScreen, resultsScreen.transform.position + new Vector3(0, 0, -1000), resultsScreen.transform.rotation);
                results.transform.Find("ScreenCamera").DOMoveY(2, 0.5f).From();

                // skipNext is turned off for the results sound and on again right after.
                SoundEffectManager.skipNext = false;
				SoundEffectManager.PlaySound(audioProfile.resultsScreenAppearSound);
                SoundEffectManager.skipNext = true;
            });
        }
    }

    /// <summary>
    /// Adds to the run score unless dead. EndRun adds its bonuses before starting PlayerDied, so
    /// they still count.
    /// </summary>
    public void AddScore(float scoreToAdd, bool useMultiplier)
    {
        if (!isDead)
        {
            if (useMultiplier)
            {
                score += scoreToAdd * multiplierAmount;
            }
            else
            {
                score += scoreToAdd;
            }

            // Unlocks the achievement at 50,000 points, and unlike the other unlocks this one
            // doesn't check steamEnabled first.
            if (!SteamStatsAndAchievements.CheckAchievement("HIGH_SCORE_1_1"))
            {
                if (score >= 50000)
                {
                    // Unlock HIGH_SCORE_1_1
                    SteamStatsAndAchievements.SetAchievement("HIGH_SCORE_1_1");
                }
            }
        }
    }

    public void RestartScene()
    {
        ApplicationManager.ReloadScene();
    }

    /// <summary>
    /// Stops the music and clears the "Menu Override" flag before loading the menu scene.
    /// </summary>
    public void GoToMenu()
    {
        ApplicationManager.StopMusic();
        PlayerPrefs.SetInt("Menu Override", 0);
        ApplicationManager.LoadScene("MenuScene");
    }

    public void QuitGame()
    {
        ApplicationManager.QuitGame();
    }

    /// <summary>
    /// Hides the pause menu and HUD and turns on the photo camera. Time scale stays as the pause
    /// left it.
    /// </summary>
    public void StartPhotoMode()
    {
        inControl = false;
        pauseCanvas.SetActive(false);
        photoCamera.SetActive(true);
        uiCanvas.gameObject.SetActive(false);

        currentCamera = photoCamera;
    }

    /// <summary>
    /// Returns to the pause menu and camera, and marks the next sound to skip after the stop sound.
    /// </summary>
    public void StopPhotoMode()
    {
        inControl = true;
        pauseCanvas.SetActive(true);

        photoCamera.SetActive(false);
        uiCanvas.gameObject.SetActive(true);

        currentCamera = actualCam.gameObject;

        SoundEffectManager.PlaySound(audioProfile.stopPhotoCameraSound);
        SoundEffectManager.skipNext = true;
    }

    /// <summary>
    /// Handles a hit on one wing. Shields absorb it. Without shields the wing breaks off and speed
    /// and turning are changed, unless the ship is invulnerable.
    /// </summary>
    public void LosePart(WingCollisionScript part)
    {
        if (!invulnerabilityState)
        {
            if (shieldCount > 0)
            {
                LoseShields();

                part.ObstacleBounce();
            }
            else
            {
                // The parent name is checked for "L" before "R", so a name containing both counts
                // as left.
                if (part.transform.parent.name.Contains("L"))
                {
                    DOTween.Complete("DamageModifier");

                    // Each hit takes 0.2 off the speed modifier from its completed value. A left
                    // hit adds 0.2 to turning and a right hit takes 0.2 off, each over one second.
                    DOTween.To(() => damageSpeedModifier, x => damageSpeedModifier = x, damageSpeedModifier - 0.2f, 1).SetId("DamageModifier");
                    DOTween.To(() => damageTurningModifier, x => damageTurningModifier = x, damageTurningModifier + 0.2f, 1).SetId("DamageModifier");
                }
                else if (part.transform.parent.name.Contains("R"))
                {
                    DOTween.Complete("DamageModifier");

                    DOTween.To(() => damageSpeedModifier, x => damageSpeedModifier = x, damageSpeedModifier - 0.2f, 1).SetId("DamageModifier");
                    DOTween.To(() => damageTurningModifier, x => damageTurningModifier = x, damageTurningModifier - 0.2f, 1).SetId("DamageModifier");
                }

                for (int i = 0; i < part.damageParticles.Count; i++)
                {
                    part.damageParticles[i].Play();
                }

                // Particles start before the wing is detached, with a hit sound and camera shake.
                part.DetachPart();
                SoundEffectManager.PlaySound(audioProfile.damageSound);
                CameraShake();
            }
        }
    }

    void LoseShields()
    {
        shieldCount--;
        // Shield models stay visible until the last shield is gone.
        if (shieldCount == 0)
        {
            //Disable Shield Models
            for (int i = 0; i < shieldModels.Count; i++)
            {
                shieldModels[i].SetActive(false);
            }
        }


        // Kills any running cooldown without completing it, so invulnerability restarts at full
        // length instead of ending early.
        DOTween.Kill("ShieldCooldown", false);

        invulnerabilityState = true;
        float cooldown = 0;
        // A tween from 0 to 0 serves only as a timer that clears invulnerability after
        // shieldLossInvulnerabilityTime.
        DOTween.To(() => cooldown, x => cooldown = x, 0, shieldLossInvulnerabilityTime).OnComplete(delegate { invulnerabilityState = false; }).SetId("ShieldCooldown");

        CameraShake();
        SoundEffectManager.PlaySound(audioProfile.shieldEndSound);
    }

    public void CameraShake()
    {
        shakeCam.StartShake();
    }

    /// <summary>
    /// Shows a popup message unless dead. It needs notifications enabled with the platform layer
    /// active, or the override flag.
    /// </summary>
    public void CreateNotification(string message, bool overrideHideOption)
    {
        if (!isDead)
        {
            if ((ApplicationManager.steamEnabled && SaveLoadManager.optionsFile.scoreNotifs) || overrideHideOption)
            {
                GameObject instantiatedText = null;

                instantiatedText = Instantiate(notificationText.gameObject);

                // Placed under the HUD canvas's first child at the template's screen position.
                instantiatedText.transform.SetParent(uiCanvas.transform.GetChild(0));
                instantiatedText.transform.localScale = new Vector3(1, 1, 1);
                instantiatedText.transform.position = notificationText.transform.position;

                Text instantiatedTextScript = instantiatedText.GetComponentInChildren<Text>();

                instantiatedTextScript.text = message;

                SoundEffectManager.PlaySound(audioProfile.notificationSound);
            }
        }
    }

    /// <summary>
    /// Shows a centred upper-case challenge message and copies it, without its "CHALLENGE: "
    /// prefix, to the pause menu's challenge panel.
    /// </summary>
    public void CreateQuestNotification(string message)
    {
        if (!isDead)
        {
            GameObject instantiatedText = null;

            instantiatedText = Instantiate(questText.gameObject);

            instantiatedText.transform.SetParent(uiCanvas.transform.GetChild(0));
            instantiatedText.transform.localPosition = Vector2.zero;
            instantiatedText.transform.localScale = new Vector3(1, 1, 1);

            Text instantiatedTextScript = instantiatedText.GetComponentInChildren<Text>();

            instantiatedTextScript.text = message.ToUpper();

            // Replace is case-sensitive and works on the message as passed in, not the upper-cased
            // copy.
            message = message.Replace("CHALLENGE: ", string.Empty);
            challengeText.text = "Current Challenge:\n" + message;
            challengeDisplay.SetActive(true);
        }
    }
    /// <summary>
    /// Turns the ship to its reflected heading over 0.15 seconds, unless a tween is already driving
    /// the transform.
    /// </summary>
    public void ShipBounce(Vector3 normal)
    {
        if (!DOTween.IsTweening(transform))
        {
            // The new heading mirrors forward about the contact normal. Hitting a wall head-on
            // turns the ship straight back.
            Vector3 refl = Vector3.Reflect((transform.forward), normal);

            Quaternion rot = Quaternion.FromToRotation((transform.forward), refl);

            transform.DORotateQuaternion((transform.rotation * rot), 0.15f).SetId("ShipBounce");
        }
    }
    #endregion

    #region Dynamic Challenge

    /// <summary>
    /// Pays a finished challenge and schedules the next one. A reward of 5 gives 5 scrap, 100
    /// points times the multiplier from CollectScrap, and 500 unmultiplied points.
    /// </summary>
    public void CompleteQuest()
    {
        if (!isDead)
        {
            CreateQuestNotification(("Challenge Complete! Reward: " + currentQuest.reward + " Scrap and " + (currentQuest.reward * 100) + " points!").ToUpper());
            SoundEffectManager.PlaySound(audioProfile.questWinSound);
            SoundEffectManager.skipNext = true;
            CollectScrap(currentQuest.reward);
            AddScore(currentQuest.reward * 100, false);

            // The finished quest object is destroyed and the slot cleared before the next quest
            // timer starts.
            Destroy(currentQuest.gameObject);
            currentQuest = null;
            challengeDisplay.SetActive(false);

            StartCoroutine(WaitToSpawnQuest());
        }
    }

    /// <summary>
    /// Shows the failure, destroys the quest and starts the timer for the next one.
    /// </summary>
    public void FailQuest()
    {
        CreateQuestNotification("Challenge Failed".ToUpper());
        SoundEffectManager.PlaySound(audioProfile.questLoseSound);
        Destroy(currentQuest.gameObject);
        currentQuest = null;
        challengeDisplay.SetActive(false);

        StartCoroutine(WaitToSpawnQuest());
    }

    #endregion

    //--Coroutines--//
    IEnumerator WaitToSpawnQuest()
    {
        // Waits a random time between the two limits before offering a new challenge.
        yield return new WaitForSeconds(Random.Range(minQuestWaitTime, maxQuestWaitTime));

        if (!isDead)
        {
            // The integer Random.Range excludes its upper bound, so the index is always a valid
            // list position. The quest spawns at the ship.
            Instantiate(quests[Random.Range(0, quests.Count)], transform.position, transform.rotation);
        }
    }

    /// <summary>
    /// Ends the run once. It records the result, hides or shows the ship, adds the win and fuel
    /// bonuses, reports achievements and analytics, starts the ending motion and then PlayerDied.
    /// </summary>
    void EndRun(bool won, bool showPlayer)
    {
        playerWon = won;

        if (playerWon)
        {
            endText = "Mission Complete!";
        }

        // showPlayer is false for crashes. Those hide the model and turn off its colliders so
        // nothing else touches the wreck.
        shipModel.SetActive(showPlayer);

        if (!showPlayer)
        {
            Collider[] colliders = shipModel.GetComponentsInChildren<Collider>();
            for (int j = 0; j < colliders.Length; j++)
            {
                colliders[j].enabled = false;
            }
        }

        // Winds down any boost so the end motion and screen effects start from normal values.
        EndBoost();

        gameplayScore = (int)Mathf.Floor(score);

        if (playerWon)
        {
            if (missionManager.missionType != MissionType.Survive)
            {
                // The time bonus shrinks after bonusTimeStart. With a 60 s duration, a 30 s start
                // and a finish at 60 s, the factor is 0.5, so 1,000 bonus points give 1,500 after
                // the times 3.
                winScore = (int)Mathf.Floor((missionManager.mission.bonusTimeDuration - (lifeTimer - missionManager.mission.bonusTimeStart)) / missionManager.mission.bonusTimeDuration * missionManager.mission.bonusTimePoints * 3);
            }
            else
            {
                winScore = missionManager.mission.bonusTimePoints;
            }

            // Finishing later than the bonus window gives a negative value, which is clamped to 0.
            if (winScore <= 0)
            {
                winScore = 0;
            }
            AddScore(winScore, false);

            // Fuel left pays up to 10,000 points. 40 percent of a tank gives 4,000.
            fuelScore = (int)Mathf.Floor((currentFuel / startingFuel) * (10000));
            AddScore(fuelScore, false);

            if (ApplicationManager.steamEnabled)
            {
                if (!SteamStatsAndAchievements.CheckAchievement("BEAT_STAGE_1_0"))
                {
                    SteamStatsAndAchievements.SetAchievement("BEAT_STAGE_1_0");
                }

                // This check reads the mission's own difficulty, while the leaderboard and
                // analytics read the manager's.
                if (missionManager.mission.difficulty == 2)
                {
                    if (!SteamStatsAndAchievements.CheckAchievement("BEAT_STAGE_HARD_1_7"))
                    {
                        // Unlock BEAT_STAGE_HARD_1_7
                        SteamStatsAndAchievements.SetAchievement("BEAT_STAGE_HARD_1_7");
                    }
                }

                if (missionManager.missionType == MissionType.Goal)
                {
                    if (!SteamStatsAndAchievements.CheckAchievement("BEAT_STAGE_GOAL_1_10"))
                    {
                        // Unlock BEAT_STAGE_GOAL_1_10
                        SteamStatsAndAchievements.SetAchievement("BEAT_STAGE_GOAL_1_10");
                    }
                }
                else if (missionManager.missionType == MissionType.Collect)
                {
                    if (!SteamStatsAndAchievements.CheckAchievement("BEAT_STAGE_COLLECT_1_11"))
                    {
                        // Unlock BEAT_STAGE_COLLECT_1_11
                        SteamStatsAndAchievements.SetAchievement("BEAT_STAGE_COLLECT_1_11");
                    }
                }
                else if (missionManager.missionType == MissionType.Survive)
                {
                    if (!SteamStatsAndAchievements.CheckAchievement("BEAT_STAGE_SURVIVE_1_12"))
                    {
                        // Unlock BEAT_STAGE_SURVIVE_1_12
                        SteamStatsAndAchievements.SetAchievement("BEAT_STAGE_SURVIVE_1_12");
                    }
                }
                else if (missionManager.missionType == MissionType.Checkpoint)
                {
                    if (!SteamStatsAndAchievements.CheckAchievement("BEAT_STAGE_CHECKPOINT_1_13"))
                    {
                        // Unlock BEAT_STAGE_CHECKPOINT_1_13
                        SteamStatsAndAchievements.SetAchievement("BEAT_STAGE_CHECKPOINT_1_13");
                    }
                }
            }

            // Win and loss send the same fields under different event names.
            Dictionary<string, object> analyticsParameters = new Dictionary<string, object>() {
                {"Score", (int)Mathf.Floor(score)},
                {"Time", lifeTimer},
                {"Scene", ApplicationManager.GetSceneName()},
                {"Mission", missionManager.missionType.ToString()},
                {"Difficulty", missionManager.difficulty} };
            Analytics.CustomEvent("playerWon", analyticsParameters);
        }
        else
        {
            Dictionary<string, object> analyticsParameters = new Dictionary<string, object>() {
                {"Score", (int)Mathf.Floor(score)},
                {"Time", lifeTimer},
                {"Scene", ApplicationManager.GetSceneName()},
                {"Mission", missionManager.missionType.ToString()},
                {"Difficulty", missionManager.difficulty} };
            Analytics.CustomEvent("playerDied", analyticsParameters);
        }



        // The child named AsteroidSpawner is detached, so it stops following the ship.
        Transform particleSpawner = transform.Find("AsteroidSpawner");
        if (particleSpawner!=null)
        {
            particleSpawner.parent = null;
        }

        if (showPlayer)
        {
            if (playerWon)
            {
                Vector3 oldAngle = transform.eulerAngles;
                // The ship is first set facing backwards. DOLocalRotate with From then animates it
                // from the old angle to that turned pose over one second.
                transform.rotation *= Quaternion.AngleAxis(-180, Vector3.up);

                for (int i = 0; i < engineParticleEmitters.Count; i++)
                {
                    engineParticleEmitters[i].Stop();
                }

                transform.DOLocalRotate(oldAngle, 1f).From().OnComplete(delegate
                {
                    // After the turn, victoryMove switches Update to the faster forward drift, and
                    // the engines and boost rings relight.
                    victoryMove = true;
                    for (int i = 0; i < engineParticleEmitters.Count; i++)
                    {
                        engineParticleEmitters[i].Play();
                    }
                    for (int i = 0; i < boostParticleEmitters.Count; i++)
                    {
                        boostParticleEmitters[i].Play();
                    }
                    
                    SoundEffectManager.skipNext = false;
                    SoundEffectManager.PlaySound(audioProfile.boostStartSound);
                });
            }
            else
            {
                Rigidbody shipBody = GetComponent<Rigidbody>();
                // Freeing all constraints lets the impulses below spin and throw the ship.
                shipBody.constraints = RigidbodyConstraints.None;

                // Movement since last frame, expressed along the camera's axes, times 15 becomes
                // the launch impulse.
                Vector3 lastMovement = actualCam.transform.InverseTransformDirection(transform.position - actualCam.transform.position) - actualCam.transform.InverseTransformDirection(previousPosition - actualCam.transform.position);
                shipBody.AddRelativeForce(lastMovement * 15, ForceMode.Impulse);

                // Spin comes from last frame's change in Euler angles times 4, plus a small random
                // nudge on x and y.
                shipBody.AddRelativeTorque((shipModel.transform.eulerAngles - previousRotation) * 4 + new Vector3(Random.Range(-.5f, .5f), Random.Range(-.5f, .5f)), ForceMode.Impulse);

                for (int i = 0; i < engineParticleEmitters.Count; i++)
                {
                    engineParticleEmitters[i].Stop();
                }
                for (int i = 0; i < boostParticleEmitters.Count; i++)
                {
                    boostParticleEmitters[i].Stop();
                }
                for (int i = 0; i < AllTurnEmitterList.Count; i++)
                {
                    AllTurnEmitterList[i].Stop();
                }
            }
        }
        else
        {
			if (playerWon)
			{
                // A win with the ship hidden plays the warp sound instead of the turn-around.
                SoundEffectManager.PlaySound(audioProfile.warpSound);
            }
        }
        engineAudio.Stop();
        // Must come last. The bonuses above need isDead still false for AddScore to count them,
        // and PlayerDied sets it.
        StartCoroutine(PlayerDied());
    }
    //--Triggers--//
    void OnTriggerEnter(Collider col)
    {
        // Pickups and challenges are ignored after the run ends.
        if (!isDead)
        {

            // Dispatches on the pickup type. The pickup's popup text is passed to its handler,
            // then copied into the HUD.
            if (col.gameObject.tag == "PickUp")
            {
                var pickUp = col.gameObject.GetComponent<PickUp>();
                var objective = false;

                GameObject instantiatedText = null;
                instantiatedText = pickUp.collectedText.gameObject;
                Text instantiatedTextScript = instantiatedText.GetComponent<Text>();

                // The collected flag keeps a pickup from applying twice if more than one ship
                // collider touches it before it is destroyed.
                if (!pickUp.collected)
                {
                    switch (pickUp.pickUp)
                    {
                        case PickUp.PickUpType.Shields:
                            ActivateShields(instantiatedTextScript);

                            break;
                        case PickUp.PickUpType.Boost:
                            ActivateBoost();

                            break;
                        case PickUp.PickUpType.Scrap:
                            ScrapPickup(pickUp, instantiatedTextScript);
                            break;
                        case PickUp.PickUpType.Multiplier:
                            ActivateMultiplier(pickUp.value, instantiatedTextScript);
                            break;
                        case PickUp.PickUpType.Objective:
                            CollectObjective(instantiatedTextScript);
                            objective = true;
                            break;
                        case PickUp.PickUpType.Repair:
                            RepairParts(instantiatedTextScript);

                            break;
                        case PickUp.PickUpType.Fuel:
                            Refuel();
                            break;
                        case PickUp.PickUpType.Checkpoint:
                            PassCheckpoint(instantiatedTextScript);
                            break;
                    }

                    if (currentQuest != null)
                    {
                        // Every collected pickup, whatever its type, is reported to the active
                        // challenge.
                        currentQuest.SendQuestData("GotPickup");
                    }


                    pickUp.collected = true;
                }
                else
                {
                    // Its popup, destroy and replacement came with the first collider.
                    return;
                }

                if (pickUp.collectedText != null)
                {
                    // A copy of the popup text is placed at the centre of the HUD canvas.
                    GameObject newInstantiatedText = Instantiate(instantiatedText);
                    newInstantiatedText.transform.SetParent(uiCanvas.transform);
                    newInstantiatedText.transform.localPosition = Vector3.zero;
                }
                Destroy(pickUp.gameObject);

                // Objectives are replaced with objectives and everything else with a random
                // power-up, so the level keeps its count.
                if (objectSpawner != null)
                {
                    if (objective)
                    {
                        objectSpawner.SpawnPowerUpOnEdge(objectSpawner.GetRandomObjective());
                    }
                    else
                    {
                        objectSpawner.SpawnPowerUpOnEdge(objectSpawner.GetRandomPowerUp());
                    }
                }
            }
            else if (col.tag == "MiniQuest" && currentQuest == null)
            {
                // A challenge object starts only if no challenge is running and it is still
                // inactive.
                MiniQuest quest = col.GetComponent<MiniQuest>();

                if (quest.questStatus == MiniQuest.QuestStatus.Inactive)
                {
                    currentQuest = quest;
                    quest.questStatus = MiniQuest.QuestStatus.Active;
                    CreateQuestNotification(currentQuest.description);

                    GameObject instantiatedText = null;
                    instantiatedText = Instantiate(questStatusText.gameObject);

                    instantiatedText.transform.SetParent(uiCanvas.transform.GetChild(0));
                    instantiatedText.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

                    // The quest gets its own status display, scaled to 0.8 under the HUD.
                    currentQuest.statusUI = instantiatedText.GetComponent<QuestStatusUI>();

                    SoundEffectManager.PlaySound(audioProfile.questStartSound);
                }


            }
        }
    }
    //--Collisions--//
    void OnCollisionEnter(Collision col)
    {
        if (!isDead)
        {
            // A shield takes any hit except the end goal. The goal always goes to the crash-or-win
            // branch below.
            if (shieldCount > 0 && col.transform.tag != "EndGoal")
            {
                LoseShields();

                if (col.gameObject.GetComponent<Rigidbody>() != null)
                {
                    Rigidbody rock = col.gameObject.GetComponent<Rigidbody>();
                    rock.drag = obstacleHitLaunchDrag;
                    rock.angularDrag = obstacleHitLaunchDrag;
                    // The obstacle gets new drag and an impulse away along the contact direction.
                    // Its speed is then set to exactly obstacleHitLaunchForce.
                    rock.AddForce((col.contacts[0].point - transform.position).normalized * obstacleHitLaunchForce, ForceMode.Impulse);
                    rock.velocity = (rock.velocity).normalized * obstacleHitLaunchForce;
                }

                // Lasers and explosions take a shield but don't bounce the ship.
                if (col.gameObject.tag != "Laser" && col.gameObject.tag != "Explosion")
                {
                    ShipBounce(col.contacts[0].normal);
                }
            }
            else if (!invulnerabilityState || col.transform.tag == "EndGoal")
            {
                // A hit obstacle with a Rigidbody is made kinematic so the ship can't push it
                // away.
                Rigidbody colliderRB = col.gameObject.GetComponent<Rigidbody>();
                if (colliderRB != null)
                {
                    colliderRB.isKinematic = true;
                }

                bool success = false;

                // Only the end goal in a Goal mission counts as success. Touching it in any other
                // mission type is a crash.
                if (col.transform.tag == "EndGoal" && missionManager.missionType == MissionType.Goal)
                {
                    success = true;
                }

                if (!success)
                {
                    Instantiate(explosionEffect, transform.position, transform.rotation);
                    SoundEffectManager.PlaySound(audioProfile.explosionSound);

                    //BREAK PARTS
                    for (int i = 0; i < wings.Count; i++)
                    {
                        // On a crash every wing still attached breaks off.
                        if (wings[i].attached)
                        {
                            wings[i].DetachPart();
                        }
                    }

                    // Pushes every Rigidbody within 100 units outward with an impulse of 10.
                    Collider[] colliders = Physics.OverlapSphere(transform.position, 100f);
                    for (int i = 0; i < colliders.Count(); i++)
                    {
                        Rigidbody rb = colliders[i].GetComponent<Rigidbody>();
                        if (rb != null)
                        {
                            rb.AddExplosionForce(10f, transform.position, 100f, 0, ForceMode.Impulse);
                        }
                    }

                    // Doubles the shake strength before shaking, and the value stays doubled
                    // afterwards.
                    shakeCam.shakeIntensity *= 2;
                    CameraShake();
                }

                // This text is also set on success, but EndRun replaces it with "Mission
                // Complete!" for a win.
                endText = "You Crashed!";
                EndRun(success, false);
            }
            else if (invulnerabilityState && (col.gameObject.tag != "Laser" && col.gameObject.tag != "Explosion"))
            {
                // While invulnerable, solid hits other than lasers and explosions bounce the ship.
                ShipBounce(col.contacts[0].normal);
            }
        }
    }
}
