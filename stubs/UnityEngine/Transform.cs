// Stand-in for Unity's Transform and RectTransform: hierarchy, sibling order, positions and sizes (no rendering).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// A stored vector here, not tied to any rotation, while in Unity up is derived from the
        /// rotation.
        /// </summary>
        public Vector3 up { get; set; } = new Vector3(0, 1, 0);

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public void SetSiblingIndex(int index) {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays) {
            if (_parent == newParent) return;
            var world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (newParent == null) gameObject.sceneHandle = SceneManagement.SceneManager.GetActiveScene().handle;
            // Only position is kept and localScale stays as it was, while Unity also adjusts
            // rotation and scale to keep them in world space.
            if (worldPositionStays) position = world;
            Engine.Refresh(gameObject);
        }


        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position {
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : Vector3.Scale(value - _parent.position, Vector3.Inverse(_parent.lossyScale));
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Same as localPosition here, while Unity measures it from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 offsetMax => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
        public Rect rect {
            get {
                var size = sizeDelta;
                if (parent is RectTransform p) size += Vector2.Scale(anchorMax - anchorMin, p.rect.size);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
