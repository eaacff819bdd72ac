/*
 * Drives one selectable avatar preview tile. Init sets the tile's index, framing settings and
 * callbacks, and the toggle reports selection and reveals a color button. UpdateVisualizer, called
 * from outside with camera data, borrows a pooled AvatarVisualizer only while the tile's rect lies
 * within the screen height, and poses it from the camera's frustum corners. The visualizer is
 * built from AvatarVisualization once, when taken from the pool, and goes back to the pool when
 * the tile leaves the screen or is disabled.
 */
using System;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
namespace SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Components
{
    public class PreviewItem : MonoBehaviour
    {
        /// <summary>
        /// One buffer is shared by every instance and rewritten by each call: UpdateVisualizer
        /// fills it with the rect's corners, then UpdateVisualizerPose overwrites it with frustum
        /// corners.
        /// </summary>
        private static readonly Vector3[] WorldCorners = new Vector3[4];
        [SerializeField]
        private Button _buttonColor;
        [SerializeField]
        private GameObject _gameObjectOverlay;
        [SerializeField]
        private RectTransform _rectTransform;
        [SerializeField]
        private Toggle _toggle;
        private Action<int> _onColorHandler;
        private Action<int> _onSelectedHandler;
        private AvatarVisualizer _avatarVisualizer;
        private int _index;
        private Settings _settings;
        public AvatarVisualizationData AvatarVisualization { get; } = new AvatarVisualizationData();

        /// <summary>
        /// The tile starts unselected with the color button hidden; allowSwitchOff lets the whole
        /// toggle group have nothing selected.
        /// </summary>
        public void Init(int index, Settings settings, Action<int> onSelected, Action<int> onColor = null)
        {
            _index = index;
            _settings = settings;
            _onColorHandler = onColor;
            _onSelectedHandler = onSelected;
            _buttonColor.gameObject.SetActive(value: false);
            _gameObjectOverlay.SetActive(settings.UseOverlay);
            _toggle.isOn = false;
            _toggle.group.allowSwitchOff = true;
        }

        /// <summary>
        /// Fires ToggleHandler through onValueChanged only while the tile is enabled, and only if
        /// the toggle was off.
        /// </summary>
        public void Select()
        {
            _toggle.isOn = true;
        }

        public void UpdateVisualizer(Camera cam, Vector3 camPosition, Vector3 camForward, Vector3 camRight)
        {
            _rectTransform.GetWorldCorners(WorldCorners);
            // Corner 0 is the rect's bottom-left and corner 1 its top-left. With a screen height
            // of 1080, a rect whose bottom is at y 1100 releases the visualizer, as does one whose
            // top is below 0; horizontal position is not checked.
            if (WorldCorners[0].y > Screen.height || WorldCorners[1].y < 0f)
            {
                ReleaseVisualizerIfExist();
                return;
            }
            CreateVisualizerIfNotYet();
            UpdateVisualizerPose(cam, camPosition, camForward, camRight);
        }

        private void OnEnable()
        {
            _buttonColor.onClick.AddListener(ColorHandler);
            _toggle.onValueChanged.AddListener(ToggleHandler);
        }

        private void OnDisable()
        {
            _buttonColor.onClick.RemoveListener(ColorHandler);
            _toggle.onValueChanged.RemoveListener(ToggleHandler);
            ReleaseVisualizerIfExist();
        }

        private void ColorHandler()
        {
            _onColorHandler?.Invoke(_index);
        }

        private void CreateVisualizerIfNotYet()
        {
            if (_avatarVisualizer == null)
            {
                // Its _transform field is set here because UpdateVisualizerPose writes through it;
                // both LOD bounds are pinned to Lod0.
                _avatarVisualizer = PoolPrefabs.Get<AvatarVisualizer>();
                _avatarVisualizer._transform = _avatarVisualizer.transform;
                _avatarVisualizer.UpdateLodMinMax(AvatarLodState.Lod0, AvatarLodState.Lod0);
                // This runs only at creation, so changes to AvatarVisualization reach the preview
                // only after the visualizer is released and taken again.
                _avatarVisualizer.UpdateVisualization(AvatarVisualization, AvatarsModule.AssetsProvider);
            }
        }

        private void ReleaseVisualizerIfExist()
        {
            if (_avatarVisualizer != null)
            {
                PoolPrefabs.Release(_avatarVisualizer);
                // Cleared after release so the next visible call takes a fresh instance.
                _avatarVisualizer = null;
            }
        }

        private void ToggleHandler(bool state)
        {
            _buttonColor.gameObject.SetActive(state && _onColorHandler != null);
            if (state)
            {
                // This is called without a null check, so Init needs a non-null onSelected before
                // the toggle can turn on.
                _onSelectedHandler(_index);
            }
        }

        /// <summary>
        /// Treats corners 0 and 3 as the frame's bottom edge and corners 1 and 2 as its top.
        /// BottomWeight blends between them: 0.5 gives the middle, and values above 1 extrapolate
        /// below the bottom, so Head's 2.75 gives bottom plus 1.75 times (bottom minus top).
        /// </summary>
        private void UpdateVisualizerPose(Camera cam, Vector3 camPosition, Vector3 camForward, Vector3 camRight)
        {
            CamerasModule.CalculateWorldCorners(cam, _settings.DistanceFromCamera, WorldCorners);
            Vector3 bottomCenter = (WorldCorners[0] + WorldCorners[3]) / 2f;
            Vector3 topCenter = (WorldCorners[1] + WorldCorners[2]) / 2f;
            Vector3 upDirection = topCenter - bottomCenter;
            Vector3 position = bottomCenter * _settings.BottomWeight + topCenter * (1f - _settings.BottomWeight);
            Vector3 toCamera = camPosition - position;
            // Summing the projections onto camForward and camRight drops the camera-up part of
            // toCamera, so the model turns to face the camera while upDirection keeps it upright;
            // Euler then adds the preset's turn or tilt.
            Quaternion rotation = Quaternion.LookRotation(Vector3.Project(toCamera, camForward) + Vector3.Project(toCamera, camRight), upDirection) * Quaternion.Euler(_settings.Euler);
            _avatarVisualizer._transform.localPosition = position + _settings.Offset;
            _avatarVisualizer._transform.localRotation = rotation;
        }

        /// <summary>
        /// Read-only framing presets: DistanceFromCamera goes to CalculateWorldCorners,
        /// BottomWeight places the pivot, Euler and Offset adjust the result, and Init reads
        /// UseOverlay.
        /// </summary>
        public class Settings
        {
            public float BottomWeight { get; private set; }
            public float DistanceFromCamera { get; private set; }
            public Vector3 Euler { get; private set; }
            public Vector3 Offset { get; private set; }
            public bool UseOverlay { get; private set; }
            public static readonly Settings Bottom = new Settings
            {
                BottomWeight = 0.92f,
                DistanceFromCamera = 4f,
                Euler = Vector3.up * 30f,
                Offset = Vector3.zero,
                UseOverlay = false
            };
            public static readonly Settings Default = new Settings
            {
                BottomWeight = 0.93f,
                DistanceFromCamera = 6.33f,
                Euler = Vector3.up * 30f,
                Offset = Vector3.zero,
                UseOverlay = false
            };
            public static readonly Settings Eyes = new Settings
            {
                BottomWeight = 0.5f,
                DistanceFromCamera = 4f,
                Euler = Vector3.up * 0f,
                Offset = Vector3.zero,
                UseOverlay = false
            };
            /// <summary>
            /// The only preset with UseOverlay true, and the one that extrapolates furthest below
            /// the frame's bottom edge.
            /// </summary>
            public static readonly Settings Head = new Settings
            {
                BottomWeight = 2.75f,
                DistanceFromCamera = 2f,
                Euler = Vector3.up * 15f,
                Offset = Vector3.zero,
                UseOverlay = true
            };
            public static readonly Settings Nails = new Settings
            {
                BottomWeight = 0.5f,
                DistanceFromCamera = 4f,
                Euler = Vector3.up * 0f,
                Offset = Vector3.zero,
                UseOverlay = false
            };
            /// <summary>
            /// The only preset with a nonzero Offset, which shifts the pose 0.1 along x.
            /// </summary>
            public static readonly Settings Shoes = new Settings
            {
                BottomWeight = 0.77f,
                DistanceFromCamera = 2.75f,
                Euler = Vector3.right * 30f,
                Offset = new Vector3(0.1f, 0f, 0f),
                UseOverlay = false
            };
            public static readonly Settings Suit = new Settings
            {
                BottomWeight = 0.97f,
                DistanceFromCamera = 5.3f,
                Euler = Vector3.right * 20f,
                Offset = Vector3.zero,
                UseOverlay = false
            };
            public static readonly Settings Top = new Settings
            {
                BottomWeight = 1.2f,
                DistanceFromCamera = 4.3f,
                Euler = Vector3.right * 20f,
                Offset = Vector3.zero,
                UseOverlay = false
            };
        }
    }
}
