/*
 * Shows a slider's value in a text field through a composite format string. It updates once on
 * enable to match the current value and then on every value change while enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    [AddComponentMenu("PrinoNo/" + nameof(SliderTextHelper))]
    public class SliderTextHelper : MonoBehaviour
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private TMP_Text _text;

        /// <summary>
        /// The default shows one decimal place, so 3.14159 appears as 3.1.
        /// </summary>
        [SerializeField] private string _textFormat = "{0:F1}";

        private void OnEnable()
        {
            AddHandlers();
            UpdateText(_slider.value);
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        private void AddHandlers()
        {
            _slider.onValueChanged.AddListener(UpdateText);
        }

        private void RemoveHandlers()
        {
            _slider.onValueChanged.RemoveListener(UpdateText);
        }

        private void UpdateText(float value)
        {
            _text.text = string.Format(_textFormat, value);
        }
    }
}
