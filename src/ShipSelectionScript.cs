/*
 * Runs a ship-building menu with three horizontal carousels, for engines, wings and hulls. Each
 * carousel holds nine instantiated copies drawn from the parts in partsList that are unlocked or
 * findable, and the copy at index 4 of each window is the current choice. Update turns input into
 * ChangeCol calls, which shift one window by a part, recentre its container and rebuild the
 * spinning preview through SetShip, SetWings and SetEngines. UpdateText then refreshes the stat
 * bars, the names and, via CheckPrice, setupCost. HitNextButton saves the choices and loads the
 * scene only once nothing is left to buy, and UnloadMenu empties every list after MenuEnd so the
 * next OnEnable starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using UnityEngine.EventSystems;
using Steamworks;
using Rewired;

/// <summary>
/// Displays all the ship parts and allows the player to buy new ones and select them
/// </summary>
public class ShipSelectionScript : MainMenuScreen
{
    #region INSPECTOR_VARIABLES
    [Header("Ship Selection")]
    [Tooltip("How fast the currently selected ship rotates")]
    public float shipRotationSpeed;
    [Tooltip("How far apart the different parts are diplayed")]
    public float PartDistance;
    [Tooltip("How far a part menu can scroll before the position resets")]
    public float PartSnapDistance;
    [Tooltip("The directory of the wings folder from the resources folder")]
    public string wingsResourcesFolderDirectory;
    [Tooltip("The directory of the engines folder from the resources folder")]
    public string enginesResourcesFolderDirectory;
    [Tooltip("The directory of the ships folder from the resources folder")]
    public string shipsResourcesFolderDirectory;
    [Tooltip("Object that contains all the ship parts in the game")]
    public ShipPartsList partsList;
    [Tooltip("The Sprite that moves to the part bar that is currently highlighted")]
    public GameObject SelectionCursor;
    #endregion
    #region OBJECT_MANAGEMENT_VARIABLES
    private ShipPart currentWing, currentEngine, currentShip;//The part data for the current select setup
    /// <summary>
    /// Selects which carousel ChangeCol moves: 0 for engines, 1 for wings, 2 for ships. SetRow only
    /// stores values below 3.
    /// </summary>
    private int currentRow;
    [HideInInspector]
    public bool canSelect;//Used to check if the player can navigate menu or menu is waiting for an input response
    #endregion
    #region MODEL_VARIABLES
    [Tooltip("Camera that only shows the ship select menu")]
    public Camera cam;
    [Tooltip("Empty GameObject that denotes where the preview ship will be spawned in the scene")]
    public GameObject shipModelContainer;
    /// <summary>
    /// The live preview copy under shipModelContainer. SetShip destroys and replaces it, and Update
    /// spins it while it exists.
    /// </summary>
    private GameObject shipModel;
    #endregion
    #region MENU_VARIABLES
    [Tooltip("The CanvasGroup that the player is sent to if they cancel out of this menu")]
    public MainMenuScreen previousMenu;
    [Tooltip("The Y position of the engine pieces in the menu")]
    public float engineMenuHeight;
    [Tooltip("The Y position of the wing pieces in the menu")]
    public float wingMenuHeight;
    [Tooltip("The Y position of the ships in the menu")]
    public float shipMenuHeight;
    [Tooltip("The name of the currently selected wing part")]
    public Text wingPartName;
    [Tooltip("The name of the currently selected engine part")]
    public Text enginePartName;
    [Tooltip("The name of the currently selected ship part")]
    public Text shipPartName;
    [Tooltip("An asset that stores all data related to the players upgrades, located in the SaveData folder")]
    public PlayerSaveData playerStats;
    [Tooltip("The text that tells the player the price of purchasing the parts needed for this setup")]
    public Text priceText;
    [Tooltip("The text that tells the player how much scrap they currently have")]
    public Text scrapText;
    private Color scrapStartColour;//The default colour of the scrap text when displaying how much scrap the player has
    [Tooltip("The sprite that is displayed over parts that have not been purchased yet")]
    public GameObject forSaleSprite;
    [Tooltip("The colour picker object that changes the ships colour when clicked")]
    public ColourPicker colourPicker;
    [Tooltip("The toggle that activates and deactivates the colour picker")]
    public Button colourToggle;
    [Tooltip("The button that is highlighted when choosing a ship")]
    public Button shipButton;
    [Tooltip("The button that is highlighted when choosing wings")]
    public Button wingButton;
    [Tooltip("The button that is highlighted when choosing engines")]
    public Button engineButton;
    [Tooltip("The button that proceeds to the next menu")]
    public Button nextButton;
    [Tooltip("The button that purchases parts")]
    public Button purchaseButton;
    [Tooltip("The button that returns to the previous menu")]
    public Button backButton;
    /// <summary>
    /// HitNextButton tweens this to red and back, and Update copies it into the purchase button's
    /// normal colour every frame, which is how the flash becomes visible.
    /// </summary>
    private Color purchaseCurrentColour;
    /// <summary>
    /// Read once in Awake from the button's ColorBlock and used as the colour the red flash returns
    /// to.
    /// </summary>
    private Color purchaseStartColour;
    private Text purchaseText;
    #endregion

    #region EVENT_MANAGEMENT_VARIABLES
    [Tooltip("The EventSystem that is used for this menu")]
    public EventSystem eventSystem;
    /// <summary>
    /// Taken from the same GameObject as eventSystem. ShowPicker sets its stopReselect flag.
    /// </summary>
    private EventManagerScript eventManagerScript;
    private int setupCost;//The cost of the current ship selection combination
    #endregion
    #region NAVIGATION_MANAGEMENT_VARIABLES
    private MainMenuScript menu;
    #endregion
    #region AUDIO_MANAGEMENT_VARIABLES
    [Tooltip("The audio profile that contains the sounds that are played when ship parts are changed and when the player backs out of the menu")]
    public MenuButtonAudioProfile audioProfile;
    [Tooltip("The AudioProfile that holds the sound that plays when a normal button is selected")]
    public AudioProfile selectProfile;
    [Tooltip("The AudioProfile that holds the sound that plays when a part is changed")]
    public AudioProfile partChangeProfile;
    [Tooltip("The AudioProfile that holds the sound that plays when a part is purchased")]
    public AudioProfile purchaseProfile;
    [Tooltip("The AudioProfile that holds the sound that plays when a part cannot be purchased")]
    public AudioProfile cantPurchaseProfile;
    #endregion

    /// <summary>
    /// True from OnEnable until the camera's opening rotation ends. While it is set, Update
    /// disables the EventSystem again every frame.
    /// </summary>
    private bool moving;

    #region DEBUG_VARIABLES
    /// <summary>
    /// These three flags are read only in Awake, which Unity runs once per object, so changing them
    /// later has no effect until the object is loaded again.
    /// </summary>
    [Header("Debug")]
    [Tooltip("If true, all ship parts will be purchasable when this script first runs")]
    public bool findAll;
    [Tooltip("If true, all ship parts will be unlocked when this script first runs")]
    public bool unlockAll;
    [Tooltip("If true, playerPrefs will be reset")]
    public bool resetPrefs;
    #endregion
    #region PRIVATE_VARIABLES
    /// <summary>
    /// Source prefabs that passed the unlocked-or-findable filter in LoadParts, kept in partsList
    /// order; the carousels wrap around these lists. LoadParts appends to them without clearing,
    /// which is why UnloadMenu clears them.
    /// </summary>
    private List<ShipPart> wingParts = new List<ShipPart>();
    private List<ShipPart> engineParts = new List<ShipPart>();
    private List<ShipPart> ships = new List<ShipPart>();
    #endregion
    #region CURRENT_PART_LISTS
    /// <summary>
    /// Sliding windows of nine live copies per carousel. ChangeCol keeps the count at nine by
    /// removing one end before adding to the other, so element 4 is always the selected part.
    /// </summary>
    private List<ShipPart> wingPartsCurrent = new List<ShipPart>();
    private List<ShipPart> enginePartsCurrent = new List<ShipPart>();
    private List<ShipPart> shipsCurrent = new List<ShipPart>();
    /// <summary>
    /// Children of the current preview whose names contain "Wing Slot" or "Engine Slot". SetShip
    /// refills them each time the hull changes.
    /// </summary>
    private List<GameObject> wingSlots = new List<GameObject>();
    private List<GameObject> engineSlots = new List<GameObject>();
    private List<SpriteRenderer> cursorSprites = new List<SpriteRenderer>();
    [Tooltip("The empty GameObjects that hold the available ship parts, order in list should be based on containers Y position, starting from the top")]
    public List<GameObject> partContainers = new List<GameObject>();
    [Tooltip("The heights that the selection cursor will move to for each part container")]
    public List<float> partContainerHeights = new List<float>();
    [Tooltip("The bars that display the stats for the stat confgurations")]
    public List<GameObject> statBars = new List<GameObject>();
    #endregion
    #region UNITY 
    /// <summary>
    /// Caches components and start colours once and applies the debug flags. It also takes the
    /// MainMenuScript from the parent, which GoBack and HitNextButton use to change menu or scene.
    /// </summary>
    void Awake()
    {
        eventManagerScript = eventSystem.GetComponent<EventManagerScript>();

        purchaseText = purchaseButton.GetComponentInChildren<Text>();
        scrapStartColour = scrapText.color;
        // ColorBlock is a struct, so this reads a copy of the configured normal colour, kept for
        // the red flash to return to.
        purchaseStartColour = purchaseButton.colors.normalColor;
        purchaseCurrentColour = purchaseStartColour;

        if (resetPrefs)
        {
            // Clears every saved key, so the next OnEnable reads zeros: the colour falls back to
            // the default and the saved part indices read as 0.
            PlayerPrefs.DeleteAll();
        }

        if(findAll)
        {
            SaveLoadManager.LoadGame(playerStats);
            SaveLoadManager.FindAllShips(playerStats);
            SaveLoadManager.LoadGame(playerStats);
        }

        if(unlockAll)
        {
            SaveLoadManager.LoadGame(playerStats);
            SaveLoadManager.UnlockAllShips(playerStats);
            SaveLoadManager.LoadGame(playerStats);
        }

        // Collected once. SetRow fades all of them together and tests only the first one's alpha.
        cursorSprites = SelectionCursor.GetComponentsInChildren<SpriteRenderer>().ToList();

        // Read from the direct parent, so this screen must sit right under the object that carries
        // MainMenuScript.
        menu = transform.parent.GetComponent<MainMenuScript>();
    }

    /// <summary>
    /// Rebuilds the menu each time the screen is enabled. Input is blocked, then the saved colour
    /// and parts are loaded and the centre copies become the current selection. Input returns only
    /// when the camera has rotated back from 90 degrees.
    /// </summary>
    private void OnEnable()
    {
        canSelect = false;
        moving = true;
        eventSystem.enabled = false;

        SaveLoadManager.LoadGame(playerStats);

        // PlayerPrefs.GetFloat returns 0 for a missing key, so a first run reads black, which the
        // next check replaces.
        Color playerColour = new Color(PlayerPrefs.GetFloat("PlayerColourR"), PlayerPrefs.GetFloat("PlayerColourG"), PlayerPrefs.GetFloat("PlayerColourB"),PlayerPrefs.GetFloat("PlayerColourA"));
        // Any near-black colour, with every channel under 0.1 and alpha ignored, is treated as
        // unset and replaced by (0, 0.4, 0.6).
        if(playerColour.r < 0.1f && playerColour.g < 0.1f && playerColour.b < 0.1f)
        {
            playerColour = new Color(0f, 0.4f, 0.6f);
        }
        colourPicker.textureColour = playerColour;
        colourPicker.showPicker = false;

        LoadParts();
        // Index 4 is the middle of the nine-copy windows that LoadParts just built. It holds the
        // saved part when that part was unlocked.
        currentShip = shipsCurrent[4];
        currentWing = wingPartsCurrent[4];
        currentEngine = enginePartsCurrent[4];
        // Must follow the three assignments, because SetShip, and the SetWings and SetEngines
        // calls it makes, read currentShip, currentWing and currentEngine.
        SetShip();

        // Row 0 is the engine row, matching the engine button that gets focus when the camera
        // tween ends.
        SelectionCursor.transform.position = new Vector3(0, 2);
        currentRow = 0;

        // The camera starts pitched to 90 degrees and tweens back to 0 over one second. Its
        // callback is the only place OnEnable re-enables the EventSystem and clears moving.
        cam.transform.eulerAngles = new Vector3(90, 0, 0);

        cam.transform.DORotate(new Vector3(0, 0, 0), 1, RotateMode.Fast).OnComplete(() =>
        {
            eventSystem.enabled = true;
            eventSystem.SetSelectedGameObject(engineButton.gameObject);
            canSelect = true;
            moving = false;
        });

        // Runs after LoadParts so the current parts exist. It also calls CheckPrice, which starts
        // the PurchaseFade tweens completed below.
        UpdateText();

        // Jumps those fades to their end, so on entry the purchase UI shows at its final alpha at
        // once.
        DOTween.Complete("PurchaseFade");
    }

    /// <summary>
    /// Each frame this mirrors canSelect onto every button's interactable flag and turns left and
    /// right input into carousel moves. It also handles Back, spins the preview and pushes the
    /// flash colour onto the purchase button.
    /// </summary>
    void Update()
    {
        if(moving)
        {
            // Held off every frame during the intro, so it stays off until the camera tween's
            // callback clears moving.
            eventSystem.enabled = false;
        }

        if (!canSelect)
        {
            backButton.interactable = false;
            purchaseButton.interactable = false;
            colourToggle.interactable = false;
            nextButton.interactable = false;

            wingButton.interactable = false;
            engineButton.interactable = false;
            shipButton.interactable = false;
        }
        else
        {
            backButton.interactable = true;
            // Only a setup with something to buy has a purchase button, as CheckPrice set it.
            purchaseButton.interactable = setupCost != 0;
            colourToggle.interactable = true;
            nextButton.interactable = true;

            wingButton.interactable = true;
            engineButton.interactable = true;
            shipButton.interactable = true; ;
        }

        // Carousel input applies only while the selection is on none of the four bottom buttons,
        // that is on a part row button or on nothing.
        if (canSelect && (eventSystem.currentSelectedGameObject!= nextButton.gameObject && eventSystem.currentSelectedGameObject != colourToggle.gameObject && eventSystem.currentSelectedGameObject != purchaseButton.gameObject && eventSystem.currentSelectedGameObject != backButton.gameObject))
        {
            if(playerControls.GetButtonDown("Menu Left") || playerControls.GetButtonDown("Menu Right"))
            {
                // A positive raw axis passes true, which drops the leftmost copy and appends the
                // next part on the right, so the selection advances through the list. Zero or a
                // negative value steps backwards.
                if(playerControls.GetAxisRaw("Horizontal Menu") > 0)
                {
                    ChangeCol(true);
                }
                else
                {
                    ChangeCol(false);
                }                
                SoundEffectManager.PlaySound(partChangeProfile.defaultSound);
            }

            // This only moves focus to nextButton; it does not call HitNextButton itself.
            if(playerControls.GetButtonDown("Menu Submit"))
            {
                eventSystem.SetSelectedGameObject(nextButton.gameObject);
            }
        }

        if (playerControls.GetButtonDown("Menu Back") && state == MenuState.Active && !colourPicker.showPicker)
        {
            GoBack();
        }

        if(shipModel!=null)
        {
            shipModel.transform.localEulerAngles += new Vector3(0, shipRotationSpeed, 0) * Time.deltaTime;
        }

        // ColorBlock is a struct, so it is copied, edited and assigned back. Writing
        // purchaseButton.colors.normalColor directly would not compile.
        ColorBlock block = purchaseButton.colors;
        block.normalColor = purchaseCurrentColour;
        purchaseButton.colors = block;
    }
    #endregion
    /// <summary>
    /// Leaves the menu by pitching the camera back to 90 degrees over one second, after which
    /// UnloadMenu destroys the carousel copies and the preview. The tween carries the MenuFade id,
    /// like the one in HitNextButton.
    /// </summary>
    public override void MenuEnd()
    {
        base.MenuEnd();
        canSelect = false;
        cam.transform.DORotate(new Vector3(90, 0, 0), 1, RotateMode.Fast).OnComplete(() =>
        {
            UnloadMenu();
        }).SetId("MenuFade");
    }
    /// <summary>
    /// Saves the current choices as indices into the full partsList lists, under the same keys
    /// LoadParts reads, so reopening the menu starts on them.
    /// </summary>
    public void GoBack()
    {
        menu.GoToMenu(previousMenu);
        SoundEffectManager.PlaySound(audioProfile.selectSound);
        SoundEffectManager.skipNext = true;
        PlayerPrefs.SetInt("Engine", GetIndexInList(currentEngine, partsList.Engines));
        PlayerPrefs.SetInt("Wing", GetIndexInList(currentWing, partsList.Wings));
        PlayerPrefs.SetInt("Ship", GetIndexInList(currentShip, partsList.Ships));

    }
    /// <summary>
    /// Toggles the colour picker. Closing runs its CloseMenu coroutine. Opening clears the UI
    /// selection and locks canSelect, so Update disables the buttons and carousel input; it then
    /// fades the picker in and fades the row cursor out through SetRow with an index of 3 or more.
    /// </summary>
    public void ShowPicker()
    {
        if(colourPicker.showPicker)
        {            
            StartCoroutine(colourPicker.CloseMenu());
        }
        else
        {
            // Set before the fades, so the Back check in Update ignores Back from the first frame
            // the picker is open.
            colourPicker.showPicker = true;
            eventSystem.SetSelectedGameObject(null);
            canSelect = false;
            colourPicker.waitingFrame = true;
            //Fade picker image in
            colourPicker.cursor.DOFade(1, 0.5f);
            colourPicker.image.DOFade(1, 0.5f);
            colourPicker.controlText.DOFade(1, 0.5f);
            //stop reselect for joystick cursor
            eventManagerScript.stopReselect = true;
            //set row index to high value to move cursor off screen
            SetRow(4);
        }
    }
    /// <summary>
    /// Acts only in the Active state. With the picker open it just closes the picker. With nothing
    /// to buy it saves the choices, fades the canvas, turns both cameras and loads the scene.
    /// Otherwise it flashes the purchase button red and plays the refusal sound.
    /// </summary>
    public void HitNextButton()
    {
        if (state == MenuState.Active)
        {
            if (colourPicker.showPicker)
            {
                StartCoroutine(colourPicker.CloseMenu());
            }
            else if (setupCost == 0)
            {
                // Set first, so a second press during the fade fails the Active check above.
                state = MenuState.FadingOut;
                eventSystem.enabled = false;
                PlayerPrefs.SetInt("Engine", GetIndexInList(currentEngine, partsList.Engines));
                PlayerPrefs.SetInt("Wing", GetIndexInList(currentWing, partsList.Wings));
                PlayerPrefs.SetInt("Ship", GetIndexInList(currentShip, partsList.Ships));
                canSelect = false;
                // The remaining steps run only after the canvas has faded to 0 over half a second.
                menuCanvas.DOFade(0, 0.5f).OnComplete(() =>
                {
                    // The target is the main camera's current angles with 90 degrees taken off X,
                    // captured before either rotation starts.
                    Vector3 mainRot = Camera.main.transform.eulerAngles + new Vector3(-90, 0, 0);
                    cam.transform.DORotate(new Vector3(-90, 0, 0), 1f, RotateMode.Fast);
                    engineButton.gameObject.SetActive(false);
                    nextButton.gameObject.SetActive(false);
                    purchaseButton.gameObject.SetActive(false);
                    wingButton.gameObject.SetActive(false);
                    shipButton.gameObject.SetActive(false);
                    colourToggle.gameObject.SetActive(false);

                    //Clear mission names at start of each new round to allow multiple missions of same type to be played again
                    playerStats.missionNames.Clear();

                    SaveLoadManager.SaveGame(playerStats);

                    Camera.main.transform.DORotate(mainRot, 1f, RotateMode.Fast).OnComplete(() =>
                    {
                        // The scene load waits for the main camera's one-second turn to finish.
                        menu.GoToScene();
                    });
                }).SetId("MenuFade");
                SoundEffectManager.PlaySound(selectProfile.defaultSound);
            }
            else
            {
                // Tweens purchaseCurrentColour to red over 0.2 seconds and back over another 0.2;
                // Update applies the value to the button each frame.
                DOTween.To(() => purchaseCurrentColour, x => purchaseCurrentColour = x, Color.red, 0.2f).OnComplete(() =>
                {
                    DOTween.To(() => purchaseCurrentColour, x => purchaseCurrentColour = x, purchaseStartColour, 0.2f);
                });
                SoundEffectManager.PlaySound(cantPurchaseProfile.defaultSound);
            }
        }
    }
    /// <summary>
    /// Buys the setup when scrap covers setupCost, with equality allowed: 150 scrap against a cost
    /// of 150 buys it and leaves 0. Otherwise it flashes the scrap text red and back.
    /// </summary>
    public void HitPurchaseButton()
    {
        if (setupCost > playerStats.scrap)
        {
            scrapText.DOBlendableColor(Color.red, 0.2f).OnComplete(() =>
            {
                scrapText.DOBlendableColor(scrapStartColour, 0.2f);
            });
            SoundEffectManager.PlaySound(cantPurchaseProfile.defaultSound);
        }
        else
        {
            PurchaseParts();
        }
    }
    /// <summary>
    /// Moves the selection cursor to a part row, or fades it out for any index of 3 or more. A
    /// hidden cursor (first sprite alpha 0) is placed at the row's height and faded in. A visible
    /// one tweens there over half a second.
    /// </summary>
    public void SetRow(int rowIndex)
    {
        // Any half-finished fade is jumped to its end, so the exact alpha checks against 0 and 1
        // below see a settled value.
        if(DOTween.IsTweening("CursorFade"))
        {
            DOTween.Complete("CursorFade");
        }

        if (rowIndex < 3)
        {
            currentRow = rowIndex;
            if(cursorSprites[0].color.a == 0)
            {               
                // Snaps while the cursor is invisible, so it appears already at the row instead of
                // sliding from the old one.
                SelectionCursor.transform.position = new Vector3(SelectionCursor.transform.position.x, partContainerHeights[rowIndex], SelectionCursor.transform.position.z);
                for (int k = 0; k < cursorSprites.Count; k++)
                {
                    cursorSprites[k].DOFade(1, 0.5f).SetId("CursorFade");
                }
            }
            else
            {
                SelectionCursor.transform.DOLocalMoveY(partContainerHeights[rowIndex], 0.5f);
            }            
        }
        else
        {
            // Only a fully visible cursor is faded out; a hidden one needs nothing.
            if (cursorSprites[0].color.a == 1)
            {
                for (int k = 0; k < cursorSprites.Count; k++)
                {
                    cursorSprites[k].DOFade(0, 0.5f).SetId("CursorFade");
                }
            }
        }
    }
    /// <summary>
    /// Shifts the carousel of currentRow by one part. The window loses a copy at one end and gains
    /// the wrapped neighbour at the other, keeping nine copies, so element 4 becomes the new
    /// selection. CheckContainerPos may then snap a container, the row's container tweens to centre
    /// that copy, and the preview is updated. Does nothing unless canSelect is set.
    /// </summary>
    public void ChangeCol(bool left)
    {
        if (canSelect)
        {
            if (currentRow == 0)
            {
                int currentPartIndex = 0;
                if (left)
                {
                    // Destroy removes the GameObject at the end of the frame, but the list entry
                    // goes at once, so the window's order is already correct for the lookups
                    // below.
                    Destroy(enginePartsCurrent.First().gameObject);
                    enginePartsCurrent.RemoveAt(0);

                    // The new right-hand part is the one after the current last copy in
                    // engineParts, wrapped. With 5 engines and the last copy at index 4, 4 + 1 = 5
                    // wraps to 0.
                    currentPartIndex = GetIndexInList(enginePartsCurrent.Last(), engineParts) + 1;
                    while (currentPartIndex >= engineParts.Count)
                    {
                        currentPartIndex -= engineParts.Count;
                    }
                    while (currentPartIndex < 0)
                    {
                        currentPartIndex += engineParts.Count;
                    }

                    // Placed one PartDistance right of the current last copy, at engine height and
                    // world Z 0. It is parented afterwards, keeping this world position.
                    GameObject tempGO = Instantiate(engineParts[currentPartIndex].gameObject, new Vector3(enginePartsCurrent.Last().transform.position.x + PartDistance, engineMenuHeight,0), engineParts[currentPartIndex].transform.rotation);
                    // Hides the second child on the copy only; the source prefab keeps it.
                    tempGO.transform.GetChild(1).gameObject.SetActive(false);
                    tempGO.transform.SetParent(partContainers[0].transform);
                    // Engine copies are shown at double the prefab's scale, as in LoadParts.
                    tempGO.transform.localScale *= 2;
                    ShipPart newPart = tempGO.GetComponent<ShipPart>();

                    // A part still for sale gets a marker at the row's height and its copy's Z
                    // minus 2. The marker is parented to the copy, so it moves and is destroyed
                    // with it.
                    if(newPart.partStatus.findable)
                    {
                        GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[0], newPart.transform.position.z - 2), forSaleSprite.transform.rotation);
                        forSaleGO.transform.SetParent(newPart.transform);
                    }

                    enginePartsCurrent.Add(newPart);
                    // Index 4 is still the centre, because one copy left and one arrived.
                    currentEngine = enginePartsCurrent[4];
                }
                else
                {
                    Destroy(enginePartsCurrent.Last().gameObject);
                    enginePartsCurrent.RemoveAt(enginePartsCurrent.Count - 1);

                    // Mirror of the other branch: the part before the first copy, wrapped, so
                    // index 0 minus 1 becomes engineParts.Count - 1.
                    currentPartIndex = GetIndexInList(enginePartsCurrent.First(), engineParts) - 1;
                    while (currentPartIndex >= engineParts.Count)
                    {
                        currentPartIndex -= engineParts.Count;
                    }
                    while (currentPartIndex < 0)
                    {
                        currentPartIndex += engineParts.Count;
                    }

                    GameObject tempGO = Instantiate(engineParts[currentPartIndex].gameObject, new Vector3(enginePartsCurrent.First().transform.position.x - PartDistance, engineMenuHeight,0), engineParts[currentPartIndex].transform.rotation);
                    tempGO.transform.GetChild(1).gameObject.SetActive(false);
                    tempGO.transform.SetParent(partContainers[0].transform);
                    tempGO.transform.localScale *= 2;
                    ShipPart newPart = tempGO.GetComponent<ShipPart>();

                    if (newPart.partStatus.findable)
                    {
                        GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[0], newPart.transform.position.z - 2), forSaleSprite.transform.rotation);
                        forSaleGO.transform.SetParent(newPart.transform);
                    }

                    // Inserted at the front so the list stays in left-to-right order.
                    enginePartsCurrent.Insert(0, newPart);
                    currentEngine = enginePartsCurrent[4];
                }
                // Called before the move tween, because it completes all tweens and may reposition
                // containers. The tween target is then computed from the copy's local X in its
                // container.
                CheckContainerPos();
                // Moving the container to minus the centre copy's local X puts that copy at world
                // X 0 when the container has no rotation or scale.
                partContainers[0].transform.DOMoveX(-enginePartsCurrent[4].transform.localPosition.x, 0.5f).SetId("MenuMove");
                // Rebuilds the engine models on the current preview from the new currentEngine.
                SetEngines();
            }
            if (currentRow == 1)
            {
                int currentPartIndex = 0;
                if (left)
                {
                    Destroy(wingPartsCurrent.First().gameObject);
                    wingPartsCurrent.RemoveAt(0);

                    currentPartIndex = GetIndexInList(wingPartsCurrent.Last(), wingParts) + 1;
                    while (currentPartIndex >= wingParts.Count)
                    {
                        currentPartIndex -= wingParts.Count;
                    }
                    while (currentPartIndex < 0)
                    {
                        currentPartIndex += wingParts.Count;
                    }

                    GameObject tempGO = Instantiate(wingParts[currentPartIndex].gameObject, new Vector3(wingPartsCurrent.Last().transform.position.x + PartDistance, wingMenuHeight,0), wingParts[currentPartIndex].transform.rotation);
                    tempGO.transform.GetChild(1).gameObject.SetActive(false);
                    tempGO.transform.SetParent(partContainers[1].transform);
                    // Wing copies keep the prefab's scale, unlike engines, which are doubled, and
                    // ships, which are halved.
                    ShipPart newPart = tempGO.GetComponent<ShipPart>();

                    if (newPart.partStatus.findable)
                    {
                        GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[1], newPart.transform.position.z - 2), forSaleSprite.transform.rotation);
                        forSaleGO.transform.SetParent(newPart.transform);
                    }

                    wingPartsCurrent.Add(newPart);
                    currentWing = wingPartsCurrent[4];
                }
                else
                {
                    Destroy(wingPartsCurrent.Last().gameObject);
                    wingPartsCurrent.RemoveAt(wingPartsCurrent.Count - 1);

                    currentPartIndex = GetIndexInList(wingPartsCurrent.First(), wingParts) - 1;
                    while (currentPartIndex >= wingParts.Count)
                    {
                        currentPartIndex -= wingParts.Count;
                    }
                    while (currentPartIndex < 0)
                    {
                        currentPartIndex += wingParts.Count;
                    }

                    GameObject tempGO = Instantiate(wingParts[currentPartIndex].gameObject, new Vector3(wingPartsCurrent.First().transform.position.x - PartDistance, wingMenuHeight, 0), wingParts[currentPartIndex].transform.rotation);
                    tempGO.transform.GetChild(1).gameObject.SetActive(false);
                    tempGO.transform.SetParent(partContainers[1].transform);
                    ShipPart newPart = tempGO.GetComponent<ShipPart>();

                    if (newPart.partStatus.findable)
                    {
                        GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[1], newPart.transform.position.z - 2), forSaleSprite.transform.rotation);
                        forSaleGO.transform.SetParent(newPart.transform);
                    }

                    wingPartsCurrent.Insert(0, newPart);
                    currentWing = wingPartsCurrent[4];
                }
                CheckContainerPos();
                partContainers[1].transform.DOMoveX(-wingPartsCurrent[4].transform.localPosition.x, 0.5f).SetId("MenuMove");
                SetWings();
            }
            if (currentRow == 2)
            {
                int currentPartIndex = 0;
                if (left)
                {
                    Destroy(shipsCurrent.First().gameObject);
                    shipsCurrent.RemoveAt(0);

                    currentPartIndex = GetIndexInList(shipsCurrent.Last(), ships) + 1;
                    while (currentPartIndex >= ships.Count)
                    {
                        currentPartIndex -= ships.Count;
                    }
                    while (currentPartIndex < 0)
                    {
                        currentPartIndex += ships.Count;
                    }

                    // Ship copies sit at shipMenuHeight plus half the source prefab's own world Y,
                    // the same offset LoadParts uses.
                    GameObject tempGO = Instantiate(ships[currentPartIndex].gameObject, new Vector3(shipsCurrent.Last().transform.position.x + PartDistance, shipMenuHeight + ships[currentPartIndex].transform.position.y / 2,0), ships[currentPartIndex].transform.rotation);
                    tempGO.transform.GetChild(1).gameObject.SetActive(false);
                    tempGO.transform.SetParent(partContainers[2].transform);
                    // Every ship copy is turned to Y 90 and halved in scale, whatever rotation the
                    // prefab passed to Instantiate.
                    tempGO.transform.eulerAngles = new Vector3(0, 90, 0);
                    tempGO.transform.localScale *= 0.5f;
                    ShipPart newPart = tempGO.GetComponent<ShipPart>();

                    if (newPart.partStatus.findable)
                    {
                        GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[2], newPart.transform.position.z - 2), forSaleSprite.transform.rotation);
                        forSaleGO.transform.SetParent(newPart.transform);
                    }

                    shipsCurrent.Add(newPart);
                    currentShip = shipsCurrent[4];
                }
                else
                {
                    Destroy(shipsCurrent.Last().gameObject);
                    shipsCurrent.RemoveAt(shipsCurrent.Count - 1);

                    currentPartIndex = GetIndexInList(shipsCurrent.First(), ships) - 1;
                    while (currentPartIndex >= ships.Count)
                    {
                        currentPartIndex -= ships.Count;
                    }
                    while (currentPartIndex < 0)
                    {
                        currentPartIndex += ships.Count;
                    }

                    GameObject tempGO = Instantiate(ships[currentPartIndex].gameObject, new Vector3(shipsCurrent.First().transform.position.x - PartDistance, shipMenuHeight + ships[currentPartIndex].transform.position.y / 2, 0), ships[currentPartIndex].transform.rotation);
                    tempGO.transform.GetChild(1).gameObject.SetActive(false);
                    tempGO.transform.SetParent(partContainers[2].transform);
                    tempGO.transform.eulerAngles = new Vector3(0, 90, 0);
                    tempGO.transform.localScale *= 0.5f;
                    ShipPart newPart = tempGO.GetComponent<ShipPart>();

                    if (newPart.partStatus.findable)
                    {
                        GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[2], newPart.transform.position.z - 2), forSaleSprite.transform.rotation);
                        forSaleGO.transform.SetParent(newPart.transform);
                    }

                    shipsCurrent.Insert(0, newPart);
                    currentShip = shipsCurrent[4];
                }
                CheckContainerPos();
                partContainers[2].transform.DOMoveX(-shipsCurrent[4].transform.localPosition.x, 0.5f).SetId("MenuMove");

                //Remove any wings or engines that are already attached to the current ship
                for (int i = 0; i < shipModel.transform.childCount; i++)
                {
                    // Clears the models under the preview's wing and engine slots before SetShip
                    // destroys the preview itself.
                    if (shipModel.transform.GetChild(i).name.Contains("Wing Slot"))
                    {
                        for(int j = 0; j < shipModel.transform.GetChild(i).childCount; j++)
                        {
                            Destroy(shipModel.transform.GetChild(i).GetChild(j).gameObject);
                        }
                    }
                    else if(shipModel.transform.GetChild(i).name.Contains("Engine Slot"))
                    {
                        for (int j = 0; j < shipModel.transform.GetChild(i).childCount; j++)
                        {
                            Destroy(shipModel.transform.GetChild(i).GetChild(j).gameObject);
                        }
                    }
                }

                // SetShip replaces the preview with the new hull and reattaches currentWing and
                // currentEngine, so the chosen wings and engines carry over.
                SetShip();
            }
            // Refreshes stats, names and price for whichever row changed.
            UpdateText();
        }
    }

    #region PRIVATE_FUNCTIONS
    /// <summary>
    /// Builds the three carousels. For each kind it keeps the partsList entries of the matching
    /// type that are unlocked or findable. It then instantiates nine copies at X offsets -4 to 4
    /// times PartDistance, centred on the saved part when that part is unlocked, otherwise with
    /// filtered index 0 at the centre. Finally it reports the filtered total through
    /// ApplicationManager and the Steam stats.
    /// </summary>
    private void LoadParts()
    {
        for (int i = 0; i < partsList.Ships.Count; i++)
        {
            if (partsList.Ships[i].partStatus.unlocked || partsList.Ships[i].partStatus.findable)
            {
                if (partsList.Ships[i].type == ShipPart.PartType.Ship)
                {
                    ships.Add(partsList.Ships[i]);  
                }
            }
        }

        // An index into the full partsList.Ships, as written by GoBack and HitNextButton; it reads
        // 0 if nothing was saved.
        int currentShipIndex = PlayerPrefs.GetInt("Ship");

        for (int i = 0; i < 9; i++)
        {
            int currentPartIndex;

            // Centres only on an in-range saved hull that is unlocked; a findable hull that was
            // never bought is not restored.
            if (currentShipIndex < partsList.Ships.Count && partsList.Ships[currentShipIndex].partStatus.unlocked)
            {
                int partPos = GetIndexInList(partsList.Ships[currentShipIndex], ships);

                // Slot i shows the part i - 4 places from the saved one. For example, with 3 hulls
                // and the saved one at position 1, slot 0 gives -3, which the loops below wrap to
                // 0, and slot 4 gives 1, the saved hull.
                currentPartIndex = i - 4 + partPos;
            }
            else
            {
                currentPartIndex = i - 4;
            }

            

            // Adding or subtracting the count repeatedly wraps any offset into range, so the nine
            // slots repeat parts when fewer than nine exist.
            while (currentPartIndex < 0)
            {
                currentPartIndex += ships.Count;
            }

            while (currentPartIndex >= ships.Count)
            {
                currentPartIndex -= ships.Count;
            }

            GameObject tempGO = Instantiate(ships[currentPartIndex].gameObject, new Vector3((i - 4) * PartDistance,shipMenuHeight + ships[currentPartIndex].transform.position.y /2,0), ships[currentPartIndex].transform.rotation);
            // Ship copies have their child named "Shields" switched off, looked up by name rather
            // than by the child index the other rows use.
            tempGO.transform.Find("Shields").gameObject.SetActive(false);
            tempGO.transform.SetParent(partContainers[2].transform);            

            ShipPart newPart = tempGO.GetComponent<ShipPart>();
            newPart.transform.eulerAngles = new Vector3(0, 90, 0);
            newPart.transform.localScale *= 0.5f;

            if (newPart.partStatus.findable)
            {
                GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[2], newPart.transform.position.z - 2), forSaleSprite.transform.rotation);
                forSaleGO.transform.SetParent(newPart.transform);
            }
            shipsCurrent.Add(newPart);
        }

        for (int i = 0; i < partsList.Wings.Count; i++)
        {
            if (partsList.Wings[i].partStatus.unlocked || partsList.Wings[i].partStatus.findable)
            {
                if (partsList.Wings[i].type == ShipPart.PartType.Wing)
                {
                    wingParts.Add(partsList.Wings[i]);
                }
            }
        }
        // The same window-building steps for wings, centred on the saved "Wing" index when that
        // wing is unlocked.
        int currentWingIndex = PlayerPrefs.GetInt("Wing");

        for (int i = 0; i < 9; i++)
        {
            int currentPartIndex;
            if (currentWingIndex < partsList.Wings.Count && partsList.Wings[currentWingIndex].partStatus.unlocked)
            {
                int partPos = GetIndexInList(partsList.Wings[currentWingIndex], wingParts);

                currentPartIndex = i - 4 + partPos;
            }
            else
            {
                currentPartIndex = i - 4;
            }

            while (currentPartIndex < 0)
            {
                currentPartIndex += wingParts.Count;
            }

            while (currentPartIndex >= wingParts.Count)
            {
                currentPartIndex -= wingParts.Count;
            }

            GameObject tempGO = Instantiate(wingParts[currentPartIndex].gameObject, new Vector3((i - 4) * PartDistance, wingMenuHeight, 0), wingParts[currentPartIndex].transform.rotation);
            
            tempGO.transform.GetChild(1).gameObject.SetActive(false);
            tempGO.transform.SetParent(partContainers[1].transform);

            ShipPart newPart = tempGO.GetComponent<ShipPart>();

            if (newPart.partStatus.findable)
            {
                GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[1], newPart.transform.position.z - 2), forSaleSprite.transform.rotation);
                forSaleGO.transform.SetParent(newPart.transform);
            }
            wingPartsCurrent.Add(newPart);
        }

        for (int i = 0; i < partsList.Engines.Count; i++)
        {
            if (partsList.Engines[i].partStatus.unlocked || partsList.Engines[i].partStatus.findable)
            {
                if (partsList.Engines[i].type == ShipPart.PartType.Engine)
                {
                    engineParts.Add(partsList.Engines[i]);
                }
            }
        }
        // The same again for engines, using the saved "Engine" index; engine copies are doubled in
        // scale.
        int currentEngineIndex = PlayerPrefs.GetInt("Engine");

        for (int i = 0; i < 9; i++)
        {
            int currentPartIndex;
            if (currentEngineIndex < partsList.Engines.Count && partsList.Engines[currentEngineIndex].partStatus.unlocked)
            {
                int partPos = GetIndexInList(partsList.Engines[currentEngineIndex], engineParts);

                currentPartIndex = i - 4 + partPos;
            }
            else
            {
                currentPartIndex = i - 4;
            }

            while (currentPartIndex < 0)
            {
                currentPartIndex += engineParts.Count;
            }

            while (currentPartIndex >= engineParts.Count)
            {
                currentPartIndex -= engineParts.Count;
            }

            GameObject tempGO = Instantiate(engineParts[currentPartIndex].gameObject, new Vector3((i - 4) * PartDistance, engineMenuHeight, 0), engineParts[currentPartIndex].transform.rotation);
            tempGO.transform.GetChild(1).gameObject.SetActive(false);
            tempGO.transform.SetParent(partContainers[0].transform);
            tempGO.transform.localScale *= 2;
            ShipPart newPart = tempGO.GetComponent<ShipPart>();

            if (newPart.partStatus.findable)
            {
                GameObject forSaleGO = Instantiate(forSaleSprite, new Vector3(newPart.transform.position.x, partContainerHeights[0], newPart.transform.position.z-2), forSaleSprite.transform.rotation);
                forSaleGO.transform.SetParent(newPart.transform);
            }

            enginePartsCurrent.Add(newPart);
        }
        // Counts the filtered lists, so unlocked and findable parts both count toward the total
        // sent to the PARTS_AVAILABLE stat.
        ApplicationManager.totalParts = ships.Count + engineParts.Count + wingParts.Count;
        SteamStatsAndAchievements.SetStat((int)StatsID.PARTS_AVAILABLE, ApplicationManager.totalParts);
    }
    /// <summary>
    /// For every wing slot on the preview, installs the child of currentWing named "Wing_" plus the
    /// last character of the slot's name, so a slot named "Wing Slot 2" takes "Wing_2". The copy
    /// gets that child's local position, rotation and scale.
    /// </summary>
    private void SetWings()
    {
        for (int i = 0; i < wingSlots.Count; i++)
        {
            if (wingSlots[i].transform.childCount > 0)
            {
                // Destroy is deferred to the end of the frame, so below the old model is still
                // child 0 and the new copy becomes child 1. Activating both indices covers the new
                // copy whether or not an old one existed.
                Destroy(wingSlots[i].transform.GetChild(0).gameObject);
            }

            // Precondition: currentWing must have a child with this name, since .gameObject is
            // read straight off the result of Find.
            GameObject model = currentWing.transform.Find("Wing_" + wingSlots[i].name.Last()).gameObject;
            GameObject tempGO = Instantiate(model, wingSlots[i].transform.position, wingSlots[i].transform.rotation, wingSlots[i].transform);
            // Instantiating with a parent places the copy at the slot's world pose; these lines
            // then replace that with the model's own local pose under the slot.
            tempGO.transform.localPosition = model.transform.localPosition;
            tempGO.transform.localRotation = model.transform.localRotation;
            tempGO.transform.localScale = model.transform.localScale;

            wingSlots[i].transform.GetChild(0).gameObject.SetActive(true);
            if (wingSlots[i].transform.childCount > 1)
            {
                wingSlots[i].transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        // The newly made children need the layer and colour applied again.
        SetShipLayer();
    }
    /// <summary>
    /// Works like SetWings for engine slots, using children named "Engine_" plus the last character
    /// of the slot's name. Only local position and rotation are copied; scale stays as
    /// instantiated.
    /// </summary>
    private void SetEngines()
    {
        for (int i = 0; i < engineSlots.Count; i++)
        {
            if (engineSlots[i].transform.childCount > 0)
            {
                Destroy(engineSlots[i].transform.GetChild(0).gameObject);
            }
            GameObject model = currentEngine.transform.Find("Engine_" + engineSlots[i].name.Last()).gameObject;
            GameObject tempGO = Instantiate(model, engineSlots[i].transform.position, engineSlots[i].transform.rotation, engineSlots[i].transform);
            tempGO.transform.localPosition = model.transform.localPosition;
            tempGO.transform.localRotation = model.transform.localRotation;

            engineSlots[i].transform.GetChild(0).gameObject.SetActive(true);
            if (engineSlots[i].transform.childCount > 1)
            {
                engineSlots[i].transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        SetShipLayer();
    }
    /// <summary>
    /// Replaces the preview with a fresh copy of the hull whose internalName matches currentShip,
    /// keeping the old preview's rotation so the spin continues. It then gathers the new copy's
    /// wing and engine slots, hides children whose names contain "Damage", and fits wings, engines,
    /// layer and colour.
    /// </summary>
    private void SetShip()
    {
        Quaternion lastRot = Quaternion.identity;
        if(shipModel!=null)
        {
            lastRot = shipModel.transform.localRotation;
            Destroy(shipModel.gameObject);
        }

        
        GameObject shipTemplate = null;
        // Matching by internalName finds the source prefab in ships rather than the carousel copy,
        // which was rotated, rescaled and had a child disabled. If several entries match, the last
        // one wins.
        for (int i = 0; i < ships.Count; i++)
        {
            if (ships[i].partStatus.internalName == currentShip.partStatus.internalName)
            {
                shipTemplate = ships[i].gameObject;
            }
        }
        // currentShip must match an entry in ships, because shipTemplate stays null otherwise.
        shipModel = Instantiate(shipTemplate, shipModelContainer.transform);

        // One unit above the container, plus the prefab's own world Y.
        shipModel.transform.localPosition = new Vector3(0, 1 + shipTemplate.transform.position.y, 0);
        shipModel.transform.localRotation = lastRot;

        // Cleared before refilling, since the old entries belonged to the destroyed preview.
        wingSlots.Clear();
        engineSlots.Clear();

        for (int i = 0; i < shipModel.transform.childCount; i++)
        {
            if (shipModel.transform.GetChild(i).name.Contains("Wing Slot"))
            {
                wingSlots.Add(shipModel.transform.GetChild(i).gameObject);
            }
            else if (shipModel.transform.GetChild(i).name.Contains("Engine Slot"))
            {
                engineSlots.Add(shipModel.transform.GetChild(i).gameObject);
            }

            if(shipModel.transform.GetChild(i).name.Contains("Damage"))
            {
                shipModel.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        SetWings();
        SetEngines();
        SetShipLayer();
    }
    /// <summary>
    /// Shows each stat as a row of icons. The first sum + 4 children of a bar are enabled and the
    /// rest disabled, where sum adds the wing, engine and ship values; speed stats of 1, 2 and 0
    /// light 7 icons. A warning is logged when a bar has too few children, and the missing icons
    /// are simply not shown. Names and scrap follow, then the price.
    /// </summary>
    private void UpdateText()
    {
        if (statBars[0].transform.childCount < currentWing.speedStat + currentEngine.speedStat + currentShip.speedStat + 4)
        {
            Debug.LogWarning("Not enough stat bar icons to display current ship setup, create more stat bar icons");
        }
        for (int i = 0; i < statBars[0].transform.childCount; i++)
        {
            if (i < currentWing.speedStat + currentEngine.speedStat + currentShip.speedStat + 4)
            {
                statBars[0].transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                statBars[0].transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        if (statBars[1].transform.childCount < currentWing.turnStat + currentEngine.turnStat + currentShip.turnStat + 4)
        {
            Debug.LogWarning("Not enough stat bar icons to display current ship setup, create more stat bar icons");
        }
        for (int i = 0; i < statBars[1].transform.childCount; i++)
        {
            if (i < currentWing.turnStat + currentEngine.turnStat + currentShip.turnStat + 4)
            {
                statBars[1].transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                statBars[1].transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        if (statBars[2].transform.childCount < currentWing.rollStat + currentEngine.rollStat + currentShip.rollStat + 4)
        {
            Debug.LogWarning("Not enough stat bar icons to display current ship setup, create more stat bar icons");
        }
        for (int i = 0; i < statBars[2].transform.childCount; i++)
        {
            if (i < currentWing.rollStat + currentEngine.rollStat + currentShip.rollStat + 4)
            {
                statBars[2].transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                statBars[2].transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        enginePartName.text = currentEngine.displayName;
        wingPartName.text = currentWing.displayName;
        shipPartName.text = currentShip.displayName;

        scrapText.text = "HAVE: " + playerStats.scrap + " SCRAP";

        // Runs last, so setupCost and the purchase UI reflect the parts just shown.
        CheckPrice();
    }
    /// <summary>
    /// Sums unlockPrice over the current ship, wing and engine that are still findable. A findable
    /// hull at 100, an owned wing and a findable engine at 50 give 150. It then shows or hides the
    /// purchase UI and reroutes navigation around the purchase button.
    /// </summary>
    private void CheckPrice()
    {
        setupCost = 0;
        if(currentShip.partStatus.findable)
            {
                setupCost += currentShip.unlockPrice;
            }
        if (currentWing.partStatus.findable)
        {
            setupCost += currentWing.unlockPrice;
        }
        if (currentEngine.partStatus.findable)
        {
            setupCost += currentEngine.unlockPrice;
        }

        // Navigation is a struct, so these are copies that must be assigned back at the end for
        // the changes to take effect.
        Navigation colourModeSet = colourToggle.navigation;
        Navigation backModeSet = backButton.navigation;

        if (setupCost != 0)
        {
            priceText.text = "TOTAL COST:\n" + setupCost + " SCRAP";

            priceText.DOFade(1, 0.5f).SetId("PurchaseFade");
            purchaseButton.image.DOFade(1, 0.5f).SetId("PurchaseFade");
            purchaseButton.interactable = true;
            scrapText.DOFade(1, 0.5f).SetId("PurchaseFade");
            purchaseText.DOFade(1, 0.5f).SetId("PurchaseFade");

            // With a price, left from Back and right from the colour toggle land on the purchase
            // button. Without one they point at each other, skipping the hidden button.
            backModeSet.selectOnLeft = purchaseButton;
            colourModeSet.selectOnRight = purchaseButton;
        }
        else
        {
            purchaseButton.image.DOFade(0, 0.5f).SetId("PurchaseFade");            
            purchaseButton.interactable = false;
            scrapText.DOFade(0, 0.5f).SetId("PurchaseFade");
            purchaseText.DOFade(0, 0.5f).SetId("PurchaseFade");
            priceText.DOFade(0, 0.5f).SetId("PurchaseFade");

            backModeSet.selectOnLeft = colourToggle;
            colourModeSet.selectOnRight = backButton;
        }
        backButton.navigation = backModeSet;
        colourToggle.navigation = colourModeSet;
    }
    /// <summary>
    /// Deducts setupCost, unlocks the three current parts where they are still locked, saves and
    /// refreshes. Parts that were findable and locked become non-findable, so they no longer count
    /// toward the setupCost that UpdateText recomputes.
    /// </summary>
    private void PurchaseParts()
    {
        // HitPurchaseButton, the only caller here, checks first that scrap covers setupCost, so
        // this does not take scrap below 0.
        playerStats.scrap -= setupCost;
        UnlockPart(currentShip);
        UnlockPart(currentWing);
        UnlockPart(currentEngine);

        SaveLoadManager.SaveGame(playerStats);

        UpdateText();

        // Moves focus to the next button, so the player can continue straight after buying.
        eventSystem.SetSelectedGameObject(nextButton.gameObject);
        SoundEffectManager.PlaySound(purchaseProfile.defaultSound);
    }

    /// <summary>
    /// Does nothing for a part that is already unlocked. Otherwise, matching by internalName, it
    /// marks every matching entry in the partsList list of the part's type, and every matching
    /// carousel copy, as unlocked and not findable. It also destroys each matching copy's ForSale
    /// marker.
    /// </summary>
    private void UnlockPart(ShipPart currentPart)
    {
        if (!currentPart.partStatus.unlocked)
        {
            if (currentPart.type == ShipPart.PartType.Ship)
            {
                for (int i = 0; i < partsList.Ships.Count; i++)
                {
                    if (partsList.Ships[i].partStatus.internalName == currentPart.partStatus.internalName)
                    {
                        partsList.Ships[i].partStatus.unlocked = true;
                        partsList.Ships[i].partStatus.findable = false;
                    }
                }

                for (int i = 0; i < shipsCurrent.Count; i++)
                {
                    if (shipsCurrent[i].partStatus.internalName == currentPart.partStatus.internalName)
                    {
                        shipsCurrent[i].partStatus.unlocked = true;
                        shipsCurrent[i].partStatus.findable = false;
                        Destroy(shipsCurrent[i].transform.Find("ForSale(Clone)").gameObject);
                    }
                }
            }
            else if (currentPart.type == ShipPart.PartType.Wing)
            {
                for (int i = 0; i < partsList.Wings.Count; i++)
                {
                    if (partsList.Wings[i].partStatus.internalName == currentPart.partStatus.internalName)
                    {
                        partsList.Wings[i].partStatus.unlocked = true;
                        partsList.Wings[i].partStatus.findable = false;
                    }
                }
                for (int i = 0; i < wingPartsCurrent.Count; i++)
                {
                    if (wingPartsCurrent[i].partStatus.internalName == currentPart.partStatus.internalName)
                    {
                        wingPartsCurrent[i].partStatus.unlocked = true;
                        wingPartsCurrent[i].partStatus.findable = false;
                        Destroy(wingPartsCurrent[i].transform.Find("ForSale(Clone)").gameObject);
                    }
                }
            }
            else if (currentPart.type == ShipPart.PartType.Engine)
            {
                for (int i = 0; i < partsList.Engines.Count; i++)
                {
                    if (partsList.Engines[i].partStatus.internalName == currentPart.partStatus.internalName)
                    {
                        partsList.Engines[i].partStatus.unlocked = true;
                        partsList.Engines[i].partStatus.findable = false;
                    }
                }
                for (int i = 0; i < enginePartsCurrent.Count; i++)
                {
                    if (enginePartsCurrent[i].partStatus.internalName == currentPart.partStatus.internalName)
                    {
                        enginePartsCurrent[i].partStatus.unlocked = true;
                        enginePartsCurrent[i].partStatus.findable = false;
                        Destroy(enginePartsCurrent[i].transform.Find("ForSale(Clone)").gameObject);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Check if any of the part containers are too far away from origin and snap them back
    /// </summary>
    private void CheckContainerPos()
    {
        //Engine
        if (Vector3.Distance(partContainers[0].transform.position, Vector3.zero) > PartSnapDistance)
        {
            // Finishing every running tween settles containers and copies before their positions
            // are moved. The else-if chain snaps at most one container per call: the first of
            // engines, wings and ships that is too far out.
            DOTween.CompleteAll();
            List<GameObject> tempGOList = new List<GameObject>();
            for (int i = 0; i < partContainers[0].transform.childCount; i++)
            {
                tempGOList.Add(partContainers[0].transform.GetChild(i).gameObject);
            }
            // Detaching keeps the copies' world positions, so moving the now-empty container and
            // reparenting leaves them visually in place while the container's own offset returns
            // near the origin.
            partContainers[0].transform.DetachChildren();
            // Every row resets to X 0, Z 2 and one unit above its menu height.
            partContainers[0].transform.position = new Vector3(0,engineMenuHeight+1,2);

            for (int i = 0; i < tempGOList.Count; i++)
            {
                // SetParent keeps world positions by default, so the copies' local X values now
                // count from the reset container, which the next DOMoveX in ChangeCol relies on.
                tempGOList[i].transform.SetParent(partContainers[0].transform);
            }
        }
        //Wing
        else if (Vector3.Distance(partContainers[1].transform.position, Vector3.zero) > PartSnapDistance)
        {
            DOTween.CompleteAll();
            List<GameObject> tempGOList = new List<GameObject>();
            for (int i = 0; i < partContainers[1].transform.childCount; i++)
            {
                tempGOList.Add(partContainers[1].transform.GetChild(i).gameObject);
            }
            partContainers[1].transform.DetachChildren();
            partContainers[1].transform.position = new Vector3(0, wingMenuHeight + 1, 2);

            for (int i = 0; i < tempGOList.Count; i++)
            {
                tempGOList[i].transform.SetParent(partContainers[1].transform);
            }
        }
        //Ships
        else if (Vector3.Distance(partContainers[2].transform.position, Vector3.zero) > PartSnapDistance)
        {
            DOTween.CompleteAll();
            List<GameObject> tempGOList = new List<GameObject>();
            for (int i = 0; i < partContainers[2].transform.childCount; i++)
            {
                tempGOList.Add(partContainers[2].transform.GetChild(i).gameObject);
            }
            partContainers[2].transform.DetachChildren();
            partContainers[2].transform.position = new Vector3(0, shipMenuHeight + 1, 2);

            for (int i = 0; i < tempGOList.Count; i++)
            {
                tempGOList[i].transform.SetParent(partContainers[2].transform);
            }
        }
    }

    /// <summary>
    /// Destroys every carousel copy and the preview, then empties the windows, the filtered source
    /// lists and the slot lists. LoadParts only appends, so without this the next OnEnable would
    /// add a second set.
    /// </summary>
    private void UnloadMenu()
    {
        int shipPartAmt = shipsCurrent.Count;
        int wingPartAmt = wingPartsCurrent.Count;
        int enginePartAmt = enginePartsCurrent.Count;

        for (int i = 0; i < shipPartAmt; i++)
        {
            Destroy(shipsCurrent[i].gameObject);
        }

        for (int i = 0; i < wingPartAmt; i++)
        {
            Destroy(wingPartsCurrent[i].gameObject);
        }

        for (int i = 0; i < enginePartAmt; i++)
        {
            Destroy(enginePartsCurrent[i].gameObject);
        }

        Destroy(shipModel);

        shipsCurrent.Clear();
        wingPartsCurrent.Clear();
        enginePartsCurrent.Clear();

        ships.Clear();
        wingParts.Clear();
        engineParts.Clear();

        wingSlots.Clear();
        engineSlots.Clear();
    }

    /// <summary>
    /// Returns the index of the first entry with the same internalName, so a carousel copy matches
    /// its source prefab, or -1 if none matches. A copy of the third hull in partsList.Ships gives
    /// 2.
    /// </summary>
    private int GetIndexInList(ShipPart part, List<ShipPart> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (part.partStatus.internalName == list[i].partStatus.internalName)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Puts the preview container and everything under it, including newly added wing and engine
    /// models, on layer 19. It then points the colour picker at the preview's own Renderer and
    /// reapplies the colour.
    /// </summary>
    private void SetShipLayer()
    {
        Transform[] shipChildContainer = shipModelContainer.GetComponentsInChildren<Transform>();
        //Set model transforms to ships layer
        for (int i = 0; i < shipChildContainer.Length; i++)
        {
            shipChildContainer[i].gameObject.layer = 19;
        }

        // Only the hull's own Renderer is handed to the picker; the wing and engine models are not
        // passed to it here.
        colourPicker.colouredGameObject = shipModel.GetComponent<Renderer>();
        colourPicker.SetColour();
    }
    #endregion
}
