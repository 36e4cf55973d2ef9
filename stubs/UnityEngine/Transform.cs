// Stand-in for Unity (UnityEngine): the hierarchy and its rect layout. Every GameObject's
// transform is a RectTransform. A plain replacement written for this project, not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        Transform m_parent;

        internal Transform() { localScale = Vector3.one; }

        public Vector3 localScale { get; set; }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        // With worldPositionStays the world scale is kept, so the local scale is rescaled from the
        // old parent's world scale to the new one's. World positions are not tracked.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (worldPositionStays)
            {
                Vector3 from = WorldScale(m_parent), to = WorldScale(parent);
                localScale = new Vector3(localScale.x * from.x / to.x, localScale.y * from.y / to.y, localScale.z * from.z / to.z);
            }
            if (!ReferenceEquals(m_parent, null)) m_parent.m_children.Remove(this);
            m_parent = parent;
            if (!ReferenceEquals(parent, null)) parent.m_children.Add(this);
            gameObject.RefreshTree();
        }

        static Vector3 WorldScale(Transform transform)
        {
            Vector3 scale = Vector3.one;
            for (; !ReferenceEquals(transform, null); transform = transform.m_parent)
                scale = new Vector3(scale.x * transform.localScale.x, scale.y * transform.localScale.y, scale.z * transform.localScale.z);
            return scale;
        }

        /// <summary>
        /// Matches only a direct child whose name equals name; Unity's FindChild, like Find, also
        /// follows paths such as a/b.
        /// </summary>
        public Transform FindChild(string name)
        {
            return m_children.FirstOrDefault(child => child.name == name);
        }

        public void SetAsLastSibling()
        {
            // A root has no sibling list here, so nothing changes; in Unity a root is moved last
            // among its scene's roots.
            if (ReferenceEquals(m_parent, null)) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        internal RectTransform()
        {
            pivot = anchorMin = anchorMax = new Vector2(0.5f, 0.5f);
        }

        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get { return anchoredPosition3D; }
            set { anchoredPosition3D = new Vector3(value.x, value.y, anchoredPosition3D.z); }
        }

        public Rect rect
        {
            get
            {
                float width = Size(0), height = Size(1);
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = sizeDelta;
            delta[i] = size - ParentSize(i) * (anchorMax[i] - anchorMin[i]);
            sizeDelta = delta;
        }

        // Per axis: parent's size x (anchorMax - anchorMin) + sizeDelta; a root's is its sizeDelta.
        float Size(int axis)
        {
            return ParentSize(axis) * (anchorMax[axis] - anchorMin[axis]) + sizeDelta[axis];
        }

        float ParentSize(int axis)
        {
            RectTransform parent = this.parent as RectTransform;
            return ReferenceEquals(parent, null) ? 0 : parent.Size(axis);
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }
}
