/*
 * Makes one large glowing cube bob along its own up axis and moves four child cubes in mirrored
 * orbits around it. Every frame it reads the progress values of a shared AlienCubeTimer found by
 * the "Timer" tag, so all cubes in the scene move in step. Start must run first, since it caches
 * the light, the timer and the four children that Update uses. The light colour comes from the
 * level spawner and can be replaced later through ResetCube.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlienCubeScript : MonoBehaviour
{
    /// <summary>
    /// Set in Start and recoloured by ResetCube, so ResetCube must not be called before Start has
    /// run.
    /// </summary>
    private Light cubeLight; // The reference to the cube's light component
   
    private AlienCubeTimer timer; 

    [Tooltip("How far the cubes float up and down")]
    public float floatAmount; 
    private float floatOffset; // The curve's offset already added to the position
    [Tooltip("The curve that determines when and how the smaller cubes move")]
    public AnimationCurve floatYCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f); // Bottom to top scale

    [Tooltip("How far away the smaller cubes go while orbiting")]
    public float orbitDistance; 
    [Tooltip("The curve that determines when and how the smaller cubes move")]
    public AnimationCurve orbitPosCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f); // Bottom to top scale

    [Tooltip("The curve that determines when and how the smaller cubes rotate")]
    public AnimationCurve orbitRotCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f); // Bottom to top scale

    /// <summary>
    /// Index order is fixed by Start: Cube1 to Cube4 match pos1 to pos4 in Update.
    /// </summary>
    private List<GameObject> orbitCubes = new List<GameObject>();

    // Start is called before the first frame update
    private void Start()
    {
        cubeLight = GetComponent<Light>();

        // Gets the storedColour stored in the random spawner script
        cubeLight.color = GameObject.FindGameObjectWithTag("LevelSpawner").GetComponent<RandomSpawning>().storedColour;

        timer = GameObject.FindGameObjectWithTag("Timer").GetComponent<AlienCubeTimer>();

        orbitCubes.Add(transform.Find("Cube1").gameObject);
        orbitCubes.Add(transform.Find("Cube2").gameObject);
        orbitCubes.Add(transform.Find("Cube3").gameObject);
        orbitCubes.Add(transform.Find("Cube4").gameObject);
    }

    // Update is called once per frame
    private void Update()
    {
        // The curve gives the offset along the up axis; only its change since the last frame is
        // added, so the cube bobs round where it was placed (a floating origin shift moves it
        // too) at the timer's pace. The timer stands still while the game is paused.
        float floatStep = floatYCurve.Evaluate(timer.floatTimer) - floatOffset;
        floatOffset += floatStep;
        transform.position = new Vector3(transform.position.x + floatStep * transform.up.x * floatAmount, transform.position.y + floatStep * transform.up.y * floatAmount, transform.position.z + floatStep * transform.up.z * floatAmount);

        // The second axis uses the timer a quarter cycle ahead. At orbitTimer 0 with the default
        // ease curve, Evaluate(0) is 0 and Evaluate(0.25) is 0.15625. With orbitDistance 2 that
        // gives pos1 (0, 0, 0.3125).
        Vector3 pos1 = new Vector3(0, orbitPosCurve.Evaluate(timer.orbitTimer) * orbitDistance, orbitPosCurve.Evaluate(timer.orbitTimerOffset) * orbitDistance);
        // Mirror of pos1 through the centre, so cubes 1 and 2 stay opposite each other in the
        // local y/z plane.
        Vector3 pos2 = new Vector3(0, orbitPosCurve.Evaluate(timer.orbitTimer) * -orbitDistance, orbitPosCurve.Evaluate(timer.orbitTimerOffset) * -orbitDistance);
        // Cubes 3 and 4 use the x/y plane instead, with pos4 mirroring pos3.
        Vector3 pos3 = new Vector3(orbitPosCurve.Evaluate(timer.orbitTimer) * orbitDistance, orbitPosCurve.Evaluate(timer.orbitTimerOffset) * orbitDistance, 0);
        Vector3 pos4 = new Vector3(orbitPosCurve.Evaluate(timer.orbitTimer) * -orbitDistance, orbitPosCurve.Evaluate(timer.orbitTimerOffset) * -orbitDistance, 0);

        // WorldToScreenPoint z is the distance in front of the camera. A child only moves when
        // both its current point and that point plus the new offset are more than 4 units away.
        // Otherwise it stays where it was, unless the player is dead.
        if ((Camera.main.WorldToScreenPoint(orbitCubes[0].transform.position).z > 4 && (Camera.main.WorldToScreenPoint(orbitCubes[0].transform.position + pos1).z > 4)) || ApplicationManager.player.isDead)
        {
            orbitCubes[0].transform.localRotation = Quaternion.Euler(orbitRotCurve.Evaluate(timer.orbitTimer) * 360, 0, orbitRotCurve.Evaluate(timer.orbitTimer) * 720);
            orbitCubes[0].transform.localPosition = pos1;
        }

        if ((Camera.main.WorldToScreenPoint(orbitCubes[1].transform.position).z > 4 && (Camera.main.WorldToScreenPoint(orbitCubes[1].transform.position + pos2).z > 4)) || ApplicationManager.player.isDead)
        {
            orbitCubes[1].transform.localRotation = Quaternion.Euler(orbitRotCurve.Evaluate(timer.orbitTimer) * 360, 0, orbitRotCurve.Evaluate(timer.orbitTimer) * 720);
            orbitCubes[1].transform.localPosition = pos2;
        }

        if ((Camera.main.WorldToScreenPoint(orbitCubes[2].transform.position).z > 4 && (Camera.main.WorldToScreenPoint(orbitCubes[2].transform.position + pos3).z > 4)) || ApplicationManager.player.isDead)
        {
            // The rotation axes are swapped compared with cubes 1 and 2, to match their orbit
            // plane.
            orbitCubes[2].transform.localRotation = Quaternion.Euler(0, orbitRotCurve.Evaluate(timer.orbitTimer) * 720, orbitRotCurve.Evaluate(timer.orbitTimer) * 360);
            orbitCubes[2].transform.localPosition = pos3;
        }
         
        if ((Camera.main.WorldToScreenPoint(orbitCubes[3].transform.position).z > 4 && (Camera.main.WorldToScreenPoint(orbitCubes[3].transform.position + pos4).z > 4)) || ApplicationManager.player.isDead)
        {
            orbitCubes[3].transform.localRotation = Quaternion.Euler(0, orbitRotCurve.Evaluate(timer.orbitTimer) * 720, orbitRotCurve.Evaluate(timer.orbitTimer) * 360);
            orbitCubes[3].transform.localPosition = pos4;
        }
    }

    public void ResetCube(Color color)
    {
        cubeLight.color = color;
    }
}
