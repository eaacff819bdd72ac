/*
 * Checks UIUtil's dropdown helpers and DropdownInputHelper on a TMP_Dropdown: replacing options
 * and selecting by text, empty text when there are no options, and search filtering that keeps
 * indices from the full list.
 */
using Game.Tests.CoreLib;
using PrinoNo.UILib.Runtime.Components.Helpers;
using PrinoNo.UILib.Runtime.Model.Utils;
using TMPro;
using Xunit;

namespace Game.Tests.UILib
{
    public class DropdownTests : EngineTest
    {
        private readonly TMP_Dropdown _dropdown;

        public DropdownTests() => _dropdown = NewObject("Dropdown").AddComponent<TMP_Dropdown>();

        [Theory]
        [InlineData("Beta", 1)]
        [InlineData("Missing", 0)]
        public void SetDropdownOptions_SelectsTheGivenTextOrTheFirstOption(string value, int expected)
        {
            // This stale option must be dropped by the replacement.
            _dropdown.options.Add(new TMP_Dropdown.OptionData("Old"));

            UIUtil.SetDropdownOptions(_dropdown, new[] { "Alpha", "Beta", "Gamma" }, value);

            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, _dropdown.options.ConvertAll(o => o.text));
            Assert.Equal(expected, _dropdown.value);
            // The option found by its text and the one for the current value must be the same
            // object.
            Assert.Same(UIUtil.GetDropdownOption(_dropdown.options[expected].text), UIUtil.GetDropdownValueOption(_dropdown));
        }

        [Fact]
        public void DropdownValueText_IsEmptyWhenThereIsNoOption()
        {
            Assert.Equal(string.Empty, UIUtil.GetDropdownValueText(_dropdown));
        }

        [Fact]
        public void DropdownInputHelper_FiltersBySearch_AndKeepsTheIndexInTheFullList()
        {
            var go = NewObject("Search", null, false);
            var input = go.AddComponent<TMP_InputField>();
            // Wired while inactive so both fields are set before the helper is activated.
            var helper = go.AddComponent<DropdownInputHelper>().Set("_dropdown", _dropdown).Set("_inputSearch", input);
            go.SetActive(true);
            int changes = 0;
            helper.OnValueChanged += () => changes++;

            helper.ChangeOptions(new[] { "Apple", "Banana", "Cherry" });
            Assert.Equal((0, "Apple", 1), (helper.Value, helper.ValueText, changes));

            // The search ignores case: "ERR" matches only Cherry. Value reports 2, its index among
            // all three options rather than 0 in the filtered list, and the change count reaches
            // 2.
            input.text = "ERR";
            Assert.Equal(new[] { "Cherry" }, _dropdown.options.ConvertAll(o => o.text));
            Assert.Equal((2, "Cherry", 2), (helper.Value, helper.ValueText, changes));

            // With no match, Value is -1 and the text is empty.
            input.text = "none";
            Assert.Equal((-1, string.Empty), (helper.Value, helper.ValueText));

            // New options clear the search text and select the first option again.
            helper.ChangeOptions(new[] { "Apple", "Banana" });
            Assert.Equal(string.Empty, input.text);
            Assert.Equal((0, "Apple"), (helper.Value, helper.ValueText));
        }
    }
}
