// Stand-in for UnityEngine.Transform: a parent/child hierarchy whose local position, rotation and scale
// compose into world values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [System.NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [System.NonSerialized] Transform parentTransform;
        [System.NonSerialized] Vector3 localPositionValue;
        [System.NonSerialized] Quaternion localRotationValue = Quaternion.identity;
        [System.NonSerialized] Vector3 localScaleValue = Vector3.one;
        [System.NonSerialized] bool dirty = true;
        [System.NonSerialized] Vector3 worldPosition;
        [System.NonSerialized] Quaternion worldRotation;
        [System.NonSerialized] Vector3 worldScale;
        [System.NonSerialized] internal int version;
        [System.NonSerialized] internal static int hierarchyVersion;

        void Changed()
        {
            version++;
            if (dirty)
            {
                return;
            }
            dirty = true;
            foreach (Transform child in children)
            {
                child.Changed();
            }
        }

        void Refresh()
        {
            if (!dirty)
            {
                return;
            }
            if (parentTransform == null)
            {
                worldPosition = localPositionValue;
                worldRotation = localRotationValue;
                worldScale = localScaleValue;
            }
            else
            {
                parentTransform.Refresh();
                worldPosition = parentTransform.worldPosition + parentTransform.worldRotation * Vector3.Scale(parentTransform.worldScale, localPositionValue);
                worldRotation = parentTransform.worldRotation * localRotationValue;
                // Scale composes axis by axis and ignores any rotation between parent and child,
                // so with non-uniform scale and rotated children the world values here differ from
                // Unity's, which applies the full matrix including skew.
                worldScale = Vector3.Scale(parentTransform.worldScale, localScaleValue);
            }
            dirty = false;
        }

        public Vector3 localPosition
        {
            get => localPositionValue;
            set
            {
                localPositionValue = value;
                Changed();
            }
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set
            {
                localRotationValue = value;
                Changed();
            }
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set
            {
                localScaleValue = value;
                Changed();
            }
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            hierarchyVersion++;
            Changed();
            // Only world position and rotation are kept, unlike Unity, which also adjusts local
            // scale so that the world scale stays the same.
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
            if (!wasActive && gameObject.activeInHierarchy)
            {
                Engine.Activate(gameObject);
            }
            else if (wasActive && !gameObject.activeInHierarchy)
            {
                Engine.Deactivate();
            }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale
        {
            get
            {
                Refresh();
                return worldScale;
            }
        }

        public Vector3 position
        {
            get
            {
                Refresh();
                return worldPosition;
            }
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get
            {
                Refresh();
                return worldRotation;
            }
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }
}
