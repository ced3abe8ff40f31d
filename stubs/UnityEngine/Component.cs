// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (lifecycle state, coroutines,
// Invoke) and the yield instructions Coroutine, WaitForSeconds and WaitForEndOfFrame. The frame
// loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject gameObject_;
        public GameObject gameObject => gameObject_;
        public Transform transform => gameObject_?.transform;
        public string tag { get => gameObject_.tag; set => gameObject_.tag = value; }
        internal override void ResetCopy() { base.ResetCopy(); gameObject_ = null; }


        public T GetComponent<T>() => gameObject_.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject_.GetComponent(type);

        public T[] GetComponents<T>() => gameObject_.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject_.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject_.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject_.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject_.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, object value) => gameObject_.SendMessage(methodName, value);



    }

    public class Behaviour : Component {
        internal bool enabled_ = true;
        public bool enabled {
            get => enabled_;
            set { if (enabled_ == value) return; enabled_ = value; (this as MonoBehaviour)?.Sync(); }
        }
        public bool isActiveAndEnabled => enabled_ && gameObject_ != null && gameObject_.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, live;   // live: OnEnable sent and OnDisable not yet
        internal List<Coroutine> routines = new List<Coroutine>();

        internal override void ResetCopy() {
            base.ResetCopy();
            awoken = started = live = false;
            routines = new List<Coroutine>();
        }

        // brings Awake/OnEnable/OnDisable in line with the object's active state
        internal void Sync() {
            if (Engine.deferWake || destroyed || gameObject_ == null || gameObject_.isAsset) return;
            bool act = gameObject_.activeInHierarchy;
            if (act && !awoken) {
                awoken = true;
                Engine.Call(this, "Awake");
                act = gameObject_.activeInHierarchy;
            }
            bool want = act && enabled_ && awoken && !destroyed;
            if (want && !live) { live = true; Engine.Call(this, "OnEnable"); }
            else if (!want && live) { live = false; Engine.Call(this, "OnDisable"); }
        }


        public Coroutine StartCoroutine(IEnumerator routine) => StartRoutine(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value) {
            var m = Engine.FindMethod(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
                Engine.Print("[error] Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartRoutine(Engine.Call(this, m, value, false) as IEnumerator, methodName);
        }
        internal Coroutine StartRoutine(IEnumerator routine, string name) {
            if (routine == null) return null;
            if (gameObject_ == null || !gameObject_.activeInHierarchy) {
                Engine.Print("[error] Coroutine couldn't be started because the the game object '" + gameObject_?.name + "' is inactive!");
                return null;
            }
            if (routines.Count > 16) routines.RemoveAll(c => c.done);
            var co = new Coroutine { owner = this, routine = routine, name = name };
            routines.Add(co);
            Engine.coroutines.Add(co);
            co.Advance();
            return co;
        }
        /// <summary>
        /// This is internal here, while Unity's MonoBehaviour.StopAllCoroutines is public, and the
        /// coroutines are only marked done.
        /// </summary>
        internal void StopAllCoroutines() { foreach (var c in routines) c.done = true; }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, 0));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, Math.Max(repeatRate, 1E-05f)));

    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }


    public sealed class WaitForEndOfFrame : YieldInstruction { }


    // A running coroutine: resumed by Engine.Step when what it waits for is ready.
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal object wait;
        internal float until;
        internal int frame = -1;
        internal bool done;
        internal Coroutine waiter;   // a coroutine that yielded this one

        internal bool Ready() {
            switch (wait) {
                case WaitForSeconds _: return Time.time + 1E-05f >= until;

                case WaitForEndOfFrame _: return false;
                case AsyncOperation a: return a.isDone;
                case Coroutine c: return c.done;

                default: return true;
            }
        }

        internal void Advance() {
            frame = Time.frameCount;
            try {
                if (!routine.MoveNext()) { Finish(); return; }
            } catch (Exception ex) {
                var n = routine.GetType().Name;
                int a = n.IndexOf('<'), b = n.IndexOf('>');
                Engine.Report(owner.GetType().Name + "." + (a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : name), ex);
                Finish();
                return;
            }
            wait = routine.Current;
            if (wait is WaitForSeconds w) until = Time.time + w.seconds;

            else if (wait is Coroutine c) c.waiter = this;
            else if (wait is IEnumerator e) {
                var child = owner.StartRoutine(e, name);
                wait = child;
                if (child != null) child.waiter = this;
            }
        }

        void Finish() {
            done = true;
            var w = waiter;
            if (w != null && !w.done && w.wait == this && !w.owner.destroyed && w.frame != Time.frameCount) w.Advance();
        }
    }
}
