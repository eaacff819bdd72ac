// Stand-in for the Unity engine's Transform (UnityEngine): parent/children tree with local and world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField = Vector3.zero;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        internal virtual Vector3 GetLocalPosition() { return localPositionField; }
        internal virtual void SetLocalPosition(Vector3 v) { localPositionField = v; }

        public Transform parent { get { return parentField; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            for (var t = p; t != null; t = t.parentField)
                if (t == this) { Debug.LogError("Can't parent a Transform under itself or its children"); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentField != null) parentField.children.Remove(this);
            parentField = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
                position = pos;
            }
            EngineLoop.RefreshActivation(gameObject);
        }

        public int GetSiblingIndex() { return parentField != null ? parentField.children.IndexOf(this) : RootOrder().IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // On a root transform this stub returns without reordering anything, unlike Unity,
            // which moves a root object to that index among the scene's root objects;
            // SetAsLastSibling on a root therefore does nothing here either.
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        List<Transform> RootOrder()
        {
            var list = new List<Transform>();
            foreach (var g in GameObject.all) if (!g.destroyed && g.transformField.parentField == null) list.Add(g.transformField);
            return list;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentField) if (t == p) return true;
            return false;
        }

        public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }
        public Vector3 localEulerAngles { get { return localRotationField.eulerAngles; } set { localRotationField = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }
        public Vector3 lossyScale { get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); } }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void Translate(float x, float y, float z) { position += TransformDirection(new Vector3(x, y, z)); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { localRotationField = localRotationField * Quaternion.Euler(xAngle, yAngle, zAngle); }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            if (relativeTo == Space.Self) Rotate(xAngle, yAngle, zAngle);
            else rotation = Quaternion.Euler(xAngle, yAngle, zAngle) * rotation;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotationField * Vector3.Scale(localScaleField, p);
            return parentField == null ? v : parentField.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentField == null ? p : parentField.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRotationField) * (v - localPosition), localScaleField);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        internal RectTransform ReplaceWithRect()
        {
            var go = gameObject;
            var rt = new RectTransform();
            rt.gameObjectField = go;
            rt.parentField = parentField;
            rt.SetLocalPosition(localPositionField);
            rt.localRotationField = localRotationField;
            rt.localScaleField = localScaleField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = rt;
            foreach (var c in children) { c.parentField = rt; rt.children.Add(c); }
            children.Clear();
            parentField = null;
            go.components[go.components.IndexOf(this)] = rt;
            go.transformField = rt;
            destroyed = true;
            return rt;
        }
    }
}
