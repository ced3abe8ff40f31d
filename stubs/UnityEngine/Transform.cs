// Stand-in for UnityEngine's Transform (parent/child hierarchy with local and world position,
// rotation and scale), RectTransform (every GameObject's transform; pivot at the centre) and Space.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable {
        internal Vector3 localPosition_;
        internal Quaternion localRotation_ = Quaternion.identity;
        internal Vector3 localScale_ = Vector3.one;
        internal Transform parent_;
        internal List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => localPosition_; set => localPosition_ = value; }
        public Quaternion localRotation { get => localRotation_; set => localRotation_ = value.normalized; }
        public Vector3 localScale { get => localScale_; set => localScale_ = value; }
        public Vector3 position {
            get => parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_);
            set => localPosition_ = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }
        public Quaternion rotation {
            get => parent_ == null ? localRotation_ : parent_.rotation * localRotation_;
            set => localRotation_ = (parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value).normalized;
        }
        public Vector3 lossyScale {
            get { var s = localScale_; for (var p = parent_; p != null; p = p.parent_) s = Vector3.Scale(p.localScale_, s); return s; }
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation_.eulerAngles; set => localRotation_ = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

        public Transform parent { get => parent_; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parent_ != null) t = t.parent_; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) {
            if (index < 0 || index >= children.Count) throw new IndexOutOfRangeException("Transform child out of bounds");
            return children[index];
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parent_) if (ReferenceEquals(t, p)) return true; return false; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p is null || p.destroyed) p = null;
            if (ReferenceEquals(p, parent_)) return;
            if (p != null && p.IsChildOf(this)) { Engine.Print("[error] SetParent would create a loop in the hierarchy"); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool before = gameObject_.activeInHierarchy;
            Attach(p);
            if (worldPositionStays) {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale_ = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (before != gameObject_.activeInHierarchy) Engine.Refresh(gameObject_);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        internal void Attach(Transform p) {
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
        }

        internal void CopyFrom(Transform s) {
            localPosition_ = s.localPosition_; localRotation_ = s.localRotation_; localScale_ = s.localScale_;
            if (this is RectTransform r && s is RectTransform sr) {
                r.sizeDelta = sr.sizeDelta; r.pivot = sr.pivot;
            }
        }

        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }
        /// <summary>
        /// A root transform is left where it is; Unity moves a root object to the top of its
        /// scene's list of root objects.
        /// </summary>
        public void SetAsFirstSibling() {
            if (parent_ == null) return;
            parent_.children.Remove(this);
            parent_.children.Insert(0, this);
        }

        public Transform Find(string n) {
            var cur = this;
            foreach (var part in n.Split('/')) {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in cur.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public Vector3 TransformPoint(Vector3 p) {
            for (var t = this; t != null; t = t.parent_) p = t.localPosition_ + t.localRotation_ * Vector3.Scale(t.localScale_, p);
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            if (parent_ != null) p = parent_.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRotation_) * (p - localPosition_);
            return new Vector3(Div(p.x, localScale_.x), Div(p.y, localScale_.y), Div(p.z, localScale_.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;



        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : TransformDirection(translation);



        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo) {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation_ * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);



        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1E-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    public sealed class RectTransform : Transform {
        internal RectTransform() { }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Equal to localPosition's x and y. Unity measures anchoredPosition from the anchors'
        /// reference point, and this stub has no anchors, so it acts as if they sat at the parent's
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition {
            get => new Vector2(localPosition_.x, localPosition_.y);
            set => localPosition_ = new Vector3(value.x, value.y, localPosition_.z);
        }

        /// <summary>
        /// The size is sizeDelta alone; in Unity the rect also adds the span between the anchors,
        /// which is zero only when the anchors meet.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void GetLocalCorners(Vector3[] fourCornersArray) {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }

    }

    // Overlay canvases only: a screen point is a world position, so the camera is not used.
    public sealed class RectTransformUtility {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

}
