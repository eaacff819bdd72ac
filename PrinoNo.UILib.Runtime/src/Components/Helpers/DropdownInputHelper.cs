/*
 * Keeps a full list of dropdown options and shows only those whose text contains the search
 * field's text, ignoring case. Changing the options or the search text refilters the dropdown and
 * then rechecks the selection. Value, ValueOption and ValueText change, and OnValueChanged fires,
 * only when the selected option object differs from the last one. The listeners on both controls
 * exist only while the component is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    public class DropdownInputHelper : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown _dropdown;
        [SerializeField] private TMP_InputField _inputSearch;

        public int Value { get; private set; }
        public TMP_Dropdown.OptionData? ValueOption { get; private set; }
        public string ValueText { get; private set; } = string.Empty;

        public event Action OnValueChanged = () => { };

        private readonly List<TMP_Dropdown.OptionData> _optionsAll = new();

        public void ChangeOptions(IEnumerable<string> texts, bool resetSearch = true)
        {
            var options = texts.Select(UIUtil.GetDropdownOption);
            ChangeOptions(options, resetSearch);
        }

        public void ChangeOptions(IEnumerable<TMP_Dropdown.OptionData> options, bool resetSearch = true)
        {
            _optionsAll.ReplaceWith(options);

            if (resetSearch)
            {
                // SetTextWithoutNotify keeps the search handler from running a second refilter,
                // since UpdateDropdownOptions runs below anyway.
                _inputSearch.SetTextWithoutNotify(string.Empty);
                _inputSearch.caretPosition = 0; //update placeholders
            }

            UpdateDropdownOptions();
        }

        private void OnEnable()
        {
            _dropdown.onValueChanged.AddListener(DropdownHandler);
            _inputSearch.onValueChanged.AddListener(InputSearchHandler);
        }

        private void OnDisable()
        {
            _dropdown.onValueChanged.RemoveListener(DropdownHandler);
            _inputSearch.onValueChanged.RemoveListener(InputSearchHandler);
        }

        private void UpdateDropdownOptions()
        {
            var options = _optionsAll.Where(IsSearchSuitable);
            UIUtil.SetDropdownOptions(_dropdown, options);
            UpdateValue();
        }

        private bool IsSearchSuitable(TMP_Dropdown.OptionData option)
        {
            var search = _inputSearch.text;
            // An empty search keeps every option; otherwise "ab" matches both "Cab" and "ABC".
            return search.Length == 0 || option.text.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void UpdateValue()
        {
            var valueOption = UIUtil.GetDropdownValueOption(_dropdown);

            // The check is by reference, so if the same option object stays selected after a
            // refilter, nothing is raised.
            if (ReferenceEquals(ValueOption, valueOption))
            {
                return;
            }

            ValueOption = valueOption;
            // Value is the index in the full unfiltered list, not in the visible dropdown, and is
            // -1 when the option is not found there.
            Value = _optionsAll.IndexOf(ValueOption);
            ValueText = ValueOption?.text ?? string.Empty;
            ActionsUtil.SafeInvoke(OnValueChanged);
        }

        private void DropdownHandler(int value)
        {
            UpdateValue();
        }

        private void InputSearchHandler(string value)
        {
            UpdateDropdownOptions();
        }
    }
}
