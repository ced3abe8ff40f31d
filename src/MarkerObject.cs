using UnityEngine;

//this script attaches to gameobjects, and creates a ui marker to track their location
//put this script on an object that you want to have a UI marker attached to the screen
public class MarkerObject : MonoBehaviour {
    [Tooltip("Should the marker be created as soon as the object is spawned?")]
    public bool spawnMarkerAtStart;
    [Tooltip("The type of marker that is created for this object")]
    public UIScript.MarkerType markerType;
    [HideInInspector]
    public bool isActive;
    private UIScript uiCanvas;
    private bool inRange;

    // Use this for initialization
    void Start ()
    {
        GameObject canvas = GameObject.FindGameObjectWithTag("UICanvas");
        if(canvas != null)
        {
            uiCanvas = canvas.GetComponent<UIScript>();
        }
        if (spawnMarkerAtStart)
        {
            isActive = true;
            // OutOfRange markers are created once here; other types are created and removed by
            // distance in Update.
            if (markerType == UIScript.MarkerType.OutOfRange)
            {
                SpawnMarker();
            }
        }
        else
        {
            isActive = false;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(isActive && markerType != UIScript.MarkerType.OutOfRange && uiCanvas != null)
        {
            // Crossing markerScaleDistance adds or removes the marker once, and inRange prevents
            // this from repeating every frame.
            if (Vector3.Distance(transform.position, uiCanvas.player.transform.position) >= uiCanvas.markerScaleDistance && inRange)
            {
                DeleteMarker();
                inRange = false;
            }else if((Vector3.Distance(transform.position, uiCanvas.player.transform.position) < uiCanvas.markerScaleDistance) && !inRange)
            {
                SpawnMarker();
                inRange = true;
            }
        }
	}

    public void SpawnMarker()
    {
        UIScript.Marker newMarker = new UIScript.Marker();
        newMarker.markedObject = gameObject;
        newMarker.markerType = markerType;
        uiCanvas.CreateMarker(newMarker);
    }

    public void DeleteMarker()
    {
        if (uiCanvas != null && gameObject != null)
        {
            uiCanvas.RemoveMarker(gameObject);
        }
    }

    private void OnEnable()
    {
        if (isActive)
        {
            // Re-enabling an active object creates its marker again. This runs before Start sets
            // isActive and finds the canvas, so the first enable does nothing.
            SpawnMarker();
        }
    }

    // Disabling removes the marker, so the one OnEnable creates is the only one.
    private void OnDisable()
    {
        DeleteMarker();
    }

    void OnDestroy()
    {
        DeleteMarker();
    }
}
