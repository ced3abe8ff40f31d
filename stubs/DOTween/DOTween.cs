// Stand-in for DOTween (DG.Tweening): a small tween engine. The engine loop calls
// DOTween.ManualUpdate once a frame; every active tween takes its start value on its first update
// (or at From()), moves toward its end value with its ease (OutQuad unless set) on scaled time, or
// unscaled time after SetUpdate(true), and on reaching the end is removed and runs OnComplete once.
// A tween whose target (a UnityEngine.Object) was destroyed is dropped silently.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options {
    public interface IPlugOptions { }
    public struct FloatOptions : IPlugOptions { }
    public struct NoOptions : IPlugOptions { }
    public struct ColorOptions : IPlugOptions { }
    public struct VectorOptions : IPlugOptions { }
    public struct QuaternionOptions : IPlugOptions { }
}

namespace DG.Tweening.Core {
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a T1 property moved as a T2 value (Euler angles for rotations).</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions {
        internal T2 startValue, endValue;
        internal DOSetter<T1> setter;
        internal Func<T2> read;                   // the current value as a T2
        internal Func<T2, T2, float, T1> lerp;    // the value at an eased position 0..1

        internal override void Capture() { startValue = read(); }
        internal override void Apply(float t) { setter(lerp(startValue, endValue, t)); }
    }
}

namespace DG.Tweening {
    public delegate void TweenCallback();

    public enum Ease { InOutSine, OutQuad }

    public enum RotateMode { Fast }

    public abstract class Tween {
        public object id;
        public object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled;
        internal bool started;
        internal bool paused;
        internal bool active = true;
        internal TweenCallback onComplete;

        internal abstract void Capture();
        internal abstract void Apply(float easedPosition);

        internal bool Matches(object targetOrId) {
            return targetOrId != null && (Equals(id, targetOrId) || ReferenceEquals(target, targetOrId));
        }

        internal bool TargetDestroyed() {
            return target is UnityEngine.Object o && o == null;
        }
    }

    public abstract class Tweener : Tween { }

    public static class DOTween {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() { UnityEngine.Engine.Resetting += Clear; }

        /// <summary>Called by the engine loop once a frame.</summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) {
            foreach (Tween t in tweens.ToArray()) {
                if (!t.active) continue;
                try {
                    Advance(t, t.unscaled ? unscaledDeltaTime : deltaTime);
                } catch (Exception ex) {
                    // as in DOTween's safe mode, a failing tween is dropped and the rest go on
                    Remove(t);
                    UnityEngine.Engine.Report("DOTween", ex);
                }
            }
        }

        static void Advance(Tween t, float delta) {
            if (t.TargetDestroyed()) { Remove(t); return; }
            if (t.paused) return;
            if (!t.started) { t.started = true; t.Capture(); }
            t.elapsed += delta;
            if (t.elapsed >= t.duration) Finish(t);
            else t.Apply(Evaluate(t.ease, t.elapsed / t.duration));
        }

        /// <summary>Kills every tween without completing it (tests and resets).</summary>
        public static void Clear() {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
        }

        internal static T Add<T>(T t, object target, float duration) where T : Tween {
            t.target = target;
            t.duration = duration;
            tweens.Add(t);
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
            return Make<float, float, FloatOptions>(null, setter, () => getter(), endValue, Lerp, duration);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) {
            return Make<int, int, NoOptions>(null, setter, () => getter(), endValue,
                (a, b, t) => t >= 1 ? b : (int)Math.Round(a + (b - a) * (double)t), duration);
        }

        public static TweenerCore<UnityEngine.Color, UnityEngine.Color, ColorOptions> To(DOGetter<UnityEngine.Color> getter, DOSetter<UnityEngine.Color> setter, UnityEngine.Color endValue, float duration) {
            return Make<UnityEngine.Color, UnityEngine.Color, ColorOptions>(null, setter, () => getter(), endValue, Lerp, duration);
        }

        internal static TweenerCore<T1, T2, P> Make<T1, T2, P>(object target, DOSetter<T1> setter, Func<T2> read, T2 endValue, Func<T2, T2, float, T1> lerp, float duration) where P : struct, IPlugOptions {
            var t = new TweenerCore<T1, T2, P> { setter = setter, read = read, lerp = lerp, endValue = endValue };
            return Add(t, target, duration);
        }

        public static int Kill(object targetOrId, bool complete = false) {
            int n = 0;
            foreach (Tween t in tweens.ToArray()) {
                if (!t.active || !t.Matches(targetOrId)) continue;
                if (complete && !t.TargetDestroyed()) Finish(t); else Remove(t);
                n++;
            }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false) {
            int n = 0;
            foreach (Tween t in tweens.ToArray()) {
                if (t.active && t.Matches(targetOrId)) { Finish(t); n++; }
            }
            return n;
        }

        public static int CompleteAll(bool withCallbacks = false) {
            int n = 0;
            foreach (Tween t in tweens.ToArray()) {
                if (t.active) { Finish(t); n++; }
            }
            return n;
        }

        public static int Pause(object targetOrId) {
            int n = 0;
            foreach (Tween t in tweens) {
                if (t.Matches(targetOrId) && !t.paused) { t.paused = true; n++; }
            }
            return n;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) {
            foreach (Tween t in tweens) {
                if (t.active && t.Matches(targetOrId) && !t.TargetDestroyed() && (!alsoCheckIfIsPlaying || !t.paused)) return true;
            }
            return false;
        }

        /// <summary>The active tweens with this id, or null when there are none.</summary>
        public static List<Tween> TweensById(object id, bool playingOnly = false) {
            List<Tween> found = null;
            foreach (Tween t in tweens) {
                if (!t.active || id == null || !Equals(t.id, id) || (playingOnly && t.paused)) continue;
                if (found == null) found = new List<Tween>();
                found.Add(t);
            }
            return found;
        }

        // Sets the end value, removes the tween, then runs OnComplete once. A destroyed target is
        // only removed.
        static void Finish(Tween t) {
            Remove(t);
            if (t.TargetDestroyed()) return;
            if (!t.started) { t.started = true; t.Capture(); }
            t.elapsed = t.duration;
            t.Apply(1f);
            if (t.onComplete != null) t.onComplete();
        }

        static void Remove(Tween t) {
            t.active = false;
            tweens.Remove(t);
        }

        internal static float Evaluate(Ease ease, float x) {
            if (ease == Ease.InOutSine) return -0.5f * ((float)Math.Cos(Math.PI * x) - 1);
            return x * (2 - x);   // OutQuad, DOTween's default ease
        }

        // Interpolations; at position 1 each gives the end value exactly.
        internal static float Lerp(float a, float b, float t) { return t >= 1 ? b : a + (b - a) * t; }

        internal static UnityEngine.Color Lerp(UnityEngine.Color a, UnityEngine.Color b, float t) {
            return new UnityEngine.Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }

        internal static UnityEngine.Vector3 Lerp(UnityEngine.Vector3 a, UnityEngine.Vector3 b, float t) {
            return new UnityEngine.Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        internal static UnityEngine.Vector2 Lerp(UnityEngine.Vector2 a, UnityEngine.Vector2 b, float t) {
            return new UnityEngine.Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        }
    }

    public static class TweenSettingsExtensions {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween {
            if (t != null) t.id = id;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
            if (t != null) t.unscaled = isIndependentUpdate;
            return t;
        }

        /// <summary>Runs from the given value to the current one: the target jumps to the given
        /// value now.</summary>
        public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t) where TPlugOptions : struct, IPlugOptions {
            if (t == null || !t.active) return t;
            T2 from = t.endValue;
            t.endValue = t.read();
            t.startValue = from;
            t.started = true;
            t.Apply(0f);
            return t;
        }
    }
}
