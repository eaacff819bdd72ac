/*
 * A UI video grid that reads each container's size from its RectTransform and places tiles through
 * anchoredPosition and sizeDelta. It rebuilds the layout a few frames after the window is resized.
 */
using PrinoNo.AssFramework.Runtime.App.Modules.Window;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers
{
    public class VideosVisualizerUI : BaseVideosVisualizer<UserVideoVisualizerUI>
    {
        protected override void OnEnable()
        {
            base.OnEnable();

            WindowModule.OnWindowSizeChanged += WindowSizeHandler;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            WindowModule.OnWindowSizeChanged -= WindowSizeHandler;
        }

        protected override Vector2 GetContainerSize(ContainerKind kind)
        {
            // Each container must be a RectTransform for this cast to succeed.
            return ((RectTransform)GetContainer(kind)).rect.size;
        }

        protected override void SetVisualizerPosition(UserVideoVisualizerUI item, Vector2 position)
        {
            ((RectTransform)item.transform).anchoredPosition = position;
        }

        protected override void SetVisualizerSize(UserVideoVisualizerUI item, Vector2 size)
        {
            ((RectTransform)item.transform).sizeDelta = size;
        }

        private void WindowSizeHandler()
        {
            // The rebuild waits three frames instead of running inside the resize event.
            CoroutinesUtil.CallAfterFrames(this, UpdateVisualization, 3);
        }
    }
}
