/*
 * Fills one badge row from a badge config item, an option index and a string value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;

namespace SelviVio.Runtime.App.Components
{
	public class BadgeInfoItem : MonoBehaviour
	{
		[SerializeField]
		private Graphic _graphicBackground;
		[SerializeField]
		private BaseTextLocalizer _textLocalizer;

		public void Init(BadgesConfig.Item itemData, string stringValue, int optionIndex)
		{
			_graphicBackground.enabled = itemData.UseColor;

			// The background is shown and tinted only when the item uses color; otherwise it stays
			// disabled and keeps its color.
			if (itemData.UseColor)
			{
				_graphicBackground.color = BadgeUtil.GetColor(itemData, optionIndex);
			}

			BadgeUtil.Set(_textLocalizer, itemData, optionIndex, stringValue);
		}
	}
}
