/*
 * On the player's first entry, an entrance trigger has the tagged CaveSpawning delete the old
 * chunk and an exit trigger has it spawn the next; hit limits each trigger to one call.
 */
using UnityEngine;

public class CaveTriggerScript : MonoBehaviour
{
	[Tooltip("Is this an entrance trigger or an exit trigger")]
	public bool entrance;

	private CaveSpawning spawner;
	private bool hit;

	private void Start()
	{
		spawner = GameObject.FindGameObjectWithTag("LevelSpawner").GetComponent<CaveSpawning>();
		hit = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" && !hit)
		{
			hit = true;
			if (entrance)
			{
				spawner.DeleteLast();
			}
			else
			{
				spawner.SpawnNext();
			}
		}
	}
}
