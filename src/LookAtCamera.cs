/*
 * Each frame, turns this object to face the player's current camera, using the camera's up
 * direction.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
    PlayerScript player;

    void Start () {
        player = ApplicationManager.player;
    }

    void Update () {
        transform.LookAt(player.currentCamera.transform.position, player.currentCamera.transform.up);
    }
}
