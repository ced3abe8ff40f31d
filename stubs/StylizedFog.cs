// Stand-in for the StylizedFog image effect: no rendering; it keeps its ramp gradient and, on
// UpdateTextures, bakes the gradient into rampTexture (32 samples) as the effect bakes its ramp.
using UnityEngine;

public class StylizedFog : MonoBehaviour {
    public Gradient rampGradient = new Gradient();
    public Color[] rampTexture = new Color[0];

    public void UpdateTextures() {
        if (rampGradient == null) return;
        var ramp = new Color[32];
        for (int i = 0; i < ramp.Length; i++) ramp[i] = rampGradient.Evaluate(i / (ramp.Length - 1f));
        rampTexture = ramp;
    }
}
