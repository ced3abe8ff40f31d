// Stand-in for UnityEngine.GameObject: component list (its transform is always a RectTransform),
// activation with Awake/OnEnable/OnDisable, tags and layers, component look-ups, Find by name or
// tag among active scene objects, and SendMessage/BroadcastMessage by method name.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// GameObject keeps its components in a list and registers itself and its MonoBehaviours with
    /// Engine unless it was built as an asset. Activation changes reach Engine.Refresh only when
    /// activeInHierarchy actually flips. Look-ups skip destroyed components, and the children
    /// searches walk the transform tree depth first, stopping at inactive branches unless told to
    /// include them. Find, the tag searches and the messages consider only active objects.
    /// </summary>
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true, isAsset, keep;
        readonly RectTransform transform_;


        public GameObject(string name) {
            this.name = name;
            isAsset = Engine.BuildingAssets;
            transform_ = new RectTransform();
            Attach(transform_);
            if (!isAsset) Engine.objects.Add(this);
        }

        public Transform transform => transform_;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag set is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf => activeSelf_;
        // false for assets (prefabs), as they are in no scene
        public bool activeInHierarchy => !isAsset && ActiveChain;
        internal bool ActiveChain {
            get {
                for (var t = (Transform)transform_; t != null; t = t.parent_)
                    if (!t.gameObject_.activeSelf_) return false;
                return true;
            }
        }


        public void SetActive(bool value) {
            if (activeSelf_ == value) return;
            bool before = activeInHierarchy;
            activeSelf_ = value;
            if (before != activeInHierarchy) Engine.Refresh(this);
        }

        internal void Attach(Component c) {
            c.gameObject_ = this;
            components.Add(c);
            if (c is MonoBehaviour b && !isAsset) Engine.behaviours.Add(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) {
            if (typeof(Transform).IsAssignableFrom(type)) return transform_;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour b) b.Sync();
            return c;
        }

        public T GetComponent<T>() {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type) {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() {
            var l = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) l.Add(t);
            return l.ToArray();
        }


        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) {
            var l = new List<T>();
            Collect(transform_, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            var l = new List<T>();
            Collect(transform_, includeInactive, l, false);
            return l.ToArray();
        }
        static bool Collect<T>(Transform t, bool includeInactive, List<T> into, bool first) {
            var go = t.gameObject_;
            if (!includeInactive && !go.ActiveChain) return false;
            foreach (var c in go.components)
                if (c is T x && !c.destroyed) { into.Add(x); if (first) return true; }
            foreach (var child in t.children)
                if (Collect(child, includeInactive, into, first) && first) return true;
            return false;
        }


        public static GameObject Find(string name) {
            foreach (var go in Engine.objects) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go.name == name || name.Contains("/") && PathMatches(go.transform_, name)) return go;
            }
            return null;
        }
        internal static bool PathMatches(Transform t, string path) {
            var parts = path.Split('/');
            bool rooted = path.StartsWith("/");
            for (int i = parts.Length - 1; i >= 0; i--) {
                if (parts[i].Length == 0) continue;
                if (t == null || t.name != parts[i]) return false;
                t = t.parent_;
            }
            return !rooted || t == null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) {
            foreach (var go in Engine.objects) if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }



        /// <summary>
        /// A tag that is not defined gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.FindAll(go => !go.destroyed && go.tag == tag && go.activeInHierarchy).ToArray();

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            if (!activeInHierarchy) return;
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Engine.Print("[error] SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) {
            object parameter = null;
            if (!activeInHierarchy) return;
            bool any = false;
            var all = new List<GameObject>();
            Subtree(transform_, all);
            foreach (var go in all) if (go.activeInHierarchy) any |= Engine.Send(go, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Engine.Print("[error] BroadcastMessage " + methodName + " has no receiver!");
        }
        internal static void Subtree(Transform t, List<GameObject> into) {
            into.Add(t.gameObject_);
            foreach (var c in t.children) Subtree(c, into);
        }
    }
}
