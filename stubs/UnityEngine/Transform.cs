// Stand-in for the Unity engine, which is not rebuilt: transforms and the hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps local position, rotation and scale plus a list of children, and works out world
    /// position and rotation by applying each parent's rotation and offset in turn.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        // Setting keeps the world position and rotation.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                // This setter leaves localScale unchanged, unlike Unity, which also adjusts
                // localScale so that the world scale stays the same.
                AttachKeepLocal(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        // Scale is ignored in position math.
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void Translate(Vector3 translation) => position += rotation * translation;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Moves this under a new parent (null = root), keeping the local values.
        internal void AttachKeepLocal(Transform newParent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin, offsetMax, sizeDelta;
    }
}
