// Stand-in for UnityEngine (transforms): the parent/child hierarchy with local and world poses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale of a game object, and its place in the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Quaternion _localRotation = Quaternion.identity;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        [NonSerialized] internal Transform parentRef;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }

        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Vector3 position
        {
            get => parentRef is null ? _localPosition : parentRef.TransformPoint(_localPosition);
            set => _localPosition = parentRef is null ? value : parentRef.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentRef is null ? _localRotation : parentRef.rotation * _localRotation;
            set => _localRotation = parentRef is null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }

        /// <summary>
        /// Scales are multiplied axis by axis, ignoring parent rotation, whereas Unity's lossyScale
        /// also accounts for rotated parents.
        /// </summary>
        public Vector3 lossyScale => parentRef is null ? _localScale : Vector3.Scale(parentRef.lossyScale, _localScale);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Transform parent { get => parentRef; set => SetParent(value, true); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (Object.IsNull(p))
            {
                p = null;
            }
            if (ReferenceEquals(p, parentRef) || (p is not null && p.IsChildOf(this)))
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentRef?.children.Remove(this);
            parentRef = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (p is not null)
            {
                go.sceneName = p.go.sceneName;
                if (p.go.isAsset && !go.isAsset)
                {
                    Engine.MarkAsset(go);
                }
            }
            if (!go.isAsset && wasActive != go.activeInHierarchy)
            {
                Engine.ActiveChanged(go, !wasActive);
            }
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t is not null; t = t.parentRef)
            {
                if (ReferenceEquals(t, p))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Finds a descendant by name or by a "child/grandchild" path.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t is null)
                {
                    return null;
                }
            }
            return t;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(d);
            }
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void CopyPose(Transform from)
        {
            _localPosition = from._localPosition;
            _localRotation = from._localRotation;
            _localScale = from._localScale;
        }
    }

    /// <summary>Transform of a UI element: anchored position and size.</summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// This reads and writes localPosition x and y, whereas in Unity it is measured from the
        /// anchor reference point, so the two differ when anchors are not centred.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>The rectangle around a centred pivot.</summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }
}
