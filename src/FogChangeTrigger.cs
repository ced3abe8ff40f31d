/*
 * Selects the player's fog preset and blend speed on entering this trigger.
 */
using UnityEngine;

public class FogChangeTrigger : MonoBehaviour {

	public int FogID;
	public float TransitionSpeed = 1f;



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider Other)
	{
		if(Other.gameObject.tag == "Player")
		{
			// FogBlender may sit on the player or a child.
			Other.gameObject.GetComponentInChildren<FogBlender>().SetGradientToBlend(FogID, TransitionSpeed);
		}
	}
}
