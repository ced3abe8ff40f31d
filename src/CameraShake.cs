using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	[Tooltip("How long the screen shakes for")]
	public float shakeTime;
	[Tooltip("How much the screen shakes")]
	public float shakeIntensity;

	private bool shaking;
	private bool doubleShake;
	private float shakeModifier;
	private Vector3 startPos;
	
	void Start ()
	{
		shaking = false;
		doubleShake = false;
		startPos = transform.localPosition;
		shakeModifier = 1f;
	}
	
	void Update ()
	{
		if (shaking && Time.timeScale != 0f)
		{
			Vector3 shakePosition = transform.localPosition;

			// The range is a little uneven, so with intensity 10 the offset runs from -5.1 to 5.0.
			float xShake = UnityEngine.Random.Range(-0.51f, 0.50f) * shakeIntensity * shakeModifier;
			// x and y are replaced rather than offset, so the camera shakes around local zero, not
			// around startPos.
			shakePosition.x = xShake;
			float yShake = UnityEngine.Random.Range(-0.51f, 0.50f) * shakeIntensity * shakeModifier;
			shakePosition.y = yShake;

			transform.localPosition = shakePosition;
		}
    }

	public void StartShake()
	{
		if (!shaking)
			shaking = true;
		else
			doubleShake = true;
		// Each call starts its own timer; a shake during a shake sets doubleShake so the first
		// timer to end lets the second one finish, but three overlapping calls can still stop
		// early.
		StartCoroutine(EndShake());
	}

	public void StartShakeModified(float shakeAmount)
	{
		shakeModifier = shakeAmount;
		StartShake();
	}

	public IEnumerator EndShake()
	{
		yield return new WaitForSeconds(shakeTime);
		if (!doubleShake)
		{
			transform.localPosition = startPos;
			shaking = false;
			shakeModifier = 1f;
		}
		else
			doubleShake = false;
	}
}
