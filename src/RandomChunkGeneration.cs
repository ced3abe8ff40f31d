/*
 * Fills a cube of side ChunkSize, centred on the world origin, with randomly scaled and rotated
 * obstacles and then powerups when the scene starts. Big obstacles are placed first, then small
 * ones, then powerups. Each obstacle position is rerolled until a sphere check finds nothing on
 * mask, for a bounded number of tries. Every spawned object is parented to objectHolder, which is
 * first detached from its own parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomChunkGeneration : MonoBehaviour {

	[Tooltip("How many small objects are spawned")]
	public int numSmallObjects;
	[Tooltip("How many big objects are spawned")]
	public int numBigObjects;
	[Tooltip("How many powerups are spawned")]
	public float numPowerups = 30;
	[Tooltip("The size of the chunk to be generated")]
	public float ChunkSize;
	[Tooltip("Object that spawned objects are parented to")]
	public GameObject objectHolder;
	[Tooltip("How many times the script will try to find a position for a new object beforeignoring the object entirely")]
	public float maxPositionChecksStart;
	[Tooltip("How big the obstacle should look when checking for empty space, used to change distance between obstacles")]
	public float ObstacleScaleModifier;
	[Tooltip("What layers should be checked when finding enpty space")]
	public LayerMask mask;

	[Tooltip("List of all small objects powerups to be spawned")]
	public List<ObstacleScript> obstacles = new List<ObstacleScript>();
	[Tooltip("List of all big objects powerups to be spawned")]
	public List<ObstacleScript> bigObstacles = new List<ObstacleScript>();
	[Tooltip("List of all powerups to be spawned")]
	public List<GameObject> powerups = new List<GameObject>();

	// Use this for initialization
	private void Start () {
		objectHolder.transform.parent = null;

		int currentBigObject = 0;
		//Spawn Big Object
		if (numBigObjects > 0 && bigObstacles.Count > 0) {
			for (int i = 0; i < numBigObjects; i++) {
				// Big obstacles are chosen at random from the list for each spawn.
				SpawnObject (false, Random.Range(0, bigObstacles.Count));
				currentBigObject++;
				if (currentBigObject >= bigObstacles.Count) {
					currentBigObject = 0;
				}
			}
		}

		int currentSmallObject = 0;
		//Spawn Small Object
		if (numSmallObjects > 0 && obstacles.Count > 0) {
			for (int i = 0; i < numSmallObjects; i++) {
				// Small obstacles cycle through the list in order: with 3 types and 7 objects the
				// indices are 0, 1, 2, 0, 1, 2, 0.
				SpawnObject (true, currentSmallObject);
				currentSmallObject++;
				if (currentSmallObject >= obstacles.Count) {
					currentSmallObject = 0;
				}
			}
		}

		//Spawn Powerups
		if (numPowerups > 0 && powerups.Count > 0) {
			// numPowerups is a float, so a fractional count rounds up: 2.5 runs the loop for i =
			// 0, 1 and 2.
			for (int i = 0; i < numPowerups; i++) {
				SpawnPowerUpAtStart ();
			}
		}
	}

	private void SpawnObject (bool small, int index) {
		GameObject newObject;

		ObstacleScript obstacle;
		if (small) {
			obstacle = obstacles [index];
		} else {
			obstacle = bigObstacles [index];
		}

		float spawnScale = Random.Range (obstacle.minScale, obstacle.maxScale);

		GameObject toSpawn = obstacle.gameObject;
		Vector3 spawnPos = new Vector3 ();
		Quaternion spawnRot = Random.rotation;

		//Pick a random position and rotation
		spawnPos = GetRandomPositionAtStart (spawnScale);

		newObject = Instantiate (toSpawn, spawnPos, spawnRot);
		newObject.transform.localScale = new Vector3 (spawnScale, spawnScale, spawnScale);
		newObject.layer = 12;
		// Copying the prefab name keeps the "(Clone)" suffix off the instance.
		newObject.name = obstacle.name;
	
		// Setting parent after Instantiate keeps the world position chosen above.
		newObject.transform.parent = objectHolder.transform;
	}

	public void SpawnPowerUpAtStart () {

		Quaternion spawnRot = Random.rotation;
		Vector3 spawnPos = Vector3.zero;

		GameObject toSpawn = powerups [Random.Range (0, powerups.Count)].gameObject;

		// Powerups take one random point in the chunk with no overlap check.
		spawnPos = new Vector3 (Random.Range (-ChunkSize / 2, ChunkSize / 2), Random.Range (-ChunkSize / 2, ChunkSize / 2), Random.Range (-ChunkSize / 2, ChunkSize / 2));

		GameObject pickup = Instantiate (toSpawn, spawnPos, spawnRot);
		pickup.transform.parent = objectHolder.transform;

		// This drops the last 7 characters, the length of the "(Clone)" suffix Unity adds to
		// instantiated copies.
		pickup.name = pickup.name.Substring (0, pickup.name.Length - 7);
	}

	private Vector3 GetRandomPositionAtStart (float spawnScale) {
		Vector3 pos = Vector3.zero;
		// The check radius scales with the obstacle: scale 2 and modifier 1.5 give 15.
		float size = 5 * spawnScale * ObstacleScaleModifier;
		int checkCount = 0;
		bool cantSpawn = true;

		do {
			// Once maxPositionChecksStart tries are spent, cantSpawn turns false, so the next roll
			// is returned whether or not it overlaps; with a limit of 10 this makes at most 11
			// rolls.
			if (checkCount >= maxPositionChecksStart) {
				Debug.Log ("Couldn't find space, object didn't spawn");
				cantSpawn = false;
				checkCount = 0;
			}

			pos = new Vector3(Random.Range(-ChunkSize/2, ChunkSize/2), Random.Range(-ChunkSize/2, ChunkSize/2), Random.Range(-ChunkSize/2, ChunkSize/2));
			checkCount++;
		} while (Physics.CheckSphere (pos, size, mask, QueryTriggerInteraction.Collide) && cantSpawn);
		return pos;
	}
}
