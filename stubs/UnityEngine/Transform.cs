// Stand-in for Unity's Transform and RectTransform: a hierarchy with positions, scale and
// rotation. World position is the parent's position plus the local one (no rotation or scale
// applied to children), which is all the game reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Transform parent
        {
            get { return parentTransform; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation
        {
            // The rotation is built from the local eulerAngles only, with no parent rotation
            // applied, whereas in Unity rotation is world-space.
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        public void Rotate(Vector3 euler)
        {
            eulerAngles = Quaternion.Euler(eulerAngles + euler).eulerAngles;
        }

        public void SetParent(Transform newParent)
        {
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(go);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                Engine.roots.Add(go);
            }
            position = world;
            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive)
            {
                Engine.Activate(go);
            }
            else if (wasActive && !nowActive)
            {
                Engine.Deactivate(go);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, whereas Unity would reorder it among the scene's
            // root objects.
            if (parentTransform == null)
            {
                return;
            }
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
