/*
 * A world-space video grid whose containers have fixed sizes set in the inspector. It places and
 * sizes UserVideoVisualizer tiles through their transforms.
 */
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers
{
    public class VideosVisualizer : BaseVideosVisualizer<UserVideoVisualizer>
    {
        [Header("Please use 1 x 1 quad for Item Prefab for compatibility with sizes\n")]
        [SerializeField]
        private Vector2 _sizeBig = Vector2.one;
        [SerializeField]
        private Vector2 _sizeExtra = Vector2.one;
        [SerializeField]
        private Vector2 _sizeFull = Vector2.one;

        /// <summary>
        /// The sizes are in the containers' local units, which match tile sizes only when the
        /// prefab is a 1 by 1 quad.
        /// </summary>
        protected override Vector2 GetContainerSize(ContainerKind kind)
        {
            switch (kind)
            {
                case ContainerKind.Big:
                    return _sizeBig;
                case ContainerKind.Extra:
                    return _sizeExtra;
                case ContainerKind.Full:
                    return _sizeFull;
                default:
                    return Vector2.one;
            }
        }

        protected override void SetVisualizerPosition(UserVideoVisualizer item, Vector2 position)
        {
            // A two-argument Vector3 sets z to zero, so any depth offset on the tile is replaced.
            item.transform.localPosition = new Vector3(position.x, position.y);
        }

        protected override void SetVisualizerSize(UserVideoVisualizer item, Vector2 size)
        {
            item.ChangeSize(size);
        }
    }
}
