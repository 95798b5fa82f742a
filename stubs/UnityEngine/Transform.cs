// Stand-in for Unity's Transform and RectTransform (the engine is not here): every object has a
// RectTransform, as UI objects do; world position = parent's world position + local position.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 eulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parent_; set => SetParent(value, true); }
        public Vector3 position
        {
            // World position only adds local positions up the parents and ignores their rotation
            // and scale, which Unity applies.
            get => parent_ == null ? localPosition : parent_.position + localPosition;
            set => localPosition = parent_ == null ? value : value - parent_.position;
        }
        public Quaternion rotation { get => new Quaternion { eulerAngles = eulerAngles }; set => eulerAngles = value.eulerAngles; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public void SetAsFirstSibling() { parent_?.children.Remove(this); parent_?.children.Insert(0, this); }
        public void SetAsLastSibling() { parent_?.children.Remove(this); parent_?.children.Add(this); }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            var world = position;
            if (parent_ == null) Engine.scene.Remove(gameObject);
            else parent_.children.Remove(this);
            parent_ = p;
            if (p == null) Engine.scene.Add(gameObject);
            else p.children.Add(this);
            gameObject.inScene = p == null ? gameObject.inScene : p.gameObject.inScene;
            if (worldPositionStays) position = world;
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Activate(gameObject);
            else if (was && !now)
            {
                var keep = parent_; parent_ = null; Engine.scene.Add(gameObject);
                Engine.Deactivate(gameObject);
                Engine.scene.Remove(gameObject); parent_ = keep;
            }
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// The size is sizeDelta alone here; Unity also adds the anchor span times the parent's
        /// size.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }
}
