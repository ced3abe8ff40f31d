/*
 * Tints a chunk's obstacles from the level colour and grows the chunk to full size each time it is
 * enabled. On first activation it reads ChunkManager.levelColour, gives every direct child whose
 * name contains "Obstacle" a slightly shifted hue, and sets its outline to a brighter version of
 * that hue. ChunkManager reads difficultyCurve to sort the chunk into a pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColourRandomiser : MonoBehaviour
{
    public MeshRenderer[] ChunkObjects;
    public List<Transform> chunkObjects;
    public GameObject chunkManager;
    public float ScaleTimeInSeconds = 1f;

    /// <summary>
    /// Added to the brightness of each outline colour in SetLineColour.
    /// </summary>
    float lineBrightness = 1;
    [Range(0, 0.25f)]
    public float hueChangeAmount;
    public float difficultyCurve;

    //Every object in the level will have the same texture hue, and all of the line colours will be the same, with
    // a minor change hue baerly noticable. 
    Material mat;
    Color lineColour, textureColour, levelColour;

    void Start()
    {
        if (chunkManager == null)
        {
            // Found by object name when not assigned, so the scene object must be named
            // ChunkManager.
            chunkManager = GameObject.Find("ChunkManager");
        }

        GetLevelColour();
        //Go through all the childen of the chunk, keep the doors their original colour, but change the
        //hue of the rest of the level

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name.Contains("Obstacle"))
            {
                SetTextureColour(transform.GetChild(i));
                SetLineColour(transform.GetChild(i));
            }
        }
    }

    /// <summary>
    /// Runs on every activation, including each reuse from ChunkManager's pools.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(ScaleChunk(ScaleTimeInSeconds));
    }

    void GetLevelColour()
    {
        levelColour = chunkManager.GetComponent<ChunkManager>().levelColour;
    }

    void SetTextureColour(Transform Child)
    {
        textureColour = levelColour;
        float h, s, v;

        Color.RGBToHSV(textureColour, out h, out s, out v);
        // Each Obstacle child gets its own random hue shift of up to hueChangeAmount either way.
        h += Random.Range(-hueChangeAmount, hueChangeAmount);
        textureColour = Color.HSVToRGB(h, s, v);


        ChunkObjects = Child.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer m in ChunkObjects)
        {
            mat = m.GetComponent<Renderer>().material;
            mat.SetColor("_TextureColour", textureColour);
        }
    }

    void SetLineColour(Transform Child)
    {
        ChunkObjects = Child.GetComponentsInChildren<MeshRenderer>(true);
        float h, s, v;
        foreach (MeshRenderer m in ChunkObjects)
        {
            // The texture colour is read from mat, the material last set, before mat moves on to
            // this renderer; every renderer in one child holds the same texture colour, so the
            // outline matches.
            lineColour = mat.GetColor("_TextureColour");
            Color.RGBToHSV(lineColour, out h, out s, out v);
            v += lineBrightness;
            lineColour = Color.HSVToRGB(h, s, v);
            mat = m.GetComponent<Renderer>().material;
            mat.SetColor("_LineColour", lineColour);
        }
    }

    /// <summary>
    /// Grows the chunk from its scale at enable time to 1. The fraction runs from 1 down to 0 and
    /// Lerp returns the target at 0: over 1 second from a zero scale, after 0.25 seconds the
    /// fraction is 0.75 and the scale 0.25. Vector3.Lerp clamps its fraction, so the last frame
    /// lands exactly on 1.
    /// </summary>
    IEnumerator ScaleChunk(float scaleTimeInSeconds)
    {

        Vector3 originalScale = transform.localScale;
        Vector3 targetScale = new Vector3(1, 1, 1);

        float originalTime = scaleTimeInSeconds;

        while (scaleTimeInSeconds > 0)
        {
            scaleTimeInSeconds -= Time.deltaTime;
            transform.localScale = Vector3.Lerp(targetScale, originalScale, (scaleTimeInSeconds / originalTime));
            yield return null;
        }
    }
}
