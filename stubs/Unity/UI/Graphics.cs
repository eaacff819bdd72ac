// Stand-in for the Unity engine's UI graphics (UnityEngine.UI): Graphic, Image, RawImage, Text (legacy), mesh building with VertexHelper and mesh effects. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
    }

    public class VertexHelper
    {
        readonly List<Vector3> positions = new List<Vector3>();
        readonly List<Color32> colors = new List<Color32>();
        readonly List<Vector4> uv0s = new List<Vector4>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return positions.Count; } }
        public int currentIndexCount { get { return indices.Count; } }

        public void Clear()
        {
            positions.Clear();
            colors.Clear();
            uv0s.Clear();
            indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
        {
            positions.Add(position);
            colors.Add(color);
            uv0s.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = positions[i];
            vertex.color = colors[i];
            vertex.uv0 = uv0s[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            positions[i] = vertex.position;
            colors[i] = vertex.color;
            uv0s[i] = vertex.uv0;
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            var v = new UIVertex();
            foreach (var i in indices)
            {
                PopulateUIVertex(ref v, i);
                stream.Add(v);
            }
        }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        Graphic graphicField;

        protected Graphic graphic
        {
            get
            {
                if (graphicField == null) graphicField = GetComponent<Graphic>();
                return graphicField;
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    // The mesh is built by a renderer, which this stand-in has not: dirty marks only notify the registered callbacks.
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color colorField = Color.white;
        UnityAction dirtyMaterialCallback;

        public virtual Color color
        {
            get { return colorField; }
            set
            {
                if (colorField == value) return;
                colorField = value;
                SetVerticesDirty();
            }
        }

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        /// <summary>
        /// The rect is always returned plain here; Unity snaps it to pixels on a pixel-perfect
        /// screen-space canvas.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetVerticesDirty() { }
        /// <summary>
        /// The callbacks run even when the graphic is inactive; Unity's SetMaterialDirty returns
        /// early unless IsActive() is true.
        /// </summary>
        public virtual void SetMaterialDirty() { dirtyMaterialCallback?.Invoke(); }

        public void RegisterDirtyMaterialCallback(UnityAction action) { dirtyMaterialCallback += action; }
        public void UnregisterDirtyMaterialCallback(UnityAction action) { dirtyMaterialCallback -= action; }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Filled = 3 }

        Sprite spriteField;
        Type typeField;
        bool preserveAspectField;
        float fillAmountField = 1f;

        public Type type { get { return typeField; } set { if (typeField == value) return; typeField = value; SetVerticesDirty(); } }
        public bool preserveAspect { get { return preserveAspectField; } set { if (preserveAspectField == value) return; preserveAspectField = value; SetVerticesDirty(); } }
        public float fillAmount
        {
            get { return fillAmountField; }
            set
            {
                value = Mathf.Clamp01(value);
                if (fillAmountField == value) return;
                fillAmountField = value;
                SetVerticesDirty();
            }
        }

        public Sprite sprite
        {
            get { return spriteField; }
            set
            {
                if (ReferenceEquals(spriteField, value)) return;
                spriteField = value;
                SetAllDirty();
            }
        }
    }

    public class Text : MaskableGraphic
    {
        string textField = string.Empty;

        public virtual string text
        {
            get { return textField; }
            set
            {
                value = value ?? string.Empty;
                if (textField == value) return;
                textField = value;
                SetVerticesDirty();
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        Texture textureField;
        Rect uvRectField = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return textureField; }
            set
            {
                if (ReferenceEquals(textureField, value)) return;
                textureField = value;
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get { return uvRectField; }
            set
            {
                if (uvRectField == value) return;
                uvRectField = value;
                SetVerticesDirty();
            }
        }
    }
}
