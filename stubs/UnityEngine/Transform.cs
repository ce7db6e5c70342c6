// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, names, sibling order, positions without rotation or scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localEuler;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;

        public Vector3 position
        {
            // Adds the parent's position and ignores its rotation and scale; Unity applies both.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }
        public Vector3 localEulerAngles { get => Normalize(localEuler); set => localEuler = value; }
        public Vector3 eulerAngles
        {
            // Sums Euler angles component by component; Unity composes rotations as quaternions.
            get => Normalize(parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler);
            set => localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles;
        }
        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
        /// <summary>
        /// A componentwise sum of angles, unlike Unity's quaternion rotation.
        /// </summary>
        public void Rotate(Vector3 eulers) => localEuler += eulers;

        static Vector3 Normalize(Vector3 v) => new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z));
        static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }

        /// <summary>
        /// On a placeholder object, missing children up to the index are created; Unity throws for
        /// an index out of range.
        /// </summary>
        public Transform GetChild(int index)
        {
            while (gameObject.IsPlaceholder && index >= children.Count) NewChild("Child " + children.Count);
            return children[index];
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.name == part);
                // On a placeholder, any missing path part is created; Unity returns null when a
                // part is not found.
                if (next == null && t.gameObject.IsPlaceholder) next = t.NewChild(part);
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        Transform NewChild(string n)
        {
            var child = new GameObject(n, gameObject.isAsset, true);
            child.transform.SetParentQuiet(this, false);
            return child.transform;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            SetParentQuiet(p, worldPositionStays);
            Engine.RefreshTree(gameObject);
        }
        internal void SetParentQuiet(Transform p, bool worldPositionStays)
        {
            var world = position;
            var worldEuler = eulerAngles;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = world; eulerAngles = worldEuler; }
        }

        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal virtual void CopyFrom(Transform src)
        {
            localPosition = src.localPosition;
            localScale = src.localScale;
            localEuler = src.localEuler;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }
        public Rect rect
        {
            get
            {
                var size = sizeDelta;
                if (parentTransform is RectTransform p) size += Vector2.Scale(p.rect.size, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta; }
        }
    }
}
