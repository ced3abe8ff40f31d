/*
 * Each time the object is enabled, grows or shrinks its local scale from whatever it was to
 * (1,1,1) over ScaleTimeInSeconds. A value of 0 or less leaves the scale unchanged.
 */
using UnityEngine;
using System.Collections;

public class FrigateChunkScript : MonoBehaviour
{

    public int difficultyCurve;

    public float ScaleTimeInSeconds = 1f;

    private void OnEnable()
    {
        StartCoroutine(ScaleChunk(ScaleTimeInSeconds));
    }

    IEnumerator ScaleChunk(float scaleTimeInSeconds)
    {
        Vector3 originalScale = this.transform.localScale;
        Vector3 targetScale = new Vector3(1,1,1);
        float originalTime = scaleTimeInSeconds;

        while (scaleTimeInSeconds > 0)
        {
            scaleTimeInSeconds -= Time.deltaTime;
            // The ratio runs from 1 down to 0, so the Lerp starts at the original scale and ends
            // at (1,1,1). A last negative ratio is clamped to the target.
            this.transform.localScale = Vector3.Lerp(targetScale,originalScale, scaleTimeInSeconds / originalTime);
            yield return null;
        }
    }

}
