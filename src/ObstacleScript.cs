/*
 * Keeps an obstacle inside the play area by moving it back to the spawner's edge once it drifts
 * too far, and lets other code turn its collider on and off.
 */
using UnityEngine;

public class ObstacleScript : MonoBehaviour {
    [HideInInspector]
    public RandomSpawning spawner;

    private Collider col;

    [Tooltip("The smallest scale this obstacle can have")]
    public float minScale = 1f;

    [Tooltip("The largest scale this obstacle can have")]
    public float maxScale = 1f;

    void Start ()
    {
        col = GetComponent<Collider>();

        // The spawner is found by tag; if none exists, spawner stays null and the obstacle never
        // respawns.
        var s = GameObject.FindGameObjectWithTag("LevelSpawner");

        if (s != null)
        {
            spawner = s.GetComponent<RandomSpawning>();
        }
    }

    void Update ()
    {
        if (spawner != null)
        {
            // Respawns once the obstacle is farther than spawnRadius + 200 from the spawner; with
            // a spawnRadius of 1000, that means past 1200 units.
            if (Vector3.Distance(transform.position, spawner.transform.position) > spawner.spawnRadius + 200f)
            {
                spawner.GetRandomPositionOnEdge(gameObject, true);
                // The message reaches this object and its children; DontRequireReceiver avoids an
                // error when none of them has a ResetPickup method.
                gameObject.BroadcastMessage("ResetPickup", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void ActivateTrigger()
    {
        if (col != null)
        {
            col.enabled = true;
        }
    }

    public void HideTrigger()
    {
        if (col != null)
        {
            col.enabled = false;
        }
    }
}
