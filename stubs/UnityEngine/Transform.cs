// Stand-in for UnityEngine.Transform and RectTransform: local/world position, rotation and
// scale through the parent chain, sibling order, Find, LookAt; RectTransform keeps its layout, its
// local position measured from its anchors.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal void ReplaceTransform(Transform old)
        {
            _parent = old._parent;
            localPosition = old._localPosition;
            _localRotation = old._localRotation;
            _localScale = old._localScale;
            children.AddRange(old.children);
            if (_parent != null)
            {
                _parent.children[_parent.children.IndexOf(old)] = this;
            }
            old.destroyed = true;
        }

        public virtual Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        /// <summary>
        /// Read-only here; Unity's Transform.eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value, Vector3.up); }
        }

        public Transform parent
        {
            // The getter is internal here, whereas any code can read Unity's Transform.parent.
            internal get { return _parent; }
            set { SetParent(value, true); }
        }

        internal Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children)
                {
                    if (c.gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent)
            {
                return;
            }
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            var oldScene = gameObject.scene;
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                gameObject.scene = oldScene;
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.OnActiveChanged(gameObject, isActive);
            }
        }

        static float Div(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        public void SetAsLastSibling()
        {
            // A root object keeps its place here, whereas Unity moves it to the end of its scene's
            // root objects.
            if (_parent != null)
            {
                _parent.children.Remove(this);
                _parent.children.Add(this);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, whereas Unity reorders it among its scene's root
            // objects.
            if (_parent != null)
            {
                _parent.children.Remove(this);
                _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-10f)
            {
                rotation = Quaternion.LookRotation(dir, Vector3.up);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(_localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }
    }

    public sealed partial class RectTransform : Transform
    {
        Vector2 _anchoredPosition;
        Vector2 _sizeDelta = new Vector2(100, 100);
        internal Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal void CopyLayout(RectTransform src)
        {
            _anchoredPosition = src._anchoredPosition;
            _sizeDelta = src._sizeDelta;
            anchorMin = src.anchorMin;
            anchorMax = src.anchorMax;
            pivot = src.pivot;
        }

        public Vector2 anchoredPosition
        {
            get { return _anchoredPosition; }
            set { _anchoredPosition = value; }
        }

        /// <summary>
        /// The pivot's place from the parent's pivot: the anchors' reference point on the parent's rect
        /// (the anchors blended by the pivot) plus anchoredPosition, so the two are one position.
        /// Transform keeps only z.
        /// </summary>
        public override Vector3 localPosition
        {
            get
            {
                var r = AnchorReference();
                return new Vector3(r.x + _anchoredPosition.x, r.y + _anchoredPosition.y, base.localPosition.z);
            }
            set
            {
                var r = AnchorReference();
                _anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
                base.localPosition = new Vector3(0f, 0f, value.z);
            }
        }

        Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p))
            {
                return default(Vector2);
            }
            var pr = p.rect;
            return new Vector2(pr.x + Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x) * pr.width,
                pr.y + Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y) * pr.height);
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        /// <summary>The rectangle in local space: the anchored area grown by sizeDelta, placed by pivot.</summary>
        public Rect rect
        {
            get
            {
                var size = _sizeDelta;
                if (CanvasRootSize(out var canvasSize))
                {
                    size = canvasSize;
                }
                else if (parent is RectTransform p)
                {
                    var ps = p.rect;
                    size = new Vector2(ps.width * (anchorMax.x - anchorMin.x) + _sizeDelta.x,
                        ps.height * (anchorMax.y - anchorMin.y) + _sizeDelta.y);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
