/*
 * Shows a popup HSV color picker for one avatar item and applies every change to the avatar at
 * once. Show stores the item, sets up one toggle per colorize kind, and selects index 0. For each
 * index the default color and its HSV offset ranges give an allowed hue arc and saturation/value
 * bounds. Dragging the hue ring or the saturation/value area edits the HSV color. Each edit is
 * clamped, converted to RGB, shown on the graphics and sent to AvatarsModule. The Done button only
 * hides the popup.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Constants;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Graphics;
using PrinoNo.UILib.Runtime.Components.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data.AvatarsAssetsData;

namespace SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews
{
    public class ColorPickerSubview : BasePopupSubview
    {
        /// <summary>
        /// Squared distance from the drag area's center below which hue drags are ignored. 0.1 is a
        /// radius of about 0.32 in normalized units.
        /// </summary>
        private const float MinHueFromCenterSqr = 0.1f;

        [SerializeField] private Button _buttonDone;

        [SerializeField] private DragHelper _dragHelperHue;
        [SerializeField] private DragHelper _dragHelperSaturationValue;

        [SerializeField] private Graphic _graphicColor;
        [SerializeField] private Graphic _graphicResult;
        [SerializeField] private Graphic _graphicSaturation;
        [SerializeField] private Graphic _graphicValue;
        [SerializeField] private CircleRingGraphic _ringHue;

        [SerializeField] private List<Toggle> _toggles;

        [SerializeField] private Transform _transformHueRotation;
        [SerializeField] private Transform _transformSaturationValueHandle;

        /// <summary>
        /// Current applied RGB color. _colorInstant holds the slot's default color, which supplies
        /// the alpha and the center of the ranges.
        /// </summary>
        private Color _color;
        private int _colorIndex;
        private ColorizeKind _colorizeKind;

        private Color _colorInstant;

        /// <summary>
        /// x is hue, y is saturation and z is value, all 0..1. The range vectors are offsets from
        /// the default color's HSV.
        /// </summary>
        private Vector3 _hsvColor;
        private Vector3 _hsvMaxRange;
        private Vector3 _hsvMinRange;

        /// <summary>
        /// Width of the allowed hue arc in degrees. _hueAngleStart is where that arc begins.
        /// </summary>
        private float _hueAngleFill;

        private float _hueAngleStart;
        private BaseAvatarItemData _item;

        /// <summary>
        /// x bounds saturation and y bounds value.
        /// </summary>
        private Vector2 _svMax;
        private Vector2 _svMin;

        /// <summary>
        /// _item must be set first, because PrepareToggles and ChangeColorIndex both read it.
        /// </summary>
        public void Show(BaseAvatarItemData item)
        {
            _item = item;

            PrepareToggles();
            ChangeColorIndex(0);
            Show();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
        }

        private void AddHandlers()
        {
            _buttonDone.onClick.AddListener(Hide);

            _dragHelperHue.OnDrag += DragHueHandler;
            _dragHelperSaturationValue.OnDrag += DragSaturationValueHandler;

            foreach (Toggle toggle in _toggles)
                toggle.onValueChanged.AddListener(ToggleHandler);
        }

        /// <summary>
        /// Kinds ordered after Nails are treated as special colors keyed by kind. The rest are
        /// stored as the item's custom color at _colorIndex.
        /// </summary>
        private void ApplyColorToAvatar()
        {
            if (_colorizeKind > ColorizeKind.Nails)
                AvatarsModule.ChangeSpecialColor(_colorizeKind, _color);
            else
                AvatarsModule.ChangeCustomColor(_item, _colorIndex, _color);

            AvatarsModule.ApplyToVisualization(VisualizationChangeMode.Simple);
        }

        private void ApplyColorToGraphics()
        {
            // Handle position inside the bounds: with saturation bounds 0.2..0.8 and saturation
            // 0.5, x is 0.5.
            Vector2 normalized = new()
            {
                x = Mathf.InverseLerp(_svMin.x, _svMax.x, _hsvColor.y),
                y = Mathf.InverseLerp(_svMin.y, _svMax.y, _hsvColor.z)
            };

            _graphicResult.color = _color;
            // The swatch shows the current hue at the largest allowed saturation and value.
            _graphicColor.color = Color.HSVToRGB(_hsvColor.x, _svMax.x, _svMax.y);

            _transformHueRotation.localEulerAngles = _hsvColor.x * 360f * Vector3.back;
            _transformSaturationValueHandle.localPosition = _dragHelperSaturationValue.GetLocal(normalized);
        }

        /// <summary>
        /// Clamping comes first so that the RGB color, the graphics and the avatar all get a color
        /// inside the bounds.
        /// </summary>
        private void ApplyHsvColor()
        {
            ClampHsvColor();
            RecalculateColor();
            ApplyColorToGraphics();
            ApplyColorToAvatar();
        }

        private void ApplyMinMaxToGraphics()
        {
            // Overlays fade as the lower bound rises: a minimum saturation of 0.5 gives alpha
            // 1-0.25=0.75.
            _graphicSaturation.color = new Color(1f, 1f, 1f, 1f - _svMin.x * _svMin.x);
            _graphicValue.color = new Color(0, 0, 0, 1f - _svMin.y * _svMin.y);

            _ringHue.AngleFill = _hueAngleFill;
            _ringHue.AngleStart = _hueAngleStart;
        }

        /// <summary>
        /// Bounds are rebuilt before ApplyHsvColor, so the stored color is clamped to the new slot
        /// and applied to the avatar right away.
        /// </summary>
        private void ChangeColorIndex(int index)
        {
            ChangeValues(index);
            RecalculateMinMax();

            ApplyMinMaxToGraphics();
            ApplyHsvColor();
        }

        private void ChangeValues(int colorIndex)
        {
            _colorIndex = colorIndex;
            // Eyes, head and nails map to fixed kinds. Other items read the kind for this index
            // from their own array.
            _colorizeKind = _item switch
            {
                EyesData => ColorizeKind.Eyes,
                HeadData => ColorizeKind.Skin,
                NailsData => ColorizeKind.Nails,
                _ => _item._customColorizeKinds[colorIndex]
            };

            if (_colorizeKind <= ColorizeKind.Nails)
            {
                _colorInstant = _item._customDefaultColors[colorIndex];
                _color = AvatarsModule.GetCustomColor(_item, _colorIndex);
                _hsvMaxRange = _item._customHsvMaxRanges[colorIndex];
                _hsvMinRange = _item._customHsvMinRanges[colorIndex];
            }
            else
            {
                // Special kinds take their default and ranges from the first entry of the first
                // coloring, whatever the index.
                _colorInstant = _item._colorings[0]._defaultColors[0];
                _color = AvatarsModule.GetSpecialColor(_colorizeKind, _colorInstant);
                _hsvMaxRange = _item._colorings[0]._hsvMaxRanges[0];
                _hsvMinRange = _item._colorings[0]._hsvMinRanges[0];
            }

            _hsvColor = ColorUtil.RgbToHsv(_color);
        }

        private void ClampHsvColor()
        {
            float hueAngleEnd = _hueAngleStart + _hueAngleFill;
            // Hue is clamped to the arc in degrees. The arc end can pass 360, for example
            // 306..378.
            float hueAngle = MathUtil.ClampEulerAngle0360(_hsvColor.x * 360f, _hueAngleStart, hueAngleEnd);
            _hsvColor.x = hueAngle / 360f;

            _hsvColor.y = Mathf.Clamp(_hsvColor.y, _svMin.x, _svMax.x);
            _hsvColor.z = Mathf.Clamp(_hsvColor.z, _svMin.y, _svMax.y);
        }

        private void DragHueHandler(PointerEventData eventData, Vector2 _, Vector2 normalized)
        {
            RecalculateColorHue(normalized);
            ApplyHsvColor();
        }

        private void DragSaturationValueHandler(PointerEventData eventData, Vector2 l, Vector2 normalized)
        {
            RecalculateColorSaturationValue(normalized);
            ApplyHsvColor();
        }

        private void RecalculateColor()
        {
            _color = Color.HSVToRGB(_hsvColor.x, _hsvColor.y, _hsvColor.z);
            // Alpha comes from the default color, since the HSV conversion gives only the color
            // channels.
            _color.a = _colorInstant.a;
        }

        private void RecalculateColorHue(Vector2 normalized)
        {
            // Hue is the clockwise angle of the drag around the center, divided by 360. Points too
            // close to the center keep the old hue.
            if ((normalized - CoreLibValues.Half2).sqrMagnitude >= MinHueFromCenterSqr)
                _hsvColor.x = MathUtil.GetClockwiseEuler0360(normalized - CoreLibValues.Half2) / 360f;
        }

        private void RecalculateColorSaturationValue(Vector2 normalized)
        {
            // Lerp maps the normalized drag directly into the saturation and value bounds.
            _hsvColor.y = Mathf.Lerp(_svMin.x, _svMax.x, normalized.x);
            _hsvColor.z = Mathf.Lerp(_svMin.y, _svMax.y, normalized.y);
        }

        private void RecalculateMinMax()
        {
            Vector3 colorHsv = ColorUtil.RgbToHsv(_colorInstant);

            // Worked example: default hue 0.95 with offsets -0.1..0.1 gives start
            // (0.95-0.1+1)%1=0.85, which is 306 degrees. The fill is 0.2*360=72 degrees.
            _hueAngleStart = (colorHsv.x + _hsvMinRange.x + 1f) % 1f * 360f;
            _hueAngleFill = Mathf.Clamp01(_hsvMaxRange.x - _hsvMinRange.x) * 360f;

            // Example: default saturation 0.6 with offsets -0.4..0.3 gives bounds 0.2..0.9,
            // clamped to 0..1.
            _svMax.x = Mathf.Clamp01(colorHsv.y + _hsvMaxRange.y);
            _svMax.y = Mathf.Clamp01(colorHsv.z + _hsvMaxRange.z);
            _svMin.x = Mathf.Clamp01(colorHsv.y + _hsvMinRange.y);
            _svMin.y = Mathf.Clamp01(colorHsv.z + _hsvMinRange.z);
        }

        private void RemoveHandlers()
        {
            _buttonDone.onClick.RemoveListener(Hide);

            _dragHelperHue.OnDrag -= DragHueHandler;
            _dragHelperSaturationValue.OnDrag -= DragSaturationValueHandler;

            foreach (Toggle toggle in _toggles)
                toggle.onValueChanged.RemoveListener(ToggleHandler);
        }

        private void PrepareToggles()
        {
            // Eyes, head and nails have one color; other items have one per custom colorize kind.
            int numKinds = _item switch
            {
                EyesData or HeadData or NailsData => 1,
                _ => _item._customColorizeKinds.Length
            };

            for (int i = 0; i < _toggles.Count; i++)
            {
                _toggles[i].isOn = i == 0;
                // The first toggle is turned on, and toggles are shown only when there is more
                // than one kind, hiding those past the count.
                _toggles[i].gameObject.SetActive(numKinds > 1 && i < numKinds);
            }
        }

        private void ToggleHandler(bool state)
        {
            // Each change fires for the toggle turning off and the one turning on. Only the "on"
            // call acts, using the index of the first toggle that is on.
            if (state)
                ChangeColorIndex(_toggles.FindIndex(PredicateToggle));
        }

        /// <summary>
        /// Shared predicate for FindIndex that matches the toggle that is on.
        /// </summary>
        private static readonly System.Predicate<Toggle> PredicateToggle = t => t.isOn;
    }
}
