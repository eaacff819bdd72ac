/*
 * Drives one answer row of a poll question. It shows a button, an input, a single-choice toggle or
 * a multi-choice toggle according to the question's AnswerKind, and tracks in IsOn whether the
 * answer is selected. Init configures and resets the row, and Awake wires all four controls once.
 * Every user change updates IsOn and then calls the callback given to Init. SetValues restores a
 * stored state without firing that callback.
 */
using System;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common
{
    public class AnswerItem : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_InputField _input;
        [SerializeField] private BaseTextLocalizer _placeholder;
        [SerializeField] private BaseTextLocalizer _text;
        [SerializeField] private Toggle _toggleMany;
        [SerializeField] private Toggle _toggleOne;

        /// <summary>
        /// The no-op default keeps control events raised before Init from hitting a null delegate.
        /// </summary>
        private Action _onChanged = () => { };

        private AnswerKind _answersKind;
        private Toggle _toggle;

        private bool _useInput;
        private bool _useToggleMany;
        private bool _useToggleOne;

        public string InputValue => _input.text;
        public bool IsOn { get; private set; }

        public void Init(AnswerData answer, QuestionData question, Action onChanged)
        {
            _onChanged = onChanged;
            _answersKind = question._answersKind;
            _useInput = _answersKind == AnswerKind.Input;
            _useToggleMany = _answersKind == AnswerKind.TogglesMany || _answersKind == AnswerKind.TogglesManyAndInput;
            _useToggleOne = _answersKind == AnswerKind.ToggleOne || _answersKind == AnswerKind.ToggleOneAndInput;
            // This holds the toggle in use, or null for the Button and Input kinds; the handlers
            // and SetValues skip toggle work when it is null.
            _toggle = _useToggleMany ? _toggleMany : _useToggleOne ? _toggleOne : null;

            // In the mixed kinds only the question's last answer carries an input, and the other
            // answers are toggles only.
            if (_answersKind == AnswerKind.ToggleOneAndInput || _answersKind == AnswerKind.TogglesManyAndInput)
            {
                _useInput = question._answers.GetLastOrNull() == answer;
            }

            // The resets use the WithoutNotify setters, so preparing the row does not trigger the
            // handlers or the callback.
            _input.SetTextWithoutNotify(string.Empty);
            _placeholder.ChangeId(answer._textId);
            _text.ChangeId(answer._textId);
            _toggleMany.SetIsOnWithoutNotify(false);
            _toggleOne.SetIsOnWithoutNotify(false);
            _button.gameObject.SetActive(_answersKind == AnswerKind.Button);
            _input.gameObject.SetActive(_useInput);
            _toggleMany.gameObject.SetActive(_useToggleMany);
            _toggleOne.gameObject.SetActive(_useToggleOne);
            IsOn = false;
        }

        public void SetValues(bool isOn, string inputValue = "")
        {
            IsOn = isOn;

            if (_toggle != null)
            {
                _toggle.SetIsOnWithoutNotify(isOn);
            }

            if (_useInput)
            {
                // Switching off clears the input text; switching on writes inputValue, which
                // defaults to empty.
                _input.SetTextWithoutNotify(isOn ? inputValue : string.Empty);
            }
        }

        private void Awake()
        {
            _button.onClick.AddListener(ButtonHandler);
            _input.onValueChanged.AddListener(InputHandler);
            _toggleMany.onValueChanged.AddListener(ToggleHandler);
            _toggleOne.onValueChanged.AddListener(ToggleHandler);
        }

        private void ButtonHandler()
        {
            // A button press only ever sets IsOn; just Init or SetValues turn it back off.
            IsOn = true;
            _onChanged();
        }

        private void InputHandler(string value)
        {
            // Any non-empty text counts as selected, and a null value compares as false.
            IsOn = value?.Length > 0;

            if (_toggle != null)
            {
                // Typing switches a toggle on, but clearing the text never switches it off, even
                // though IsOn becomes false.
                _toggle.SetIsOnWithoutNotify(_toggle.isOn || IsOn);
            }

            _onChanged();
        }

        private void ToggleHandler(bool value)
        {
            IsOn = value;
            _onChanged();
        }
    }
}
