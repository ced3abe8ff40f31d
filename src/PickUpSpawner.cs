using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps at most one pickup parented at its own position and respawns one on request.
/// </summary>
public class PickUpSpawner : MonoBehaviour
{
    private GameObject spawnedPickup;
    [Tooltip("Will this spawner be used to spawn objective pickups")]
    public bool objectiveSpawner;
    private bool canSpawn;
    [Tooltip("All the different pickups that this spawner can create")]
    public List<PickUp> pickUps = new List<PickUp>();
    Vector3 pickupScale;

    private void Start()
    {
        canSpawn = true;
        // Objective spawners only spawn during Collect missions; this expects a
        // MissionManager-tagged object to exist.
        if(objectiveSpawner && GameObject.FindGameObjectWithTag("MissionManager").GetComponent<MissionManager>().missionType != MissionType.Collect)
        {
            canSpawn = false;
        }
        
        SpawnPickup();

        // In AlienSpace the prefab's own scale is restored by unparenting, setting the scale, then
        // reparenting, so the spawner's scale does not enlarge the pickup (if one was spawned).
        if (ApplicationManager.GetSceneName() == "AlienSpace" && spawnedPickup != null)
        {
            spawnedPickup.transform.SetParent(null);
            spawnedPickup.transform.localScale = pickupScale;
            spawnedPickup.transform.SetParent(transform);
        }
    }

    private void Update()
    {
        if(spawnedPickup != null)
        {
            // Holds the pickup on the spawner every frame.
            spawnedPickup.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Does nothing while the previous pickup still exists, or when the spawner may not spawn; it
    /// only respawns after it is destroyed.
    /// </summary>
    public void ResetPickup()
    {
        if(spawnedPickup == null && canSpawn)
        {
            SpawnPickup();
            spawnedPickup.transform.SetParent(null);
            spawnedPickup.transform.localScale = pickupScale;
            spawnedPickup.transform.SetParent(transform);
        }
    }


    public void SpawnPickup()
    {
        // ChunkGeneration never spawns from here.
        if(ApplicationManager.GetSceneName() != "ChunkGeneration")
        {
            if (canSpawn && spawnedPickup == null)
            {
                // Random.Range with an int max excludes the upper bound, so every entry can be
                // chosen; an empty list throws here.
                PickUp spawn = pickUps[UnityEngine.Random.Range(0, pickUps.Count)];
                pickupScale = spawn.transform.localScale;
                GameObject newPickup = Instantiate(spawn.gameObject, transform.position, transform.rotation);
                newPickup.transform.SetParent(transform);
                // Multiplies by the spawner's world scale so the pickup keeps its prefab size in
                // the spawner's local space; e.g. prefab 1 under a spawner of 2 becomes 2.
                newPickup.transform.localScale = new Vector3(spawn.transform.localScale.x * transform.lossyScale.x, spawn.transform.localScale.y * transform.lossyScale.y, spawn.transform.localScale.z * transform.lossyScale.z);
                spawnedPickup = newPickup;
            }
        }
    }
}
