/*
 * Runs a photo-mode camera that the player flies around the ship, within maxDistance of its local
 * origin, and uses to save screenshots. Every timing step uses real time since startup, which the
 * game's time scale does not affect, so movement, rotation and the message timer all work while
 * play is paused. Update moves the camera unless a capture is running, and LateUpdate starts the
 * TakePhoto coroutine. The coroutine holds takingPhoto for its whole run, so movement, resolution
 * changes and new captures wait until it ends. ResetCamera arms firstFrame, so the frame of a
 * reset ignores a Take Photo press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class PhotoModeScript : MonoBehaviour
{
    [Tooltip("How far away the camera can move from the ship")]
    public float maxDistance;
    [Tooltip("How fast the camera pans")]
    public float moveSpeed;
    [Tooltip("How fast the camera rotates")]
    public float rotSpeed;
    private PlayerScript player;
    private string fileDir;
    private bool firstFrame;
    [Tooltip("How high can the resolution modifier be set to")]
    public int maxResolutionModifier;
    /// <summary>
    /// Multiplier passed to the screenshot call, kept from 1 to maxResolutionModifier; at 2 on a
    /// 1920 by 1080 screen the text shows 3840 X 2160.
    /// </summary>
    private int resolutionModifier;
    private GameObject instructionsCanvas;
    [Tooltip("Text object that displays the current resolution modifier when using keyboard")]
    public Text resolutionText1;
    private bool takingPhoto;

    private bool displayPhotoMessage;
    [Tooltip("How long should the file directory be displayed")]
    public float photoMessageTime;
    private float photoMessageTimer;
    private string photoText;

    private float timeFrameCurrent;
    private float timeFrameLast;
    /// <summary>
    /// Seconds of real time between this Update and the last one; readings of 10.00 then 10.02 give
    /// 0.02.
    /// </summary>
    private float pausedDeltaTime;

    [Tooltip("The AudioProfile that holds the sound that plays when a photo is taken")]
    public AudioProfile audioProfile;
    [Tooltip("The layers that are checked for collision when moving the camera")]
    public LayerMask mask;

    private void Start()
    {
        ResetCamera();

        // Seeds the first frame's delta so it spans one frame rather than all the time since
        // startup.
        timeFrameCurrent = Time.realtimeSinceStartup;

        takingPhoto = false;
        player = ApplicationManager.player;

        instructionsCanvas = transform.Find("PhotoCanvas").gameObject;

        resolutionText1.text = ((Screen.width * resolutionModifier).ToString() + " X " + (Screen.height * resolutionModifier).ToString());

        // Photos go in the ScreenShots folder one above the data path, made here when missing.
        fileDir = Application.dataPath + "/../ScreenShots/Screenshot";

        if (!Directory.Exists(Application.dataPath + "/../ScreenShots"))
        {
            Directory.CreateDirectory(Application.dataPath + "/../ScreenShots");
        }
    }

    private void OnEnable()
    {
        // A capture cut off by closing photo mode no longer blocks the camera when it opens again.
        if (takingPhoto)
        {
            takingPhoto = false;
            instructionsCanvas.SetActive(true);
        }
    }

    private void Update()
    {
        timeFrameLast = timeFrameCurrent;
        timeFrameCurrent = Time.realtimeSinceStartup;
        pausedDeltaTime = timeFrameCurrent - timeFrameLast;


        if (!takingPhoto)
        {
            MoveCamera();
        }

        // Closing resets position, rotation and modifier before the player leaves photo mode, so
        // the next visit starts at the origin.
        if (player.playerControls.GetButtonDown("Close Camera"))
        {
            ResetCamera();
            player.StopPhotoMode();
        }

        if (displayPhotoMessage)
        {
            // Counts real time, so the message runs out on schedule while paused; TakePhoto sets
            // the timer back to 0 on each save.
            photoMessageTimer += pausedDeltaTime;
            if (photoMessageTimer >= photoMessageTime)
            {
                displayPhotoMessage = false;
            }
        }
    }

    private void LateUpdate()
    {
        // Runs after Update, so a Close Camera press handled this frame has already set firstFrame
        // and blocks the capture.
        if (player.playerControls.GetButtonDown("Take Photo") && !firstFrame && !takingPhoto)
        {
            StartCoroutine(TakePhoto());
        }
        firstFrame = false;
    }

    private IEnumerator TakePhoto()
    {
        int duplicateCount = 0;
        takingPhoto = true;

        // The name is the date plus a count; if counts 0 and 1 already exist for today, the loop
        // below settles on 2.
        string file = fileDir + " " + DateTime.Now.ToString("yyyy.MM.dd") + " " + duplicateCount + ".png";

        while (File.Exists(@file))
        {
            duplicateCount++;
            file = fileDir + " " + DateTime.Now.ToString("yyyy.MM.dd") + " " + duplicateCount + ".png";
        }
        


        // The instruction canvas is hidden, and one frame passes before the capture is requested.
        instructionsCanvas.SetActive(false);
        
        yield return null;
        // resolutionModifier is the super-size factor, so the saved image is that many times the
        // screen width and height.
        ScreenCapture.CaptureScreenshot(@file, resolutionModifier);
        SoundEffectManager.PlaySound(audioProfile.defaultSound);

        // CaptureScreenshot writes the file asynchronously, so this waits until it exists before
        // restoring the UI; while waiting, camera movement and new captures stay blocked. A file
        // still missing after five seconds of real time is a failed capture: no saved message.
        float waitStart = Time.realtimeSinceStartup;
        while (!File.Exists(@file) && Time.realtimeSinceStartup - waitStart < 5)
        {
            yield return new WaitForEndOfFrame();
        }

        takingPhoto = false;
        instructionsCanvas.SetActive(true);
        if (!File.Exists(@file))
        {
            yield break;
        }
        // The message shows the full path; OnGUI draws it until photoMessageTime of real time has
        // passed.
        photoText = "Screenshot saved to " + file;
        photoMessageTimer = 0;
        displayPhotoMessage = true;
        Debug.Log("Saved screenshot to " + file + " at " + resolutionModifier + " times resolution");
    }

    private void MoveCamera()
    {
        float deltaMoveSpeed = moveSpeed * pausedDeltaTime;
        float deltaRotSpeed = rotSpeed * pausedDeltaTime;
        // Raw axes give X for sideways, Y for up and down, and Z for zoom along the camera's
        // forward.
        Vector3 translate = new Vector3(player.playerControls.GetAxisRaw("Horizontal Camera"), player.playerControls.GetAxisRaw("Vertical Camera"), player.playerControls.GetAxisRaw("Camera Zoom"));
        // Translate moves along the camera's own axes, so the spot checked is turned the same way.
        Vector3 nextPos = transform.position + transform.TransformDirection(translate * deltaMoveSpeed);

        // The move happens only when there is input, when a sphere of radius 1 at the new spot
        // touches nothing on mask (triggers ignored), and when the new local position stays within
        // maxDistance; for that check, localRotation turns the local-axis step into the parent's
        // space.
        if (!Physics.CheckSphere(nextPos, 1f, mask, QueryTriggerInteraction.Ignore) && Vector3.Distance(transform.localPosition + transform.localRotation * (translate * deltaMoveSpeed), Vector3.zero) <= maxDistance && translate != Vector3.zero)
        {
            transform.Translate(translate * deltaMoveSpeed);
        }
            
        Vector3 rotate = new Vector3(player.playerControls.GetAxisRaw("Camera Rotation X"), player.playerControls.GetAxisRaw("Camera Rotation Y"), player.playerControls.GetAxisRaw("Camera Rotation Z"));
        if(rotate != Vector3.zero)
        {
            // Rotate turns about the camera's own axes at rotSpeed degrees per second of real
            // time.
            transform.Rotate(rotate * deltaRotSpeed);
        }

        // A camera outside the limit is pulled back toward the origin at twice the move speed per
        // frame.
        if (Vector3.Distance(transform.localPosition, Vector3.zero) > maxDistance)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, Vector3.zero, deltaMoveSpeed * 2);
        }

        if (player.playerControls.GetButtonDown("Camera Resolution Up"))
        {
            if (resolutionModifier < maxResolutionModifier)
            {
                resolutionModifier++;
                resolutionText1.text = ((Screen.width * resolutionModifier).ToString() + " X " + (Screen.height * resolutionModifier).ToString());
            }
        }
        if (player.playerControls.GetButtonDown("Camera Resolution Down"))
        {
            if (resolutionModifier > 1)
            {
                resolutionModifier--;
                resolutionText1.text = ((Screen.width * resolutionModifier).ToString() + " X " + (Screen.height * resolutionModifier).ToString());
            } 
        }
    }

    /// <summary>
    /// Returns to the ship's origin and resets the modifier to 1, and the resolution text with it.
    /// </summary>
    private void ResetCamera()
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        firstFrame = true;

        resolutionModifier = 1;
        resolutionText1.text = ((Screen.width * resolutionModifier).ToString() + " X " + (Screen.height * resolutionModifier).ToString());
    }

    private void OnGUI()
    {
        if (displayPhotoMessage && !takingPhoto)
        {
            // Label and font heights are 2% of the screen height with integer division, so a
            // height of 1080 gives 21 pixels.
            int w = Screen.width, h = Screen.height;

            GUIStyle style = new GUIStyle();

            Rect rect = new Rect(0, 0, w, h * 2 / 100);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 2 / 100;
            style.normal.textColor = new Color(0.0f, 1.0f, 1.0f);
            GUI.Label(rect, photoText, style);
        }

    }
}
