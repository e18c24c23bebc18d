// Stand-in for Unity's Transform and RectTransform (UnityEngine): a real hierarchy holding local position,
// rotation and scale; world values are composed up the parents. Setting the parent keeps the world pose.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return mParent is null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent is null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent is null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent is null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        // The product of the scales up the parents (as approximate as Unity's under rotated parents).
        public Vector3 lossyScale { get { return mParent is null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
                return mParent is null ? local : mParent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int index) { return mChildren[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, mParent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            mParent?.mChildren.Remove(this);
            mParent = p;
            p?.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                mLocalScale = p is null ? scale : Divide(scale, p.lossyScale);
            }
            EngineLoop.Awaken(gameObject);
        }

        public void SetAsFirstSibling()
        {
            // A root object is left in place in this stub, whereas Unity moves a root transform to
            // the top of its scene's root order.
            if (mParent is null) return;
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(0, this);
        }

        // A direct child by name, or a path of names separated by '/'; inactive children count.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.mChildren.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t is not null; t = t.mParent) p = t.mLocalRotation * Vector3.Scale(t.mLocalScale, p) + t.mLocalPosition;
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (mParent is not null) p = mParent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition), mLocalScale);
        }

        // A zero scale gives zero rather than infinity.
        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

        // Takes the place of another transform of the same object (pose, parent, children).
        internal void TakeOver(Transform old)
        {
            mLocalPosition = old.mLocalPosition;
            mLocalRotation = old.mLocalRotation;
            mLocalScale = old.mLocalScale;
            mParent = old.mParent;
            if (mParent is not null) mParent.mChildren[mParent.mChildren.IndexOf(old)] = this;
            mChildren.AddRange(old.mChildren);
            foreach (Transform child in mChildren) child.mParent = this;
            old.mChildren.Clear();
        }
    }

    // Anchors are taken to meet at the parent's pivot, so anchoredPosition is the local x and y.
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
        }
    }
}
