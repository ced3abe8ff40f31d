// Stand-in for the StylizedFog image effect: no rendering; it only keeps its ramp gradient
// (UpdateTextures, which bakes the ramp in the effect, has nothing to do here).
using UnityEngine;

public class StylizedFog : MonoBehaviour {
    public Gradient rampGradient = new Gradient();

    public void UpdateTextures() { }
}
