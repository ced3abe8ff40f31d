/*
 * Advances three shared looping progress values, each in the range 0 to 1, once per frame.
 * AlienCubeScript reads them to drive bobbing and orbiting.
 */
using UnityEngine;

public class AlienCubeTimer : MonoBehaviour
{
    [Tooltip("How long it takes for the large cubes to float up and down, in seconds")]
    public float floatTime; 
    // A time variable that controls the lerping of the larger cubes
    [HideInInspector]
    public float floatTimer; 

    [Tooltip("How long it takes for the smaller cubes to completely orbit once, in seconds")]
    public float orbitTime; 
    [HideInInspector]
    // A time variable that controls the lerping of the smaller cubes
    public float orbitTimer; 
    [HideInInspector]
    public float orbitTimerOffset; 

    // Start is called before the first frame update
    void Start()
    {
        // Sets the offset before the first Update, so a reader in that first frame already sees a
        // value a quarter cycle ahead.
        orbitTimerOffset = orbitTimer + 0.25f;
    }

    // Update is called once per frame
    void Update()
    {
        // Dividing by orbitTime turns seconds into fractions of a cycle. For example, with
        // orbitTime 4 and a 0.02 s frame, the timer gains 0.005.
        orbitTimer += Time.deltaTime / orbitTime;
        orbitTimerOffset = orbitTimer + 0.25f;

        floatTimer += Time.deltaTime / floatTime;

        // Wraps back into the 0 to 1 range. For example, 0.9 + 0.25 = 1.15 becomes 0.15.
        if (orbitTimerOffset > 1)
            orbitTimerOffset--;

        if (orbitTimer > 1)
            orbitTimer--;
            
        if (floatTimer > 1)
            floatTimer--;


    }
}
