/*
 * Runs an abstract avatar customization screen that fills a scroll view with items and saves the
 * chosen customization. Each item is either a pooled preview item or a game object supplied by the
 * subclass. On show it attaches its handlers and resets the avatar's rotation. Back and Next both
 * hide the screen, write the customization bytes into the predefined or wardrobe slot of the local
 * avatar data, and then raise their event. Preview visualizers follow scrolling and main-camera
 * changes. Because they are skipped in the frame the items are rebuilt, Update refreshes them one
 * frame later.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Components;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data.AvatarsAssetsData;

namespace SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews
{
    public abstract class BaseCustomizationSubview : BaseTopSubview
    {
        /// <summary>
        /// Degrees of rotation for a horizontal drag as long as the screen is tall. A drag of half
        /// the screen height adds 360 degrees before the sum goes through ClampEulerAngle180.
        /// </summary>
        private const float RotationDragMultiplier = 720f;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action OnBack = () => { };
        public event Action OnFinish = () => { };
        public event Action OnStart = () => { };
        public event Action<BaseAvatarItemData> OnWantPickColor = _ => { };

        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonRandom;

        [SerializeField] private PreviewItem _previewItemPrefab;

        [SerializeField] private DragHelper _rotationDragHelper;
        [SerializeField] private Slider _rotationSlider;

        [SerializeField] private ScrollRect _scrollRect;

        [SerializeField] private Transform _transformAvatarVisualizer;

        /// <summary>
        /// Objects from GetNonPreview are only deactivated and dropped from this list on recreate,
        /// not destroyed.
        /// </summary>
        private readonly List<GameObject> _nonPreviewItems = new();
        private readonly List<PreviewItem> _previewItems = new();

        /// <summary>
        /// Frame in which RecreateItems last ran. Update uses it to refresh visualizers one frame
        /// later, and UpdatePreviewVisualizers skips that same frame.
        /// </summary>
        private int _lastRecreateFrame;
        /// <summary>
        /// Only written by SelectPreviewItem. The random pick uses it to avoid picking the same
        /// index again.
        /// </summary>
        private int _selectedPreviewIndex;

        /// <summary>
        /// Chooses which byte slot of the local avatar data PrepareCustomization restores from and
        /// SaveAvatarLocal writes to.
        /// </summary>
        protected abstract bool UsePredefined { get; }

        protected override bool UseEscapeForHide => false;

        protected virtual bool UsePreviewItems => true;

        protected virtual PreviewItem.Settings PreviewSettings => PreviewItem.Settings.Default;

        /// <summary>
        /// Looked up from LocalModel on every access, keyed by the avatar data id and the shared
        /// event id.
        /// </summary>
        private static AvatarLocalData AvatarLocal => LocalModel.GetOrInit<AvatarLocalData>(
            DataIds.AvatarLocal, SharedModel.EventId);

        protected abstract BaseAvatarItemData GetAvatarItem(int index);

        protected abstract int GetNumItems();

        protected abstract void HandlePreviewSelected(int index);

        protected abstract void InitPreviewVisualization(AvatarVisualizationData visualization, int index);

        /// <summary>
        /// Handlers are attached before the slider is reset, so the slider's change callback, when
        /// it fires, also turns the visualizer back.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            AddHandlers();

            ResetAvatarRotation();
            UpdateBackButtonState();
            OnStart();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
        }

        /// <summary>
        /// Frame after a rebuild: the refresh that UpdatePreviewVisualizers skipped during the
        /// rebuild frame is done now.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (Time.frameCount == _lastRecreateFrame + 1)
                UpdatePreviewVisualizers();
        }

        /// <summary>
        /// Subclasses that turn UsePreviewItems off must return an object here, because CreateItems
        /// activates the result directly.
        /// </summary>
        protected virtual GameObject GetNonPreview(int index) => null;

        protected virtual void RandomizeNonPreview()
        {
        }

        /// <summary>
        /// Restores the avatar from the slot picked by UsePredefined, then pushes the result to the
        /// visualization.
        /// </summary>
        protected void PrepareCustomization()
        {
            AvatarsModule.RestoreCustomizationByIds(
                UsePredefined ? AvatarLocal.BytesPredefined : AvatarLocal.BytesWardrobe, UsePredefined);
            AvatarsModule.ApplyToVisualization(VisualizationChangeMode.Simple);
        }

        /// <summary>
        /// Returns previews to the pool, hides non-preview objects, records the frame, builds the
        /// new items and scrolls to the top (normalized y of 1).
        /// </summary>
        protected void RecreateItems()
        {
            PoolPrefabs.ReleaseAndClear(_previewItems, _previewItemPrefab, _scrollRect.content);
            GameObjectUtil.SetState(_nonPreviewItems, false);
            _nonPreviewItems.Clear();

            _lastRecreateFrame = Time.frameCount;
            CreateItems();
            ChangeScrollY(1f);
        }

        protected void ResetAvatarRotation()
        {
            _rotationSlider.value = 0f;
        }

        /// <summary>
        /// Eyes, head and nails always allow color picking and predefined avatars never do. Any
        /// other item needs at least one custom colorize kind, so null falls through to false.
        /// </summary>
        private static bool CanPickColor(BaseAvatarItemData data) =>
            data switch
            {
                EyesData => true,
                HeadData => true,
                NailsData => true,
                PredefinedAvatarData => false,
                _ => data is { _customColorizeKinds: { Length: > 0 } }
            };

        private void AddHandlers()
        {
            _buttonBack.onClick.AddListener(BackHandler);
            _buttonNext.onClick.AddListener(NextHandler);
            _buttonRandom.onClick.AddListener(RandomHandler);
            _scrollRect.onValueChanged.AddListener(ScrollHandler);

            _rotationDragHelper.OnDrag += RotationDragHandler;
            _rotationSlider.onValueChanged.AddListener(RotationSliderHandler);

            CamerasModule.OnCameraMatrixChanged += CameraMatrixHandler;
        }

        private void RemoveHandlers()
        {
            _buttonBack.onClick.RemoveListener(BackHandler);
            _buttonNext.onClick.RemoveListener(NextHandler);
            _buttonRandom.onClick.RemoveListener(RandomHandler);
            _scrollRect.onValueChanged.RemoveListener(ScrollHandler);

            _rotationDragHelper.OnDrag -= RotationDragHandler;
            _rotationSlider.onValueChanged.RemoveListener(RotationSliderHandler);

            CamerasModule.OnCameraMatrixChanged -= CameraMatrixHandler;
        }

        private void BackHandler() => BackOrFinish(toFinish: false);

        /// <summary>
        /// Hiding and saving come before the event, so listeners already see the stored bytes.
        /// </summary>
        private void BackOrFinish(bool toFinish)
        {
            Hide();

            SaveAvatarLocal();

            if (toFinish)
                OnFinish();
            else
                OnBack();
        }

        private void SaveAvatarLocal()
        {
            byte[] bytes = AvatarsModule.SerializeCustomizationByIds();
            if (UsePredefined)
                AvatarLocal.BytesPredefined = bytes;
            else
                AvatarLocal.BytesWardrobe = bytes;
            LocalModel.Save(AvatarLocal);
        }

        /// <summary>
        /// Only changes to the main camera move the previews.
        /// </summary>
        private void CameraMatrixHandler(CameraData cameraData)
        {
            if (cameraData._cameraKind == CameraKind.Main)
                UpdatePreviewVisualizers(cameraData);
        }

        /// <summary>
        /// Sets only the vertical position; the horizontal one becomes 0.
        /// </summary>
        private void ChangeScrollY(float y)
        {
            y = Mathf.Clamp01(y);
            _scrollRect.normalizedPosition = y * Vector2.up;
        }

        private void ColorHandler(int index) => OnWantPickColor(GetAvatarItem(index));

        /// <summary>
        /// The color callback is passed only for items that CanPickColor accepts, so other previews
        /// get null.
        /// </summary>
        private void CreateItems()
        {
            int numItems = GetNumItems();

            for (int i = 0; i < numItems; i++)
            {
                if (UsePreviewItems)
                {
                    PreviewItem item = PoolPrefabs.Get(_previewItemPrefab, _scrollRect.content, true);
                    item.Init(i, PreviewSettings, HandlePreviewSelected,
                        CanPickColor(GetAvatarItem(i)) ? ColorHandler : null);
                    InitPreviewVisualization(item.AvatarVisualization, i);
                    _previewItems.Add(item);
                }
                else
                {
                    GameObject item = GetNonPreview(i);
                    item.SetActive(true);
                    _nonPreviewItems.Add(item);
                }
            }
        }

        /// <summary>
        /// The first four items stay at the top, and later ones move one step per pair. With 10
        /// items the step is 1/3, so index 7 gives ceil(4/2)=2 and 1-2/3≈0.33. Index 0 gives a
        /// negative product that clamps to 0, so the result is 1.
        /// </summary>
        private float GetItemScrollY(int index) => 1f - Mathf.Clamp01(GetScrollStepY() * Mathf.Ceil((index - 3) / 2f));

        /// <summary>
        /// Step per pair of items beyond the first four: 10 items give 1/ceil(3)=1/3. With four or
        /// fewer items the step is 0, so every item scrolls to the top.
        /// </summary>
        private float GetScrollStepY()
        {
            int numItems = GetNumItems();
            return numItems > 4 ? 1f / Mathf.Ceil((numItems - 4) / 2f) : 0f;
        }

        private void NextHandler() => BackOrFinish(toFinish: true);

        private void RandomHandler()
        {
            if (UsePreviewItems)
                SelectRandomPreviewItem();
            else
                RandomizeNonPreview();
        }

        /// <summary>
        /// Dividing by screen height keeps the rotation for a given drag fraction the same at any
        /// resolution.
        /// </summary>
        private void RotationDragHandler(PointerEventData eventData, Vector2 l, Vector2 __)
        {
            float delta = RotationDragMultiplier * eventData.delta.x / Screen.height;
            _rotationSlider.value = MathUtil.ClampEulerAngle180(_rotationSlider.value + delta);
        }

        /// <summary>
        /// Slider value in degrees becomes a rotation around the negative Y axis.
        /// </summary>
        private void RotationSliderHandler(float value) => _transformAvatarVisualizer.localEulerAngles = value * Vector3.down;

        private void SelectPreviewItem(int index)
        {
            _selectedPreviewIndex = index;
            _previewItems[index].Select();
            ChangeScrollY(GetItemScrollY(index));
        }

        private void SelectRandomPreviewItem()
        {
            int numItems = GetNumItems();
            // Range(1, n) for ints yields 1..n-1, so with more than one item the offset never
            // lands on the current index. For example, with 5 items, selected 3 and offset 4:
            // (4+3)%5=2.
            int randomIndex = (UnityEngine.Random.Range(1, numItems) + _selectedPreviewIndex) % numItems;
            SelectPreviewItem(randomIndex);
        }

        private void ScrollHandler(Vector2 _) => UpdatePreviewVisualizers();

        /// <summary>
        /// Back is shown only after the customizer has been entered more than once, or when draft
        /// avatars exist.
        /// </summary>
        private void UpdateBackButtonState() =>
            _buttonBack.gameObject.SetActive(AvatarsModule.NumCustomizerModeEntered > 1 ||
                                             AvatarsModule.AreDraftAvatarsAvailable);

        /// <summary>
        /// Needs at least one preview item and available main-camera data.
        /// </summary>
        private void UpdatePreviewVisualizers()
        {
            if (_previewItems.Count > 0 && CamerasModule.TryGetCameraData(CameraKind.Main, out CameraData cameraData))
                UpdatePreviewVisualizers(cameraData);
        }

        private void UpdatePreviewVisualizers(CameraData cameraData)
        {
            // We should prevent update after recreated items within the frame for smooth animation.
            if (Time.frameCount != _lastRecreateFrame)
            {
                // Camera transform position, forward and right vectors are passed unchanged to
                // every preview item.
                Camera camera = cameraData._camera;
                Vector3 clipSpacePosition = cameraData._transform.position;
                Vector3 forward = cameraData._transform.forward;
                Vector3 right = cameraData._transform.right;

                foreach (PreviewItem item in _previewItems)
                    item.UpdateVisualizer(camera, clipSpacePosition, forward, right);
            }
        }
    }
}
