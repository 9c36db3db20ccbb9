// Stand-in for UnityEngine.Transform and RectTransform: hierarchy and local/world placement with matrix maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTr;
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Transform parent { get => parentTr; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// This walks a copy of the child list, so children moved during a foreach are still
        /// visited. Unity walks the live list by index, so it can skip or repeat them.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual Vector3 LocalPos { get => lp; set => lp = value; }
        public Vector3 localPosition { get => LocalPos; set => LocalPos = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentTr == null ? LocalPos : parentTr.localToWorldMatrix.MultiplyPoint3x4(LocalPos);
            set => localPosition = parentTr == null ? value : parentTr.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => parentTr == null ? lr : parentTr.rotation * lr;
            set => localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTr == null ? ls : Vector3.Scale(parentTr.lossyScale, ls);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(LocalPos, lr, ls);
                return parentTr == null ? m : parentTr.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr) return;
            bool was = go != null && go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (go != null && was != go.activeInHierarchy) Engine.ActivationChanged(go, !was);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        internal void SetParentRaw(Transform p)
        {
            parentTr?.children.Remove(this);
            parentTr = p;
            p?.children.Add(this);
            Engine.changes++;
        }

        internal virtual void TakeOver(Transform old)
        {
            lp = old.lp; lr = old.lr; ls = old.ls;
            parentTr = old.parentTr;
            if (parentTr != null) parentTr.children[parentTr.children.IndexOf(old)] = this;
            foreach (var c in old.children) { c.parentTr = this; children.Add(c); }
            old.children.Clear();
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part == "") continue;
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while Unity reorders it among the root
            // objects of its scene.
            if (parentTr == null) return;
            var list = parentTr.children;
            list.Remove(this);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public class RectTransform : Transform
    {
        Vector2 anchored;
        float z;
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get => anchored; set => anchored = value; }

        Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);
        Vector2 AnchorRef
        {
            get
            {
                var pr = ParentRect;
                float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x, ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
                return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
            }
        }
        internal override Vector3 LocalPos
        {
            get { var r = AnchorRef; return new Vector3(r.x + anchored.x, r.y + anchored.y, z); }
            set { var r = AnchorRef; anchored = new Vector2(value.x - r.x, value.y - r.y); z = value.z; }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            // A null array or one shorter than four throws here, while Unity logs an error and
            // returns without filling anything.
            GetLocalCorners(corners);
            var m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) corners[i] = m.MultiplyPoint3x4(corners[i]);
        }

        internal override void TakeOver(Transform old)
        {
            var p = old.localPosition;
            base.TakeOver(old);
            LocalPos = p;
        }
    }
}
