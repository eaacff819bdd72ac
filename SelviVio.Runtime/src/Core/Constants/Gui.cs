/*
 * Shared GUI and gizmo constants: two alpha bytes, one label style and a flattening scale.
 */
using UnityEngine;

namespace SelviVio.Runtime.Core.Constants
{
    public static class Gui
    {
        /// <summary>
        /// Alphas on the 0 to 255 byte scale that Color32 uses: 64 is about a quarter opaque and
        /// 192 about three quarters.
        /// </summary>
        public const byte GizmosAlpha64 = 64;
        public const byte GizmosAlpha192 = 192;

        /// <summary>
        /// One shared instance, so changing its fields at run time changes it for every caller that
        /// draws with it.
        /// </summary>
        public static readonly GUIStyle GuiStyle = new GUIStyle
        {
            alignment = TextAnchor.LowerCenter,
            fontSize = 12,
            fontStyle = FontStyle.Bold,
            fixedWidth = 200.0f,
            fixedHeight = 200.0f,
            normal = { textColor = Color.white }
        };

        /// <summary>
        /// Scales a unit shape to 1 by 0.01 by 1, a thin slab.
        /// </summary>
        public static readonly Vector3 GizmosPlaneScale = new Vector3(1.0f, 0.01f, 1.0f);
    }
}
