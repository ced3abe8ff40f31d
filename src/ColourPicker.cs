/*
 * Lets the player choose the ship's colour by moving a cursor over a picker image with a
 * controller, or by clicking it with the mouse. Each move or click samples the sprite under that
 * point in GetColour and dims it, then SetColour applies it to every MeshRenderer under
 * colouredGameObject, derives a brighter outline colour and saves the result to PlayerPrefs. The
 * picker is only live while showPicker is set; it starts invisible, and CloseMenu fades it out,
 * stores the cursor position and hands input back to the ship selection menu. Pointer enter and
 * exit track whether the mouse is over the picker, so a click inside picks a colour and a click
 * outside closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;

public class ColourPicker : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Whether the script is going to show the colour picker or not
    /// </summary>
    [HideInInspector]
    public bool showPicker;
    /// <summary>
    /// The maximum distance away in pixels that the cursor can travel from the centre of the picker
    /// </summary>
    [Tooltip("How far the cursor can move")]
    public int cursorDistance;
    /// <summary>
    /// The Meshrenderers making up the preview image of the ship in the menu
    /// </summary>
    public MeshRenderer[] ShipParts;
    /// <summary>
    /// What is showing the new hue created by the colour picker
    /// </summary>
    public Texture2D colourTexture;
    /// <summary>
    /// The thing that is going to be coloured by the picker
    /// </summary>
    public Renderer colouredGameObject;
    /// <summary>
    /// How much brightness is added to the outline colour
    /// </summary>
    [Range(0, 0.5f)]
    public float hueChangeAmount;
    /// <summary>
    /// How much the colour is lessened
    /// </summary>
    [Range(0, 1)]
    public float LightDim;
    /// <summary>
    /// The colour that the Spaceship's outline is set to
    /// </summary>
    Color lineColour;

    /// <summary>
    /// The object that represents the colour that has been chosen
    /// </summary>
    [Tooltip("The object that represents the colour that has been chosen")]
    public Image cursor;
    /// <summary>
    /// The text that tells you how to move the cursor
    /// </summary>
    public Text controlText;
    /// <summary>
    /// The image making up the colour picker, used for hiding the picker when it isn't being used
    /// </summary>
    [HideInInspector]
    public Image image;
    /// <summary>
    /// The button that activates and deactivates the picker
    /// </summary>
    [Tooltip("The button that activates and deactivates the picker")]
    public Button colourButton;
    /// <summary>
    /// The EventSystem that controls this menu
    /// </summary>
    [Tooltip("The EventSystem that controls this menu")]
    public EventSystem eventSystem;
    /// <summary>
    /// The ShipSelectionScript that this picker is a child of
    /// </summary>
    [Tooltip("The ShipSelectionScript that this picker is a child of")]
    public ShipSelectionScript selectScript;
    /// <summary>
    /// The colour of the player's texture
    /// </summary>
    [HideInInspector]
    public Color textureColour = Color.red;
    /// <summary>
    /// When the player opens the picker, disallow the menu from being closed the same frame
    /// </summary>
    [HideInInspector]
    public bool waitingFrame;
    /// <summary>
    /// Whether the picker is in the menu or not 
    /// </summary>
    [Tooltip("Is this picker in the menu")]
    public bool menuPicker;
    /// <summary>
    /// True while the pointer is over the picker; a left click closes the picker only when this is
    /// false.
    /// </summary>
    bool mouseHighlight;

    void Start()
    {
        //Set the colour picker's alpha to 0
        if (menuPicker)
        {
            // Only a menu picker hides itself and restores its cursor; the image, cursor and text
            // all get alpha 0 so the picker starts invisible.
            image = GetComponent<Image>();
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
            cursor.color = new Color(cursor.color.r, cursor.color.g, cursor.color.b, 0);
            controlText.color = new Color(controlText.color.r, controlText.color.g, controlText.color.b, 0);

            // Restores the cursor to where the picker last closed. PlayerPrefs.GetFloat returns 0
            // for a missing key, so the first run starts at the centre, and a stored position at
            // or beyond cursorDistance is reset to the centre.
            cursor.transform.localPosition = new Vector2(PlayerPrefs.GetFloat("CursorX"), PlayerPrefs.GetFloat("CursorY"));

            if (Vector2.Distance(cursor.transform.localPosition, Vector2.zero) > cursorDistance)
            {
                cursor.transform.localPosition = Vector2.zero;
            }
        }
    }

    void Update()
    {
        if (menuPicker && showPicker)
        {
            Vector3 cursorDelta = Vector3.zero;

            // Raw axis values are added straight to the cursor's position, moving it by up to one
            // unit on each axis per frame.
            cursorDelta = new Vector3(selectScript.playerControls.GetAxisRaw("Horizontal Menu"),
                selectScript.playerControls.GetAxisRaw("Vertical Menu"));

            if (cursorDelta != Vector3.zero)
            {
                // A step that would take the cursor to cursorDistance or more from the centre is
                // dropped, yet GetColour still runs at the current point.
                if (Vector2.Distance(cursor.transform.localPosition + cursorDelta, Vector2.zero) < cursorDistance)
                {
                    cursor.transform.localPosition += cursorDelta;
                }

                // The cursor's world position is handed to GetColour as a screen point.
                GetColour(cursor.transform.position);
            }
            // waitingFrame is cleared at the end of every shown frame, so the Submit press that
            // opened the picker cannot also close it. Back always closes, and a left click closes
            // only outside the picker.
            if ((selectScript.playerControls.GetButtonDown("Menu Submit") && !waitingFrame)
                || selectScript.playerControls.GetButtonDown("Menu Back") ||
                (Input.GetMouseButtonDown(0) && !mouseHighlight))
            {
                StartCoroutine(CloseMenu());
            }
            waitingFrame = false;
        }
    }

    /// <summary>
    /// The showPicker check makes repeat calls do nothing. The fades take 0.5 seconds, but control
    /// returns after 0.1: the selection script may select again, the colour button is reselected
    /// and the event system is re-enabled.
    /// </summary>
    public IEnumerator CloseMenu()
    {
        if (showPicker)
        {
            image.DOFade(0, 0.5f);
            cursor.DOFade(0, 0.5f);
            controlText.DOFade(0, 0.5f);
            showPicker = false;
            PlayerPrefs.SetFloat("CursorX", cursor.transform.localPosition.x);
            PlayerPrefs.SetFloat("CursorY", cursor.transform.localPosition.y);
            mouseHighlight = false;
            yield return new WaitForSeconds(0.1f);
            selectScript.canSelect = true;
            eventSystem.SetSelectedGameObject(colourButton.gameObject);
            eventSystem.GetComponent<EventManagerScript>().stopReselect = false;
            eventSystem.enabled = true;
        }
    }

    //Get the colour of the point on the colour picker that the mouse has just clicked or dragged to
    void GetColour(Vector2 position)
    {
        Vector2 localCursor;
        Vector3[] rectCorners = new Vector3[4];
        RectTransform rect = GetComponent<RectTransform>();

        // The null camera makes position a plain screen point converted into the rect's local
        // space.
        bool isRectClicked = RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, position, null, out localCursor);

        if (!isRectClicked)
        {
            Debug.LogError("Couldn't get the local position on the colourpicker");
        }
        //Gets the corners of the colour picker rectangle so that each corner of it has the value of where each corner is
        //on the screen
        rect.GetLocalCorners(rectCorners);
        // Width and height come from the rect's own corners (bottom-left, top-left, top-right,
        // bottom-right), in the same local space as localCursor.
        float fWidth = rectCorners[3].x - rectCorners[0].x;
        float fHeight = rectCorners[1].y - rectCorners[0].y;

        //Scales the cursor so that the hotspot is in the center of it, by dividing the size of the localcursor by the size
        //of both the width and height
        Vector2 rectCursor;
        // Turns the local point into 0 to 1 texture coordinates, which holds for a centred pivot:
        // with a width of 200, a local x of -50 gives -50 / 200 + 0.5 = 0.25.
        rectCursor.x = localCursor.x / fWidth + 0.5f;
        rectCursor.y = localCursor.y / fHeight + 0.5f;

        //If the mouse is inside of the colour picker with its hotspot... get the colour of the pixel at that position,
        //get the hue and brightness of that pixel and change the player's texture colour to that 
        cursor.transform.position = position;
        // The cursor is moved to the point wherever it lands, but only points within 0 to 1 on
        // both axes are sampled.
        if (rectCursor.x >= 0.0f && rectCursor.x <= 1.0f && rectCursor.y >= 0.0f && rectCursor.y <= 1.0f)
        {
            // GetPixelBilinear blends neighbouring pixels of the sprite's texture, which must be
            // readable for this to work.
            textureColour = GetComponent<Image>().sprite.texture.GetPixelBilinear(rectCursor.x, rectCursor.y);

            // Fully transparent pixels are ignored, so the ship colour only changes where the
            // image has colour.
            if (textureColour.a > 0)
            {
                float h, s, v;

                Color.RGBToHSV(textureColour, out h, out s, out v);
                // Brightness drops by LightDim while the sampled hue and saturation are kept.
                v -= LightDim;
                textureColour = Color.HSVToRGB(h, s, v);

                SetColour();
            }
        }
    }

    /// <summary>
    /// Fetches the renderers afresh on every call, so the current children of colouredGameObject
    /// are always covered. Renderer.material gives each part its own material instance, so the
    /// shared material asset is left unchanged.
    /// </summary>
    public void SetColour()
    {
        //Gets each part of the spaceships and sets the texture
        ShipParts = colouredGameObject.transform.GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < ShipParts.Length; i++)
        {
            Material textureMaterial = ShipParts[i].GetComponent<Renderer>().material;
            textureMaterial.SetColor("_TextureColour", textureColour);
            SetLineColour(textureMaterial);
        }

        //Stores the last chosen texture colour in a PlayerPref
        PlayerPrefs.SetFloat("PlayerColourR", textureColour.r);
        PlayerPrefs.SetFloat("PlayerColourG", textureColour.g);
        PlayerPrefs.SetFloat("PlayerColourB", textureColour.b);
        PlayerPrefs.SetFloat("PlayerColourA", textureColour.a);

        ApplicationManager.SetDS4LightColour();
    }

    //Sets the brightness just a little bit higher so that the line colour can be easily seen, but 
    //is within the same colour profile
    void SetLineColour(Material textureMaterial)
    {
        // Reads back the texture colour SetColour has just written and raises its brightness by
        // hueChangeAmount: a brightness of 0.6 with hueChangeAmount 0.2 gives an outline at 0.8
        // with the same hue and saturation.
        lineColour = textureMaterial.GetColor("_TextureColour");
        float h, s, v;
        Color.RGBToHSV(lineColour, out h, out s, out v);
        v += hueChangeAmount;
        lineColour = Color.HSVToRGB(h, s, v);
        textureMaterial.SetColor("_LineColour", lineColour);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Clicks only sample colours while the picker is shown.
        if (showPicker)
        {
            GetColour(eventData.position);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (showPicker)
        {
            // This feeds the click-to-close check in Update.
            mouseHighlight = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (showPicker)
        {
            mouseHighlight = false;
        }
    }
}
