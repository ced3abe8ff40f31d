/*
 * Per-mine data for a squad formation: a random time offset from 0 to 1 chosen at Start, the
 * cached Rigidbody, and the mines this one targets.
 */
using System.Collections.Generic;
using UnityEngine;

public class MineScript : MonoBehaviour {
    [HideInInspector]
    public bool inPosition;
    [HideInInspector]
    public float timeOffset;
    [Tooltip("How fast the mine moves when getting in formation")]
    public float mineSpeed;

    [HideInInspector]
    public Rigidbody rBody;
    [HideInInspector]
    public List<MineScript> targets = new List<MineScript>();
    void Start()
    {
        timeOffset = Random.value;
        rBody = GetComponent<Rigidbody>();
    }
}
