/*
 * Debug hotkeys that are checked every frame. F1 to F10 each call one action on the assigned
 * PlayerScript. Each key is tested on its own, so several keys pressed in the same frame all fire.
 */
using UnityEngine;

public class DebugCommands : MonoBehaviour
{
    [Tooltip("Instance of the player")]
    public PlayerScript player;
    /// <summary>
    /// Set true by every key except F7 and F8. Nothing here ever sets it back to false.
    /// </summary>
    [HideInInspector]
    public bool dirtyCheater;

    void Update()
    {

        if (Input.GetKeyDown("f1"))
        {
            player.ActivateShields(null);
            dirtyCheater = true;
        }

        if (Input.GetKeyDown("f2"))
        {
            player.ActivateBoost();
            dirtyCheater = true;
        }

        if (Input.GetKeyDown("f3"))
        {
            player.ActivateMultiplier(2, null);
            dirtyCheater = true;
        }

        if (Input.GetKeyDown("f4"))
        {
            player.CollectScrap(100);
            dirtyCheater = true;
        }

        if (Input.GetKeyDown("f5"))
        {
            player.RepairParts(null);
            dirtyCheater = true;
        }

        if (Input.GetKeyDown("f6"))
        {
            player.Refuel();
            dirtyCheater = true;
        }

        if (Input.GetKeyDown("f7"))
        {
            // The camera shake and the test notification only give visual checks, so they leave
            // dirtyCheater as it is.
            player.CameraShake();

        }


        if (Input.GetKeyDown("f8"))
        {
            player.CreateNotification("TEST", true);

        }

        if (Input.GetKeyDown("f9"))
        {
            // F9 and F10 turn the player 90 degrees about the vertical axis, in opposite
            // directions.
            player.transform.Rotate(0,-90,0);
            dirtyCheater = true;
        }

        if (Input.GetKeyDown("f10"))
        {
            player.transform.Rotate(0, 90, 0);
            dirtyCheater = true;
        }

    }
}
