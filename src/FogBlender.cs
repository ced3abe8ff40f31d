/*
 * Every frame, eases the ramp gradient of a StylizedFog on this object toward a GradientList
 * preset chosen by SetGradientToBlend, then rebuilds its textures.
 */
using UnityEngine;

public class FogBlender : MonoBehaviour {

	StylizedFog SF;
	public int GNumber;

	public GradientColorKey[] colorList;
	public GradientAlphaKey[] AlphaList;

	public System.Collections.Generic.List<Gradient> GradientList = new System.Collections.Generic.List<Gradient>();

	private float TransitionSpeed = 1f;

	// Use this for initialization
	void Start () {
		SF = gameObject.GetComponent<StylizedFog>();
		// Eight default keys, so the ramp starts from all-zero colours, alphas and times.
		colorList = new GradientColorKey[8];
		AlphaList = new GradientAlphaKey[8];
	}
	
	// Update is called once per frame
	void Update () {
		blendGradients ();
	}

	void blendGradients()
	{
		for(int i = 0; i < colorList.Length; i++)
		{
			// Keys only move when the preset has exactly eight colour keys.
			if(colorList.Length == GradientList[GNumber].colorKeys.Length)
			{
				// Each frame closes deltaTime times speed of the remaining gap, about 1.7% at
				// speed 1 and 60 fps, easing keys toward the preset.
				colorList[i].color = Color.Lerp(colorList[i].color, GradientList[GNumber].colorKeys[i].color, Time.deltaTime * TransitionSpeed);
				colorList[i].time = Mathf.Lerp(colorList[i].time, GradientList[GNumber].colorKeys[i].time, Time.deltaTime * TransitionSpeed);

				// A preset with fewer alpha keys repeats its last one, which leaves its alpha ramp as it is.
				GradientAlphaKey alphaKey = GradientList[GNumber].alphaKeys[Mathf.Min(i, GradientList[GNumber].alphaKeys.Length - 1)];
				AlphaList[i].alpha = Mathf.Lerp(AlphaList[i].alpha, alphaKey.alpha,  Time.deltaTime * TransitionSpeed);
				AlphaList[i].time = Mathf.Lerp(AlphaList[i].time, alphaKey.time, Time.deltaTime * TransitionSpeed);
			}
		}

		SF.rampGradient.SetKeys(colorList, AlphaList);
		SF.UpdateTextures();
	}

	public void SetGradientToBlend(int gradientNumber, float speed)
	{
		GNumber = gradientNumber;
		TransitionSpeed = speed;
	}
}
