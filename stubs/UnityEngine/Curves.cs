// Stand-in for UnityEngine's AnimationCurve (Hermite keys, clamped outside the keyed range) and
// Gradient (linear blend of colour and alpha keys).
using System;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Keyframe carries a time, a value and two tangents. AnimationCurve sorts its keys by time
    /// whenever they are set and hands out copies of them. To evaluate a time it finds the two keys
    /// around it and blends them with a cubic Hermite polynomial, or returns the earlier value when
    /// either tangent is infinite. Gradient keeps its colour and alpha keys in separate sorted
    /// arrays. It samples each array with one shared linear sampler and joins the RGB of the first
    /// result with the alpha of the second.
    /// </summary>
    public struct Keyframe {
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve {
        Keyframe[] k;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys {
            get => (Keyframe[])k.Clone();
            set => k = (value ?? new Keyframe[0]).OrderBy(x => x.time).ToArray();
        }
        public int length => k.Length;
        public Keyframe this[int index] => k[index];


        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart, 0, 0), new Keyframe(timeEnd, valueEnd, 0, 0));


        public float Evaluate(float time) {
            if (k.Length == 0) return 0;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (time >= k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    public struct GradientColorKey {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }


    [Serializable]
    public class Gradient {
        GradientColorKey[] ck = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        GradientAlphaKey[] ak = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public GradientColorKey[] colorKeys {
            get => (GradientColorKey[])ck.Clone();
            set => ck = (value ?? new GradientColorKey[0]).OrderBy(x => x.time).ToArray();
        }
        public GradientAlphaKey[] alphaKeys {
            get => (GradientAlphaKey[])ak.Clone();
            set => ak = (value ?? new GradientAlphaKey[0]).OrderBy(x => x.time).ToArray();
        }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time) {
            var c = Sample(ck.Length, i => ck[i].time, i => (Vector4)ck[i].color, time, new Vector4(1, 1, 1, 1));
            var a = Sample(ak.Length, i => ak[i].time, i => new Vector4(ak[i].alpha, 0, 0, 0), time, new Vector4(1, 0, 0, 0));
            return new Color(c.x, c.y, c.z, a.x);
        }

        Vector4 Sample(int n, Func<int, float> t, Func<int, Vector4> v, float time, Vector4 none) {
            if (n == 0) return none;
            if (time <= t(0)) return v(0);
            for (int i = 0; i < n - 1; i++) {
                if (time >= t(i + 1)) continue;

                float span = t(i + 1) - t(i), f = span > 0 ? (time - t(i)) / span : 1;
                return v(i) * (1 - f) + v(i + 1) * f;
            }
            return v(n - 1);
        }
    }
}
