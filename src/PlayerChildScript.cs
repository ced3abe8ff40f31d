/*
 * Reacts to trigger contacts on a part of the player ship, knocking asteroids away while the
 * linked player is alive.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PlayerChildScript : MonoBehaviour
{
    public PlayerScript player;

    //makes gameobject spin away when the player crashes into it

    private void OnTriggerEnter(Collider col)
    {
        if (!player.isDead)
        {
            if(col.gameObject.tag == "Asteroid")
            {
                Rigidbody rb = col.gameObject.GetComponent<Rigidbody>();
                rb.isKinematic = false;

                // An int Range excludes its maximum, so each force component is a whole number
                // from -10 to 9; the impulse lands at a point offset the same way from the
                // asteroid.
                Vector3 forceDir = new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10));
                Vector3 forcePos = new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10)) + col.transform.position;

                rb.AddForceAtPosition(forceDir, forcePos, ForceMode.Impulse);
            }
        }

        // Runs even when the player is dead and for any tag, switching on every MeshCollider on
        // the touched object and its children.
        List<MeshCollider> childCols = col.GetComponentsInChildren<MeshCollider>().ToList();
        for (int i = 0; i < childCols.Count; i++)
        {
            childCols[i].enabled = true;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (!player.isDead)
        {
            if (col.gameObject.tag == "Asteroid")
            {
                Rigidbody rb = col.gameObject.GetComponent<Rigidbody>();
                // Asteroids slower than 5 return to kinematic when contact ends.
                if (rb.velocity.magnitude < 5)
                {
                    rb.isKinematic = true;
                }
            }
        }
    }
}
