using UnityEngine;

public class Rotate : MonoBehaviour {

	[Tooltip("Degrees that the object will rotate on the X axis each second")]
	public float X;
	[Tooltip("Degrees that the object will rotate on the Y axis each second")]
	public float Y;
	[Tooltip("Degrees that the object will rotate on the Z axis each second")]
	public float Z;
	[Tooltip("Should the object still rotate when the game is paused, use for objects that rotate in menus")]
	public bool rotateWhenPaused;

	private void Update () {
		float deltaTime;
		if (rotateWhenPaused) {
			// unscaledDeltaTime does not follow Time.timeScale, so the object keeps turning when
			// the game is paused, at the same degrees per real second.
			deltaTime = Time.unscaledDeltaTime;
		} else {
			deltaTime = Time.deltaTime;
		}

		transform.Rotate (new Vector3 (X * deltaTime, Y * deltaTime, Z * deltaTime));
	}
}
