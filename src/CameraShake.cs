using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	[Tooltip("How long the screen shakes for")]
	public float shakeTime;
	[Tooltip("How much the screen shakes")]
	public float shakeIntensity;

	private bool shaking;
	private int doubleShake;
	private float shakeModifier;
	private Vector3 startPos;
	
	void Start ()
	{
		shaking = false;
		doubleShake = 0;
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
			// x and y are offset from startPos, so the camera shakes around its rest position.
			shakePosition.x = startPos.x + xShake;
			float yShake = UnityEngine.Random.Range(-0.51f, 0.50f) * shakeIntensity * shakeModifier;
			shakePosition.y = startPos.y + yShake;

			transform.localPosition = shakePosition;
		}
    }

	public void StartShake()
	{
		if (!shaking)
			shaking = true;
		else
			doubleShake++;
		// Each call starts its own timer; each shake during a shake adds to doubleShake, so the
		// shake only stops when the last timer ends.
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
		if (doubleShake == 0)
		{
			transform.localPosition = startPos;
			shaking = false;
			shakeModifier = 1f;
		}
		else
			doubleShake--;
	}
}
