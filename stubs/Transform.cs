// Stand-in for Unity's Transform, used so the game builds and runs without the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    // Stores the local pose; the world pose is worked out through the parents.
    public class Transform : Component
    {
        internal Transform parent_;
        internal List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        // The product of the scales up the hierarchy (rotation is not taken into account).
        internal Vector3 lossyScale
        {
            get { return (object)parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get
            {
                if ((object)parent_ == null)
                    return localPosition;
                return parent_.position + parent_.rotation * Vector3.Scale(parent_.lossyScale, localPosition);
            }
            set
            {
                if ((object)parent_ == null)
                    localPosition = value;
                else
                    localPosition = Divide(Quaternion.Inverse(parent_.rotation) * (value - parent_.position), parent_.lossyScale);
            }
        }

        public Quaternion rotation
        {
            get { return (object)parent_ == null ? localRotation : parent_.rotation * localRotation; }
            set { localRotation = (object)parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
        }

        public Transform parent
        {
            // In this stub the parent can only be changed through SetParent, while Unity also lets
            // parent be assigned with the same effect.
            get { return parent_; }
        }

        // The world position, rotation and scale are kept.
        public void SetParent(Transform parent)
        {
            if (ReferenceEquals(parent, parent_))
                return;
            for (Transform t = parent; (object)t != null; t = t.parent_)
                if (ReferenceEquals(t, this))
                    return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if ((object)parent_ != null)
                parent_.children.Remove(this);
            parent_ = parent;
            if ((object)parent != null)
                parent.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            localScale = (object)parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
        }

        static Vector3 Divide(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x == 0 ? 0 : v.x / scale.x, scale.y == 0 ? 0 : v.y / scale.y, scale.z == 0 ? 0 : v.z / scale.z);
        }
    }
}
