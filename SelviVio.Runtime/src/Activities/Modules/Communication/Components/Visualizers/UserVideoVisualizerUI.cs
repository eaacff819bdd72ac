/*
 * A UI video tile that shows the video texture through a RawImageFitter, with the UVs flipped
 * according to the video's flip modes, and clears the texture on disable.
 */
using SelviVio.Runtime.Core.Models.Communication.VO;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers
{
    public class UserVideoVisualizerUI : BaseUserVideoVisualizer
    {
        [SerializeField]
        private RawImageFitter _rawImageFitter;

        public override void Set(UserVideo data)
        {
            base.Set(data);

            _rawImageFitter.SetTexture(data.Texture);
            _rawImageFitter.RectUV = RectUtil.GetRectUV(data.FlipModes);
        }

        private void OnDisable()
        {
            _rawImageFitter.SetTexture(null);
        }
    }
}
