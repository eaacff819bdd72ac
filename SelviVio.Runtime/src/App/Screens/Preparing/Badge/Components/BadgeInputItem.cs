/*
 * One badge field bound to a fixed slot in shared byte and string arrays. The chosen dropdown
 * option index is kept in the byte array and free text in the string array. While enabled, the
 * options are rebuilt from localized ids whenever the language changes. An item can expose its
 * text input for the last option only. HandleItem writes the text back and applies the required
 * rule.
 */
using System.Collections.Generic;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Models.Users.Configs;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Preparing.Badge.Components
{
	public class BadgeInputItem : MonoBehaviour
	{
		/// <summary>
		/// Scratch list shared by all items and cleared before each dropdown rebuild.
		/// </summary>
		private static readonly List<string> Options = new List<string>();

		private byte[] _byteArray;
		private BadgesConfig.Item _item;
		private string[] _stringArray;
		private int _valueIndex;

		[SerializeField]
		private TMP_Dropdown _dropdown;
		[SerializeField]
		private TMP_InputField _input;
		[SerializeField]
		private BaseTextLocalizer _placeholder;

		public bool HandleItem(bool toValidate)
		{
			bool skipRequired = !toValidate || !_item.IsRequired;
			_stringArray[_valueIndex] = _input.text.Trim();

			if (_item.UseOptions)
			{
				bool notLastOption = _dropdown.value != _dropdown.options.Count - 1;

				// Text is kept only when the item allows input for the last option and that option
				// is selected; otherwise the stored text is cleared.
				if (!_item._useInputForLastOption || notLastOption)
					_stringArray[_valueIndex] = string.Empty;
			}

			// A required item passes with a non-zero option index or non-empty text, so a required
			// dropdown left on option 0 with no kept text fails.
			bool satisfied = skipRequired || _byteArray[_valueIndex] > 0 || _stringArray[_valueIndex].Length > 0;

			if (!satisfied)
				Message.Show(_item._requiredTextId, "cmn.Ok");

			return satisfied;
		}

		public void Init(BadgesConfig.Item item, byte[] byteArray, string[] stringArray, int valueIndex)
		{
			_item = item;
			_byteArray = byteArray;
			_stringArray = stringArray;
			_valueIndex = valueIndex;

			_input.characterLimit = item._characterLimit;
			_input.text = stringArray[_valueIndex];
			_placeholder.ChangeId(item._textId);

			_dropdown.gameObject.SetActive(item.UseOptions);
			_input.gameObject.SetActive(!item.UseOptions);
			UpdateDropdownIfNeed();
		}

		private void OnEnable()
		{
			_dropdown.onValueChanged.AddListener(DropdownHandler);
			LocalizationModule.OnLocalizationChanged += UpdateDropdownIfNeed;
		}

		private void OnDisable()
		{
			_dropdown.onValueChanged.RemoveListener(DropdownHandler);
			LocalizationModule.OnLocalizationChanged -= UpdateDropdownIfNeed;
		}

		private void DropdownHandler(int value)
		{
			if (_item.UseOptions)
			{
				_byteArray[_valueIndex] = (byte)value;
				// Shows the text input only while the last option is chosen and the item allows
				// input for it.
				_input.gameObject.SetActive(_item._useInputForLastOption && value == _dropdown.options.Count - 1);
			}
		}

		private void UpdateDropdownIfNeed()
		{
			if (_item.UseOptions)
			{
				Options.Clear();

				foreach (string _optionsId in _item._optionsIds)
				{
					Options.Add(LocalizationModule.GetLocalizationFor(_optionsId));
				}

				_dropdown.ClearOptions();
				_dropdown.AddOptions(Options);
				_dropdown.value = _byteArray[_valueIndex];
			}
		}
	}
}
