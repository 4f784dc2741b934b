// Stand-in for Unity's engine (UnityEngine): Transform and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parent_; } set { SetParent(value, true); } }
        internal Transform root => parent_ == null ? this : parent_.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parent_ != null) parent_.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parent_ = p;
            if (p != null) p.children.Add(this);
            else if (gameObject.inScene) Engine.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 position
        {
            get { return parent_ == null ? localPosition : parent_.TransformPoint(localPosition); }
            set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
        }
        /// <summary>Set normalized, as Unity does, so a zero quaternion becomes identity.</summary>
        public Quaternion rotation
        {
            get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
            set
            {
                float m = System.MathF.Sqrt(value.x * value.x + value.y * value.y + value.z * value.z + value.w * value.w);
                value = m < 1e-6f ? Quaternion.identity : new Quaternion(value.x / m, value.y / m, value.z / m, value.w / m);
                localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
            }
        }
        internal Vector3 lossyScale => parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// In this stub forward and up are internal and read-only; Unity's Transform exposes both
        /// publicly and lets them be set.
        /// </summary>
        internal Vector3 forward => rotation * Vector3.forward;
        internal Vector3 up => rotation * Vector3.up;

        internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(Vector3 t, Space space) => position += space == Space.Self ? rotation * t : t;
        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        /// <summary>
        /// Only the overload with an up vector exists here; Unity also has LookAt(Transform), which
        /// uses Vector3.up.
        /// </summary>
        public void LookAt(Transform target, Vector3 worldUp)
        {
            Vector3 d = target.position - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void SetAsFirstSibling() => MoveSibling(0);
        public void SetAsLastSibling() => MoveSibling(int.MaxValue);
        void MoveSibling(int index)
        {
            if (parent_ != null) { parent_.children.Remove(this); parent_.children.Insert(System.Math.Min(index, parent_.children.Count), this); }
            else if (Engine.roots.Remove(gameObject)) Engine.roots.Insert(System.Math.Min(index, Engine.roots.Count), gameObject);
        }

        internal IEnumerable<GameObject> Descendants(bool self)
        {
            if (self) yield return gameObject;
            foreach (Transform c in children.ToArray())
                foreach (GameObject g in c.Descendants(true)) yield return g;
        }

        internal void BecomeRect()
        {
            var r = new RectTransform { gameObject = gameObject, parent_ = parent_, localPosition = localPosition, localRotation = localRotation, localScale = localScale };
            r.children.AddRange(children);
            foreach (Transform c in children) c.parent_ = r;
            if (parent_ != null) parent_.children[parent_.children.IndexOf(this)] = r;
            gameObject.components[0] = r;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Here anchoredPosition is just localPosition's x and y, with no anchors or pivot; in
        /// Unity it is measured from the anchor reference point, so the two differ unless anchors
        /// and pivot line up with the parent.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
    }
}
