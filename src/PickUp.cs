/*
 * Sets a collectable's size and keeps it near the level spawner. Start finds the spawner by its
 * LevelSpawner tag and, outside the AlienSpace scene, scales up every non-checkpoint pickup.
 * Update moves an unparented, non-checkpoint pickup that has drifted too far to a new spot on the
 * spawner's edge.
 */
using UnityEngine;

using UnityEngine.UI;
//works out what the pickup does and who is picking it up

public class PickUp : MonoBehaviour
{
    public enum PickUpType { Boost, Shields, Scrap, Multiplier, Objective, Repair, Fuel, Checkpoint };
    [Tooltip("What type of pickup this object is, make sure the type matches the object")]
    public PickUpType pickUp;
    //amount earnt from scrap or score is multiplied by
    [Tooltip("Amount earnt from scrap, or amount score is multiplied by. Only used for Scrap and Multiplier.")]
    [HideInInspector]
    public float value;
    [Tooltip("The text that appears on screen when this pickup is collected")]
    public Text collectedText;
    [HideInInspector]
    public bool collected;

    [HideInInspector]
    public RandomSpawning spawner;

    private void Start()
    {
        collected = false;
        GameObject go = GameObject.FindGameObjectWithTag("LevelSpawner");
        if (go != null)
        {
            spawner = go.GetComponent<RandomSpawning>();
        }

        if(pickUp != PickUpType.Checkpoint && ApplicationManager.GetSceneName() != "AlienSpace")
        {
            if (pickUp == PickUpType.Objective)
            {
                // Objectives get scale 3 and other types get 2, replacing the prefab's own scale.
                transform.localScale = new Vector3(3, 3, 3);
            }
            else
            {
                transform.localScale = new Vector3(2, 2, 2);
            }
        }
    }

    private void Update()
    {
        if(transform.parent == null && pickUp != PickUpType.Checkpoint && spawner != null)
        {
            // With a spawnRadius of 500, a pickup more than 700 units away is moved.
            if (Vector3.Distance(transform.position, spawner.transform.position) > spawner.spawnRadius + 200)
            {
                // The object is switched off while GetRandomPositionOnEdge places it, then
                // switched back on.
                gameObject.SetActive(false);
                spawner.GetRandomPositionOnEdge(gameObject, true);
                gameObject.SetActive(true);
            }
        }
    }
}
