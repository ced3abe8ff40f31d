// Stand-in for Unity's Standard Assets effects: ImageEffects is imported but unused;
// CinematicEffects.LensAberrations renders nothing and only keeps its vignette settings. A
// namespace reaches another assembly only with a type in it, hence ImageEffects' placeholder.
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
    internal static class Placeholder { }
}

namespace UnityStandardAssets.CinematicEffects {
    public class LensAberrations : MonoBehaviour {
        [Serializable]
        public class VignetteSettings {
            public float blur;
            public float desaturate;
        }

        public VignetteSettings vignette = new VignetteSettings();
    }
}
