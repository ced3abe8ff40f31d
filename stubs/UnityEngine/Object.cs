// Stand-in for UnityEngine.Object: names, ids, "destroyed equals null" comparison, deferred Destroy,
// DontDestroyOnLoad, FindObjectsOfType and Instantiate (a deep copy of a whole object tree whose
// references into the copied tree are remapped to the copies, following Unity's serialization rules).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string name_ = "";

        public string name {
            get => this is Component c && c.gameObject_ != null ? c.gameObject_.name : name_;
            set { if (this is Component c && c.gameObject_ != null) c.gameObject_.name = value; else name_ = value; }
        }
        public HideFlags hideFlags { get; set; }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => id;

        static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object x, Object y) {
            bool ax = Alive(x), ay = Alive(y);
            return ax && ay ? ReferenceEquals(x, y) : ax == ay;
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => Alive(exists);

        // fresh engine state for a memberwise copy
        internal virtual void ResetCopy() { id = ++nextId; destroyed = false; }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) {
            if (!Alive(obj)) return;
            if (obj is GameObject g && g.isAsset || obj is Component c && c.gameObject_ != null && c.gameObject_.isAsset) {
                Engine.Print("[error] Destroying assets is not permitted to avoid data loss.");
                return;
            }
            Engine.destroys.Add((obj, Time.time + Math.Max(0f, t)));
        }


        public static void DontDestroyOnLoad(Object target) {
            var go = target as GameObject ?? (target as Component)?.gameObject_;
            if (go == null) return;
            // Unity applies DontDestroyOnLoad only to root objects and logs a warning when given a
            // child; this stub marks the root of the target's hierarchy instead, with no warning.
            go.transform.root.gameObject.keep = true;
        }


        public static Object[] FindObjectsOfType(Type type) => Find(type).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).ConvertAll(o => (T)o).ToArray();
        public static T FindObjectOfType<T>() where T : Object { var l = Find(typeof(T)); return l.Count > 0 ? (T)l[0] : null; }

        static List<Object> Find(Type type) {
            var r = new List<Object>();
            foreach (var go in Engine.objects) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                else foreach (var c in go.components) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            return r;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, false, default, default, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent, false, default, default, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copy(original, null, true, position, rotation, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Copy(original, parent, true, position, rotation, false);

        // ---- copying ----

        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> refStructCache = new Dictionary<Type, bool>();

        static Object Copy(Object original, Transform parent, bool place, Vector3 pos, Quaternion rot, bool worldSpace) {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject_;
            if (srcGo == null) {
                var copy = NewInstance(original);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (!Engine.BuildingAssets) (copy as ScriptableObject)?.Wake();
                return copy;
            }
            var pairs = new List<(Object, Object)>();
            if (parent is null || !parent) parent = null;
            var root = CopyTree(srcGo, null, map, pairs);
            if (parent != null) root.transform.Attach(parent);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            root.name = srcGo.name + "(Clone)";
            Transform t = root.transform, st = srcGo.transform;
            if (place) { t.position = pos; t.rotation = rot; }
            else if (parent == null || worldSpace) { t.position = st.position; t.rotation = st.rotation; }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Object, Object)> pairs) {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
            go.activeSelf_ = src.activeSelf_;
            map[src] = go;
            go.transform.CopyFrom(src.transform);
            map[src.transform] = go.transform;
            if (parent != null) go.transform.Attach(parent);
            foreach (var c in src.components) {
                if (c is Transform || c.destroyed) continue;
                var d = (Component)NewInstance(c);
                d.hideFlags = c.hideFlags;
                if (c is Behaviour b) ((Behaviour)d).enabled_ = b.enabled_;
                go.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.transform.children.ToArray()) CopyTree(child.gameObject_, go.transform, map, pairs);
            return go;
        }

        // Built with the parameterless constructor (field initialisers run, stand-ins register
        // themselves), then the serialized fields are copied: for game types the public and
        // [SerializeField] ones, for stand-in types every field not marked [NonSerialized].
        static Object NewInstance(Object o) {
            var ctor = o.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (ctor != null) return (Object)ctor.Invoke(null);
            var n = (Object)memberwise.Invoke(o, null);
            n.ResetCopy();
            return n;
        }

        static void CopyFields(Object src, Object dst, Dictionary<object, object> map) {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, Fix(f.GetValue(src), map, 0));
        }

        static FieldInfo[] Fields(Type type) {
            if (fieldCache.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) {
                bool stub = t.Assembly == stubs;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (stub ? !NonSerialized(f) : IsSerialized(f)) l.Add(f);
            }
            return fieldCache[type] = l.ToArray();
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !NonSerialized(f) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);

        static bool NonSerialized(FieldInfo f) => (f.Attributes & FieldAttributes.NotSerialized) != 0;

        static bool SerializableType(Type t) {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableElement(t.GetGenericArguments()[0]);
            return SerializableElement(t);
        }
        static bool SerializableElement(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.Assembly == stubs && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
            || DeepCopied(t) || t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t);

        static bool IsSystem(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");
        static bool DeepCopied(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t);

        static object Fix(object v, Dictionary<object, object> map, int depth) {
            switch (v) {
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Delegate d: return Rebind(d, map);
                case Array a: {
                    var el = a.GetType().GetElementType();
                    if (el.IsPrimitive || el.IsEnum || el == typeof(string)) return a.Clone();
                    var na = Array.CreateInstance(el, a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Fix(a.GetValue(i), map, depth + 1), i);
                    return na;
                }
            }
            var type = v.GetType();
            if (v is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                var nl = (IList)Activator.CreateInstance(type, list.Count);
                foreach (var item in list) nl.Add(Fix(item, map, depth + 1));
                return nl;
            }
            if (depth > 10) return v;
            if (type.IsValueType) {
                if (type.IsPrimitive || type.IsEnum || !HasReferences(type)) return v;
                foreach (var f in AllFields(type)) f.SetValue(v, Fix(f.GetValue(v), map, depth + 1));
                return v;
            }
            if (!DeepCopied(type)) return v;
            // A plain class instance reached from two fields is copied once here, and both copies
            // then share it; Unity's serialization, outside [SerializeReference], gives each field
            // its own copy, so after Instantiate such objects are shared in this stub but separate
            // in Unity.
            if (map.TryGetValue(v, out var done)) return done;
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            var copy = ctor != null ? ctor.Invoke(null) : memberwise.Invoke(v, null);
            map[v] = copy;
            // Every field of a nested [Serializable] class is copied here, private ones included;
            // Unity copies only its public and [SerializeField] fields and leaves the others as
            // the constructor set them.
            foreach (var f in AllFields(type))
                if (ctor == null || !NonSerialized(f)) f.SetValue(copy, Fix(f.GetValue(v), map, depth + 1));
            return copy;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map) {
            Delegate r = null;
            foreach (var part in d.GetInvocationList()) {
                var p = part;
                if (p.Target is Object o && map.TryGetValue(o, out var n)) p = Delegate.CreateDelegate(p.GetType(), n, p.Method);
                r = Delegate.Combine(r, p);
            }
            return r;
        }

        static IEnumerable<FieldInfo> AllFields(Type type) {
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool HasReferences(Type type) {
            if (refStructCache.TryGetValue(type, out var r)) return r;
            refStructCache[type] = false;
            foreach (var f in AllFields(type)) {
                var ft = f.FieldType;
                if (!ft.IsValueType || !ft.IsPrimitive && !ft.IsEnum && HasReferences(ft)) { r = true; break; }
            }
            return refStructCache[type] = r;
        }
    }
}
