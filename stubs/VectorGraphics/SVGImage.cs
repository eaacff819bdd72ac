// Stand-in for Unity's Vector Graphics package (Unity.VectorGraphics): SVGImage, a UI graphic showing a sprite.
using UnityEngine;
using UnityEngine.UI;

namespace Unity.VectorGraphics
{
    public class SVGImage : MaskableGraphic
    {
        Sprite spriteField;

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
