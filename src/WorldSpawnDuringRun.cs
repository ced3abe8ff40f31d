/*
 * Spawns copies of ObjectToSpawn at a steady rate at random points around this object.
 */
using UnityEngine;

public class WorldSpawnDuringRun : MonoBehaviour {

    public GameObject ObjectToSpawn;
    private float nextSpawn;
    public float RateOfSpawn = 1.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
            // nextSpawn starts at 0, so the first spawn is immediate; offsets are up to 0.5 local
            // units per axis, transformed by this object.
            if (Time.time > nextSpawn)
            {
                nextSpawn = Time.time + RateOfSpawn;
                Vector3 pos = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                pos = transform.TransformPoint(pos * .5f);
                Instantiate(ObjectToSpawn, pos, Random.rotation);
            }
	}
}
