/*
 * Ties one slider to one avatar blend-shape byte. Enabling sets the slider range from that shape's
 * min and max constants and shows the stored value; moving the slider writes the value back into
 * AvatarsModule.BlendShapes and reapplies the visualization; any visualization change resyncs the
 * slider.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;
using UnityEngine.UI;
namespace SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Components
{
    public class BlendShapeItem : MonoBehaviour
    {
        [SerializeField]
        private BlendShapesKind _blendShapesKind;
        [SerializeField]
        private Slider _slider;
        [SerializeField]
        private bool _useReverse;
        /// <summary>
        /// The enum value itself indexes BlendShapes and both the min and max tables.
        /// </summary>
        private int BlendShapeIndex => (int)_blendShapesKind;
        public BlendShapesKind GetBlendShapesKind()
        {
            return _blendShapesKind;
        }
        private void OnEnable()
        {
            _slider.maxValue = AvatarsConstants.MaxBlendShape[BlendShapeIndex];
            _slider.minValue = AvatarsConstants.MinBlendShape[BlendShapeIndex];
            _slider.wholeNumbers = true;
            _slider.onValueChanged.AddListener(SliderHandler);
            AvatarsModule.OnVisualizationChanged += VisualizationChangedHandler;
            SetCurrentValue();
        }
        private void OnDisable()
        {
            _slider.onValueChanged.RemoveListener(SliderHandler);
            AvatarsModule.OnVisualizationChanged -= VisualizationChangedHandler;
        }
        /// <summary>
        /// Mirrors the value inside the range: with min 0 and max 100, 30 becomes 70 and 70 becomes
        /// 30, so applying it on read and again on write undoes itself.
        /// </summary>
        private float ReverseValue(float value)
        {
            return _slider.minValue + _slider.maxValue - value;
        }
        private void SetCurrentValue()
        {
            byte blendShape = AvatarsModule.BlendShapes[BlendShapeIndex];
            blendShape = (byte)(_useReverse ? ReverseValue(blendShape) : blendShape);
            // Sets the value without notifying, so showing the stored value does not call
            // SliderHandler and write it back.
            _slider.SetValueWithoutNotify(blendShape);
        }
        private void SliderHandler(float value)
        {
            AvatarsModule.BlendShapes[BlendShapeIndex] = (byte)(_useReverse ? ReverseValue(value) : value);
            AvatarsModule.ApplyToVisualization(VisualizationChangeMode.Simple);
        }
        private void VisualizationChangedHandler(VisualizationChangeMode mode)
        {
            SetCurrentValue();
        }
    }
}
