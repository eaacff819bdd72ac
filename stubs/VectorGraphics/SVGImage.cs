// Stand-in for Unity's Vector Graphics package (Unity.VectorGraphics): SVGImage, a UI graphic showing a sprite.
using UnityEngine;
using UnityEngine.UI;

namespace Unity.VectorGraphics
{
    public class SVGImage : MaskableGraphic
    {
        Sprite spriteField;
        bool preserveAspectField;

        public bool preserveAspect { get { return preserveAspectField; } set { if (preserveAspectField == value) return; preserveAspectField = value; SetVerticesDirty(); } }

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
}
