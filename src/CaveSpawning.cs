using System.Collections.Generic;
using UnityEngine;

public class CaveSpawning : MonoBehaviour
{
	[Tooltip("This scenes MissionManager")]
	public MissionManager missionManager;
	[Tooltip("The cave section prefabs that are spawned in")]
	public List<GameObject> caveChunks = new List<GameObject>();
	[Tooltip("The gate prefab")]
	public GameObject gate;

	[Tooltip("How many chunks are passed through when doing an easy goal mission")]
	public int chunkCountEasy;
	[Tooltip("How many chunks are passed through when doing a normal goal mission")]
	public int chunkCountNormal;
	[Tooltip("How many chunks are passed through when doing a hard goal mission")]
	public int chunkCountHard;
	[Tooltip("The chunk that is at the start of every round")]
	public GameObject startTunnel;

	private GameObject currentChunk;
	private GameObject nextChunk;
	private int chunkCount;
	private int currentChunkCount;
	private bool spawnFuel;

	private void Start()
	{
		currentChunk = startTunnel;
		if (missionManager.missionType == MissionType.Goal) // Get chunk count for goal missions
		{
			if (missionManager.difficulty == 0) // Easy
				chunkCount = chunkCountEasy;
			else if (missionManager.difficulty == 1) // Normal
				chunkCount = chunkCountNormal;
			else if (missionManager.difficulty == 2) // Hard
				chunkCount = chunkCountHard;
		}
		spawnFuel = false;
		SpawnNext();
	}

	public void SpawnNext()
	{
		// The lower bound is 1, so caveChunks[0] is never spawned and the list needs at least two
		// entries.
		int rand = UnityEngine.Random.Range(1, caveChunks.Count); // Choose a random chunk

		nextChunk = Instantiate(caveChunks[rand], caveChunks[rand].transform.position, caveChunks[rand].transform.rotation); // Create a new chunk at the end of the current one
		GameObject entrance = nextChunk.transform.Find("Entrance").gameObject;
		entrance.transform.SetParent(null);
		// Parenting the chunk under its detached entrance lets the whole chunk be placed by moving
		// the entrance alone.
		nextChunk.transform.SetParent(entrance.transform); // Rotate the new chunk so that it attaches to the previous one
		entrance.transform.rotation = currentChunk.transform.Find("Exit").rotation;
		entrance.transform.position = currentChunk.transform.Find("Exit").position;
		// Turned 180 degrees so the new entrance faces back into the old exit rather than pointing
		// the same way.
		entrance.transform.Rotate(0f, 180f, 0f);
		nextChunk.transform.SetParent(null);
		// The parent order is put back so the entrance stays a child of the chunk it belongs to.
		entrance.transform.SetParent(nextChunk.transform); // Attach the new chunk to the back of the old chunk

		if (missionManager.difficulty > 0) // Spawn in extra medium and hard sections
		{
			nextChunk.transform.Find("Medium").gameObject.SetActive(true);
			if (missionManager.difficulty > 1)
			{
				nextChunk.transform.Find("Hard").gameObject.SetActive(true);
			}
		}

		// Toggles on each spawn, so fuel appears in every second chunk, starting with the second.
		if (spawnFuel) // Activate the fuel blocks every other chunk
		{
			nextChunk.transform.Find("Fuel").gameObject.SetActive(true);
			spawnFuel = false;
		}
		else
		{
			nextChunk.transform.Find("Fuel").gameObject.SetActive(false);
			spawnFuel = true;
		}

		if (missionManager.missionType == MissionType.Goal) // Goal mission logic
		{
			currentChunkCount++;
			// Uses > and counts the first spawn, so with chunkCount 3 the gate shows on the fourth
			// spawn, at the exit of the chunk the player is in.
			if (currentChunkCount > chunkCount) // If the required number of chunks have been passed through, spawn in a gate
			{
				Instantiate(gate, currentChunk.transform.Find("Exit").position, currentChunk.transform.Find("Exit").rotation);
			}
		}
	}

	public void DeleteLast()
	{
		// Assumes SpawnNext has already run; a second call before the next spawn would set
		// currentChunk to null.
		Destroy(currentChunk); // Remove the completed chunk
		currentChunk = nextChunk; // The next chunk is now the newest
		nextChunk = null;
	}
}
