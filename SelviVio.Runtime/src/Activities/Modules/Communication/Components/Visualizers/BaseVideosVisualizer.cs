/*
 * Lays out every current user video of one communication kind as a grid of pooled tiles. The whole
 * layout is rebuilt on enable and whenever CommunicationModel reports a change. Each rebuild
 * releases all tiles and toggles the overall and single-video views. It then computes one layout
 * record per video kind and either places tiles cell by cell or hands the lone video to the single
 * visualizer. When both camera and screen videos exist, screens go to the big container and camera
 * videos to the extra one; otherwise both kinds share the full container.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.VO;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers
{
    public abstract class BaseVideosVisualizer<TItem> : AutoSetOnValidateMonoBehaviour
            where TItem : BaseUserVideoVisualizer, new()
    {
        protected enum ContainerKind
        {
            Big,
            Extra,
            Full
        }

        /// <summary>
        /// Holds the layout for one video kind: its container, the column and row counts, each
        /// cell's size, and the centre of the first cell, from which the other cells are offset.
        /// </summary>
        private readonly struct VideoKindInfo
        {
            public readonly IReadOnlyList<UserVideo> Videos;
            public readonly Vector2 ZeroPoint;
            public readonly Vector2Int GridNum;
            public readonly Vector2 CellSize;
            public readonly Transform Container;

            public VideoKindInfo(Vector2 cellSize, Transform container, Vector2Int gridNum, IReadOnlyList<UserVideo> videos, Vector2 zeroPoint)
            {
                CellSize = cellSize;
                Container = container;
                GridNum = gridNum;
                Videos = videos;
                ZeroPoint = zeroPoint;
            }
        }

        [SerializeField, AutoSet]
        private GameObjectsActivator _activatorWhenVideos;
        [SerializeField]
        private CommunicationKind _communicationKind;
        [SerializeField]
        private Transform _containerBig;
        [SerializeField]
        private Transform _containerExtra;
        [SerializeField]
        private Transform _containerFull;
        [SerializeField]
        private TItem _itemPrefab;
        [SerializeField]
        private bool _useLayoutGroup;
        [SerializeField]
        private TItem _visualizerSingle;

        /// <summary>
        /// These are the tiles taken from the pool in the last rebuild. All of them are returned at
        /// the start of the next rebuild.
        /// </summary>
        private readonly List<TItem> _items = new List<TItem>();
        private readonly List<VideoKindInfo> _videoKindInfos = new List<VideoKindInfo>();

        protected virtual void Awake()
        {
            // The prefab object stays inactive so it does not render as a tile of its own.
            _itemPrefab.gameObject.SetActive(false);
        }

        protected virtual void OnEnable()
        {
            CommunicationModel.OnUserVideosChanged += UpdateVisualization;
            UpdateVisualization();
        }

        protected virtual void OnDisable()
        {
            CommunicationModel.OnUserVideosChanged -= UpdateVisualization;
        }

        protected void UpdateVisualization()
        {
            IReadOnlyList<UserVideo> basic = GetVideos(UserVideoKind.Basic);
            IReadOnlyList<UserVideo> screen = GetVideos(UserVideoKind.Screen);

            int total = basic.Count + screen.Count;

            bool hasVideo = total > 0;
            // Exactly one video in total uses the single visualizer instead of the grid.
            bool useSingle = total == 1;

            ReleaseItems();
            UpdateStates(hasVideo, useSingle);
            UpdateInfos(basic, screen);
            UpdateInfos(basic, screen);
            UpdateVisualizers(useSingle);
        }

        protected Transform GetContainer(ContainerKind kind)
        {
            switch (kind)
            {
                case ContainerKind.Big:
                    return _containerBig;
                case ContainerKind.Extra:
                    return _containerExtra;
                case ContainerKind.Full:
                    return _containerFull;
                default:
                    return null;
            }
        }

        protected abstract Vector2 GetContainerSize(ContainerKind kind);

        protected abstract void SetVisualizerPosition(TItem item, Vector2 position);

        protected abstract void SetVisualizerSize(TItem item, Vector2 size);

        private static Vector2 GetAspectRatio(IReadOnlyList<UserVideo> videos)
        {
            // The aspect ratio comes from the first video's texture only, as width by height. With
            // no videos or no texture, it is 1 by 1.
            return videos.Count > 0 && videos[0].Texture != null
                    ? new Vector2(videos[0].Texture.width, videos[0].Texture.height)
                    : Vector2.one;
        }

        private IReadOnlyList<UserVideo> GetVideos(UserVideoKind videoKind)
        {
            return CommunicationModel.GetUserVideos(_communicationKind, videoKind);
        }

        private void UpdateStates(bool hasVideo, bool useSingle)
        {
            _activatorWhenVideos.PerformActivateDeactivate(hasVideo);
            _visualizerSingle.gameObject.SetActive(useSingle);
        }

        private void UpdateInfos(IReadOnlyList<UserVideo> basic, IReadOnlyList<UserVideo> screen)
        {
            // The split containers are used only when both kinds are present. If either list is
            // empty, both kinds go to Full.
            bool useFull = basic.Count == 0 || screen.Count == 0;

            _videoKindInfos.Clear();

            AddInfos(UserVideoKind.Basic, basic, useFull);
            AddInfos(UserVideoKind.Screen, screen, useFull);
        }

        private void AddInfos(UserVideoKind kind, IReadOnlyList<UserVideo> videos, bool useFull)
        {
            ContainerKind containerKind = kind switch
            {
                UserVideoKind.Basic when !useFull => ContainerKind.Extra,
                UserVideoKind.Screen when !useFull => ContainerKind.Big,
                _ => ContainerKind.Full
            };

            Transform container = GetContainer(containerKind);
            Vector2 containerSize = GetContainerSize(containerKind);
            Vector2 aspectRatio = GetAspectRatio(videos);

            // RectUtil picks the column and row counts for this many videos in this container, and
            // the cell size that fits them.
            Vector2Int gridNum = RectUtil.GetGridNum(containerSize, aspectRatio, videos.Count);
            Vector2 cellSize = RectUtil.GetGridCellSize(containerSize, aspectRatio, gridNum);

            // This is the centre of the top-left cell, relative to the container centre. For
            // example, a 2 by 2 grid of 0.5 cells gives x = -0.25 and y = 0.25. In the Extra
            // container, y is instead half of the container height minus the cell height, so with
            // a height of 1 and a 0.25 cell the first row sits at 0.375, against the top edge.
            Vector2 zeroPoint = new Vector2
            {
                x = -0.5f * (gridNum.x - 1) * cellSize.x,
                y = 0.5f * (containerKind == ContainerKind.Extra ? containerSize.y - cellSize.y : (gridNum.y - 1) * cellSize.y)
            };
            VideoKindInfo info = new VideoKindInfo(cellSize, container, gridNum, videos, zeroPoint);

            _videoKindInfos.Add(info);
        }

        private void ReleaseItems()
        {
            // Returns every tile to the pool and empties the list.
            PoolPrefabs.ReleaseAndClear(_items, _itemPrefab, _containerFull);
        }

        private void UpdateVisualizers(bool useSingle)
        {
            foreach (VideoKindInfo info in _videoKindInfos)
            {
                // In single mode, only the record holding exactly one video feeds the single
                // visualizer, and no grid tiles are created.
                if (!useSingle)
                {
                    AddVisualizers(info);
                }
                else if (info.Videos.Count == 1)
                {
                    _visualizerSingle.Set(info.Videos[0]);
                }
            }
        }

        private void AddVisualizers(VideoKindInfo info)
        {
            for (int i = 0; i < info.Videos.Count; i++)
            {
                UserVideo data = info.Videos[i];

                // Videos fill rows from left to right. For example, with 2 columns, index 3 lands
                // in column 1, row 1, so with a zero point of (-0.25, 0.25) and 0.5 cells it sits
                // at (0.25, -0.25).
                int x = i % info.GridNum.x;
                int y = i / info.GridNum.x;

                TItem item = PoolPrefabs.Get(_itemPrefab, info.Container);
                float posX = info.ZeroPoint.x + info.CellSize.x * x;
                float posY = info.ZeroPoint.y - info.CellSize.y * y;
                Vector2 position = new Vector2(posX, posY);

                // With a layout group, the group places the tiles, so position and size are left
                // alone. Size is applied before item.Set, which lets UserVideoVisualizer crop its
                // texture to the new size.
                if (!_useLayoutGroup)
                {
                    SetVisualizerPosition(item, position);
                    SetVisualizerSize(item, info.CellSize);
                }

                item.Set(data);
                _items.Add(item);
            }
        }
    }
}
