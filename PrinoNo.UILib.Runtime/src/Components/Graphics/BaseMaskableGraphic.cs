/*
 * Base for custom UI graphics. OnPopulateMesh takes the pixel-adjusted rect and passes it, with
 * the graphic's color, to the subclass's PopulateMesh. It then skews the finished vertices by the
 * serialized skew, scaled by a multiplier from the UI config.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.UILib.Runtime.Model.Configs;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace PrinoNo.UILib.Runtime.Components.Graphics
{
    public abstract class BaseMaskableGraphic : MaskableGraphic
    {
        public const string UpdateGeometryName = "UpdateGeometry";
        public const string WorkerMesh = "workerMesh";

        [SerializeField] protected Color _colorExternal = Color.white;
        [SerializeField] protected Color _colorInner = Color.white;
        [SerializeField] private float _skew;

        protected abstract void PopulateMesh(VertexHelper vh, Rect rect, Color32 color32);

        protected static UIConfig UiConfig => ConfigModule.GetConfig<UIConfig>();

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            var rect = GetPixelAdjustedRect();

            PopulateMesh(vh, rect, color);
            // Skew runs after PopulateMesh, so it affects the vertices the subclass has just
            // added.
            VertexUtil.ApplySkew(vh, _skew * UiConfig._skewMultiplier);
        }
    }
}
