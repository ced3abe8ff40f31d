/*
 * Turns this object's Light off when the player is over 500 units away and back on within 500,
 * checking each frame against the player found at start.
 */
using UnityEngine;

public class CaveLightScript : MonoBehaviour
{
	[HideInInspector]
	public Light crystalLight;

	private GameObject player;

	private void Start()
	{
		crystalLight = GetComponent<Light>();
		player = ApplicationManager.player.gameObject;
	}

	private void Update()
	{
		float distance = Vector3.Distance(player.transform.position, transform.position);
		if (crystalLight.enabled && distance > 500f)
		{
			crystalLight.enabled = false;
		}
		if (!crystalLight.enabled && distance <= 500f)
		{
			crystalLight.enabled = true;
		}
	}
}
