/*
 * Spawns the play field around the player and recycles it as the player moves. Start parents this
 * object to the player and picks per-difficulty counts. It then spawns frigates, big obstacles,
 * enemies, small obstacles, powerups and objectives inside a sphere around the player, clear of
 * the player's space. When an object whose name contains Spawned leaves this object's sphere
 * collider, it is moved to a free point on a shell ahead of the player that is in front of the
 * main camera. If no free point is found, it is hidden and queued in hiddenObjects for a later
 * retry. Update cycles storedColour's hue, and recycled objects receive that colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomSpawning : MonoBehaviour {

	[Tooltip("How many small objects are spawned on easy")]
	public int numSmallObjectsEasy;
	[Tooltip("How many big objects are spawned on easy")]
	public int numBigObjectsEasy;
	[Tooltip("How many powerups are spawned on easy")]
	public int numPowerupsEasy;
	[Tooltip("How many objective collectables are spawned on easy")]
	public int numObjectivesEasy;
	[Tooltip("How many enemies are spawned on easy")]
	public int numEnemiesEasy;
	[Tooltip("How many frigates are spawned on easy")]
	public int numFrigatesEasy;

	[Tooltip("How many small objects are spawned on medium")]
	public int numSmallObjectsMedium;
	[Tooltip("How many big objects are spawned on medium")]
	public int numBigObjectsMedium;
	[Tooltip("How many powerups are spawned on medium")]
	public int numPowerupsMedium;
	[Tooltip("How many objective collectables are spawned on medium")]
	public int numObjectivesMedium;
	[Tooltip("How many enemies are spawned on medium")]
	public int numEnemiesMedium;
	[Tooltip("How many frigates are spawned on medium")]
	public int numFrigatesMedium;

	[Tooltip("How many small objects are spawned on hard")]
	public int numSmallObjectsHard;
	[Tooltip("How many big objects are spawned on hard")]
	public int numBigObjectsHard;
	[Tooltip("How many powerups are spawned on hard")]
	public int numPowerupsHard;
	[Tooltip("How many objective collectables are spawned on hard")]
	public int numObjectivesHard;
	[Tooltip("How many enemies are spawned on hard")]
	public int numEnemiesHard;
	[Tooltip("How many frigates are spawned on hard")]
	public int numFrigatesHard;

	/// <summary>
	/// The active counts, copied in Start from the Easy, Medium or Hard set.
	/// </summary>
	private int numSmallObjects;
	private int numBigObjects;
	private int numPowerups;
	private int numObjectives;
	private int numEnemies;
	private int numFrigates;

	[Tooltip("The radius of the sphere that the obstacles are spawned within")]
	public float spawnRadius;
	private SphereCollider sphereCollider;
	private PlayerScript player;
	[Tooltip("how far away from the players starting space can objects spawn")]
	public float playerSpace;
	[Tooltip("How many times the script will try to find a position for a new object before expanding the spawn radius")]
	public float maxPositionChecksStart;
	[Tooltip("How many times the script will try to find a position for a moved object before hiding it")]
	public float maxPositionChecksUpdate;
	[Tooltip("How many times the script will try to find a position for a hidden object before expanding the spawn radius")]
	public float maxPositionChecksReplace;
	[Tooltip("How much the radius gets expanded by")]
	public float radiusExpandAmount;
	[Tooltip("How big the obstacle should look when checking for empty space, used to change distance between asteroids")]
	public float ObstacleScaleModifier;
	[Tooltip("What layers should be checked when finding enpty space")]
	public LayerMask mask;
	[Tooltip("If true, objects will spawn with their rotation values at multiples of 90")]
	public bool rightAngles;
	[Tooltip("Prefab of the frigate enemy")]
	public GameObject frigate;
	[Tooltip("The MissionManager Object that keeps track of the current mission tpye and progress")]
	public MissionManager missionManager;
	/// <summary>
	/// The distance ahead of the player that powerup and recycled positions are centred on; Start
	/// sets it to 100.
	/// </summary>
	private float offset;

	[Tooltip("A colour that is applied to certain objects in some stages, the Hue is randomized so only the saturation and brightness matter")]
	public Color storedColour;
	[Tooltip("How long it toakes to cycle through storedColour")]
	public float hueTime;
	/// <summary>
	/// The position along hueCurve, from 0 to 1. It starts at a random value and wraps in Update.
	/// </summary>
	private float hueTimer;
	[Tooltip("How close the hue of storedColour can be to the players colour without regenerating the colour")]
	[Range(0.0f, 0.4f)]
	public float colourThreshold;

	[Tooltip("The curve that determines how storedColour is cycled")]
	public AnimationCurve hueCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	[Tooltip("The list of obstacles that are loaded in the DLC stage")]
	public DLCObstacleList obstacleListDLC;
	[Tooltip("List of all small objects powerups to be spawned")]
	public List<ObstacleScript> obstacles = new List<ObstacleScript>();
	[Tooltip("List of all big objects powerups to be spawned")]
	public List<ObstacleScript> bigObstacles = new List<ObstacleScript>();
	[Tooltip("List of all powerups to be spawned")]
	public List<PickUp> powerups = new List<PickUp>();
	[Tooltip("List of all objective collectables to be spawned")]
	public List<PickUp> objectives = new List<PickUp> ();
	[Tooltip("List of all enemy types to be spawned")]
	public List<GameObject> enemies = new List<GameObject>();
	/// <summary>
	/// Objects that could not be placed when recycled, oldest first. They stay inactive here until
	/// a later recycle re-places them.
	/// </summary>
	private List<GameObject> hiddenObjects = new List<GameObject>();

	// Use this for initialization
	private void Start () {
		// ApplicationManager.player must already be set when this Start runs.
		player = ApplicationManager.player;
		hueTimer = Random.Range (0, 1f);
		ChangeHue ();

		//parent to player and zero value
		transform.SetParent (player.transform);
		// Zeroing the local position after parenting keeps the spawn sphere centred on the player
		// as it moves.
		transform.localPosition = new Vector3 (0, 0, 0);

		//Determine offset to account for players speed?
		offset = 100;

		//Make spawn area around player
		sphereCollider = GetComponent<SphereCollider> ();
		// With spawnRadius 400 the trigger radius is 500. A recycled point lies 100 ahead plus 400
		// in some direction, so it is 300 to 500 from the player and inside the trigger until the
		// radius is expanded.
		sphereCollider.radius = spawnRadius+100;

		Debug.Log(ApplicationManager.GetSceneName() + ", " + obstacleListDLC);
		// DLC obstacles join the big obstacle list only in the AlienSpace scene, before any
		// spawning reads it.
		if (ApplicationManager.GetSceneName() == "AlienSpace" && obstacleListDLC != null) {
			bigObstacles.AddRange (obstacleListDLC.obstacles);
			Debug.Log ("DLC: " + obstacleListDLC.obstacles.Count);
			Debug.Log ("Obstacles: " + bigObstacles.Count);
		}

		//Set spawn numbers
		int difficulty = player.missionManager.difficulty;
		// 0 maps to easy and 1 to medium; every other value falls through to hard, and anything
		// other than 2 is logged.
		if (difficulty == 0) {
			numSmallObjects = numSmallObjectsEasy;
			numBigObjects = numBigObjectsEasy;
			numPowerups = numPowerupsEasy;
			numObjectives = numObjectivesEasy;
			numEnemies = numEnemiesEasy;
			numFrigates = numFrigatesEasy;
		} else if (difficulty == 1) {
			numSmallObjects = numSmallObjectsMedium;
			numBigObjects = numBigObjectsMedium;
			numPowerups = numPowerupsMedium;
			numObjectives = numObjectivesMedium;
			numEnemies = numEnemiesMedium;
			numFrigates = numFrigatesMedium;
		} else {
			if (difficulty != 2)
				Debug.Log ("Difficulty was set to " + difficulty + ", that shoudn't happen");
			numSmallObjects = numSmallObjectsHard;
			numBigObjects = numBigObjectsHard;
			numPowerups = numPowerupsHard;
			numObjectives = numObjectivesHard;
			numEnemies = numEnemiesHard;
			numFrigates = numFrigatesHard;
		}

		//Deal with objectives
		if (missionManager.missionType != MissionType.Collect) {
			numObjectives = 0;
		}
	

		//Spawn Frigates
		for (int i = 0; i < numFrigates; i++) {
			// All frigates appear at the same world point, without any space check.
			Instantiate (frigate, new Vector3 (0, 0, 500), Quaternion.identity);
		}

		int currentBigObject = 0;
		//Spawn Big Object
		Debug.Log("Spawning Obstacles");
		if (numBigObjects > 0 && bigObstacles.Count > 0) {
			for (int i = 0; i < numBigObjects; i++) {
				// Big obstacles cycle through the list in order: with 3 types and 5 objects the
				// indices are 0, 1, 2, 0, 1.
				SpawnObject (false, currentBigObject);
				currentBigObject++;
				if (currentBigObject >= bigObstacles.Count) {
					currentBigObject = 0;
				}
			}
		}
		Debug.Log ("Spawned Obstacles");

		//Spawn Enemies
		int currentEnemy = 0;
		// The list check prevents indexing an empty list; a numEnemies of 0 simply skips the loop.
		if (enemies.Count > 0) {
			for (int i = 0; i < numEnemies; i++) {
				SpawnEnemy (enemies [currentEnemy]);
				currentEnemy++;
				if (currentEnemy >= enemies.Count) {
					currentEnemy = 0;
				}
			}
		}

		int currentSmallObject = 0;
		//Spawn Small Object
		if (numSmallObjects > 0 && obstacles.Count > 0) {
			for (int i = 0; i < numSmallObjects; i++) {
				SpawnObject (true, currentSmallObject);
				currentSmallObject++;
				if (currentSmallObject >= obstacles.Count) {
					currentSmallObject = 0;
				}
			}
		}

		//Spawn Powerups
		if (numPowerups > 0 && powerups.Count > 0) {
			for (int i = 0; i < numPowerups; i++) {
				SpawnPowerUpAtStart (GetRandomPowerUp());
			}
		}

		//Spawn Objectives
		if (numObjectives > 0 && objectives.Count > 0) {
			for (int i = 0; i < numObjectives; i++) {
				SpawnPowerUpAtStart (GetRandomObjective ());
			}
		}
	}

	private void Update () {
		//Change the colour controling the items that have to be a specific colour
		hueTimer += Time.deltaTime / hueTime;
		if (hueTimer > 1) {
			hueTimer--;
		}
		ChangeHue ();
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

		//Spawn items at right angles if enabled, shouldn't be used with objects that will be pooled
		if (rightAngles) {
			// Random.Range with ints excludes the maximum, so each axis gets 0, 90, 180 or 270
			// degrees.
			Vector3 values = new Vector3 (Random.Range (0, 4), Random.Range (0, 4), Random.Range (0, 4));
			spawnRot = Quaternion.Euler (values * 90);
		}

		//Pick a random position and rotation
		spawnPos = GetRandomPositionAtStart (spawnScale);

		newObject = Instantiate (toSpawn, spawnPos, spawnRot);
		newObject.transform.localScale = new Vector3 (spawnScale, spawnScale, spawnScale);
		newObject.layer = 12;
		newObject.name = obstacle.name;
		// OnTriggerExit recycles only objects whose name contains Spawned.
		newObject.name += "Spawned";
	}

	private void SpawnEnemy (GameObject enemy) {
		GameObject newObject;

		Vector3 spawnPos = new Vector3 ();
		Quaternion spawnRot = Random.rotation;

		//Pick a random position and rotation
		spawnPos = GetRandomPositionAtStart (1);

		newObject = Instantiate (enemy, spawnPos, spawnRot);
		newObject.transform.localScale = new Vector3 (1, 1, 1);
		newObject.name = enemy.name;
		newObject.name += "Spawned";
	}

	public void SpawnPowerUpAtStart (PickUp powerup) {
		Quaternion spawnRot = Random.rotation;
		Vector3 spawnPos = Vector3.zero;

		GameObject toSpawn = powerup.gameObject;

		// There is no overlap check here, only the player-space rule. playerSpace must be below
		// offset plus spawnRadius, or no roll can pass.
		do {
			spawnPos = transform.position + transform.forward * offset + Random.insideUnitSphere * spawnRadius;
		} while (Vector3.Distance (spawnPos, transform.position) < playerSpace);
		GameObject pickup = Instantiate (toSpawn, spawnPos, spawnRot);
		// The "(Clone)" suffix is trimmed, then Spawned is added so the pickup can be recycled.
		pickup.name = pickup.name.Substring (0, pickup.name.Length - 7);
		pickup.name += "Spawned";
	}

	public void SpawnPowerUpOnEdge (PickUp powerup) {
		Quaternion spawnRot = Random.rotation;

		GameObject toSpawn = powerup.gameObject;
		// This places the pickup exactly on the spawnRadius shell around the player, with no
		// forward offset and no space check. Its name keeps "(Clone)" but still contains Spawned.
		GameObject pickup = Instantiate (toSpawn, transform.position + Random.onUnitSphere * spawnRadius, spawnRot);
		pickup.name += "Spawned";
		pickup.layer = 12;
	}

	public PickUp GetRandomPowerUp () {
		// The integer Range excludes the count, so every entry is equally likely; an empty list
		// makes the index invalid.
		int i = Random.Range (0, powerups.Count);
		return powerups [i];
	}

	public PickUp GetRandomObjective () {
		int i = Random.Range (0, objectives.Count);
		return objectives [i];
	}

	private Vector3 GetRandomPositionAtStart (float spawnScale) {
		Vector3 pos = Vector3.zero;
		float size = 5 * spawnScale * ObstacleScaleModifier;
		int checkCount = 0;
		// The search starts at the trigger radius. After each maxPositionChecksStart failures the
		// radius grows by radiusExpandAmount, so with 500, 20 and 50 the 21st roll is made within
		// 550.
		float radius = sphereCollider.radius;

		do {
			if (checkCount >= maxPositionChecksStart) {
				radius += radiusExpandAmount;
				checkCount = 0;
			}

			pos = transform.position + Random.insideUnitSphere * radius;
			checkCount++;
		} while (Vector3.Distance (pos, transform.position) < playerSpace || Physics.CheckSphere (pos, size, mask, QueryTriggerInteraction.Collide));
		return pos;
	}

	/// <summary>
	/// caught is true when OnTriggerExit recycles an object and false when retrying a hidden one.
	/// Only the retry may expand the radius before giving up.
	/// </summary>
	public void GetRandomPositionOnEdge (GameObject obstacle, bool caught) {
		Vector3 pos = Vector3.zero;
		float size = obstacle.transform.localScale.x * 5 * ObstacleScaleModifier;
		int checkCount = 0;
		int swapCount = 0;
		float radius = spawnRadius;
		bool hideObject = false;
		Vector3 screenPos;

		do {
			// Take maxPositionChecksUpdate 10 and maxPositionChecksReplace 3. A caught object is
			// hidden after 10 failed rolls at spawnRadius. A retry makes 10 rolls at each of 4
			// radii, 40 in all, before it is hidden.
			if (checkCount >= maxPositionChecksUpdate) {
				if (caught) {
					hideObject = true;
					break;
				} else if (swapCount >= maxPositionChecksReplace) {
					hideObject = true;
					break;
				}
				else {
					radius += radiusExpandAmount;
					checkCount = 0;
					swapCount++;
				}
			}

			pos = transform.position + transform.forward * offset + Random.onUnitSphere * radius;
			checkCount++;
			screenPos = Camera.main.WorldToScreenPoint (pos);
		} while (screenPos.z < 0 || Physics.CheckSphere (pos, size, mask, QueryTriggerInteraction.Collide));

		obstacle.SendMessage ("ResetCube", storedColour, SendMessageOptions.DontRequireReceiver);

		// PickUp objects are always moved, even after the search gives up, in which case they go
		// to the last rolled point.
		if (!hideObject || obstacle.tag == "PickUp") {
			obstacle.transform.position = pos;
			obstacle.SetActive (true);
			if (caught && hiddenObjects.Count > 0) {
				// A successful recycle gives the oldest hidden object one retry at once.
				GetRandomPositionOnEdge (hiddenObjects [0], false);
			} else if (!caught && hiddenObjects.Count > 0) {
				// This runs when a retry succeeds: the object just placed was hiddenObjects[0], so
				// it leaves the queue. A failed retry leaves it at the front, and the Contains
				// check prevents a duplicate entry.
				hiddenObjects.RemoveAt (0);
			}
		} else {
			obstacle.SetActive (false);
			if (!hiddenObjects.Contains (obstacle)) {
				hiddenObjects.Add (obstacle);
			}
		}
	}

	private void ChangeHue () {
		float h = 0, s = 0, v = 0;
		// Only storedColour's saturation and value survive; its hue is replaced below.
		Color.RGBToHSV (storedColour, out h, out s, out v);
		float h2 = 0, s2 = 0, v2 = 0;
		Color.RGBToHSV (player.textureColour, out h2, out s2, out v2);

		float hue = h;
		float hue2 = h2;
		// This is the hue opposite the player's: 0.2 becomes 0.7.
		hue2 -= 0.5f;
		if (hue2 < 0)
			hue2++;

		// With curve output 1 and threshold 0.4, 0.7 becomes 1.1, which wraps to 0.1. With a curve
		// that stays within 0 to 1, the hue stays at least 0.1 from the player's.
		hue = hue2 + hueCurve.Evaluate (hueTimer) * colourThreshold;

		if (hue < 0) {
			hue++;
		} else if (hue > 1) {
			hue--;
		}

		h = hue;

		storedColour = Color.HSVToRGB (h, s, v);
	}

	private void OnTriggerExit (Collider col) {

		GameObject obstacle = col.gameObject;
		if (obstacle.name.Contains("Spawned")) {
			// The move is bracketed by HideTrigger and ActivateTrigger messages.
			// DontRequireReceiver lets objects without those methods pass through.
			obstacle.SendMessage ("HideTrigger", SendMessageOptions.DontRequireReceiver);
			GetRandomPositionOnEdge (col.gameObject, true);
			if (obstacle.tag == "Enemy") {
				obstacle.SendMessage ("ResetEnemy", SendMessageOptions.DontRequireReceiver);
			}
			obstacle.SendMessage ("ActivateTrigger", SendMessageOptions.DontRequireReceiver);
		}
	}
}
