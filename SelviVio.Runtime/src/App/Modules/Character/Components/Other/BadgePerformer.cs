/*
 * Keeps a character's badge display in step with its user's data. While enabled it listens for
 * badge data and sanction changes, and each event for this character's user id reruns the name and
 * info text update, then the category update. Enabling the component also reruns both. The
 * category part reads the first badge config item flagged for options and looks up the byte at
 * that item's index in the user's badge data. The category object is shown only when that byte is
 * above zero, and its renderer is tinted with a material cached per color.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Loading.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;

namespace SelviVio.Runtime.App.Modules.Character.Components.Other
{
	public class BadgePerformer : MonoBehaviour
	{
		/// <summary>
		/// Shared by every instance: one material clone per distinct color, so badges with the same
		/// color reuse one material instead of cloning on each refresh. Entries are never removed.
		/// </summary>
		private static readonly Dictionary<Color, Material> MaterialByColor = new Dictionary<Color, Material>();

		[SerializeField]
		private BaseLocalCharacterEntity _characterEntity;
		
		[SerializeField]
		private GameObject _gameObjectCategory;
		
		[SerializeField]
		private BaseLoadingHelper _loadingHelper;
		
		[SerializeField]
		private Renderer _rendererCategory;
		
		[SerializeField]
		private BaseTextLocalizer _textCategory;
		
		[SerializeField]
		private TMP_Text _textInfo;
		
		[SerializeField]
		private TMP_Text _textName;
		
		private static BadgesConfig BadgesConfig => ConfigModule.GetConfig<BadgesConfig>();

		/// <summary>
		/// Handlers are added before the first refresh so later changes are not missed. OnDisable
		/// removes both, so a disabled badge stops reacting.
		/// </summary>
		private void OnEnable()
		{
			UsersModel.DataEvents.AddHandler<BadgeData>(BadgeDataHandler);
			UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
			
			UpdateBadgeView();
		}

		private void OnDisable()
		{
			UsersModel.DataEvents.RemoveHandler<BadgeData>(BadgeDataHandler);
			UsersModel.OnSanctionsChanged -= SanctionsChangedHandler;
		}

		private void BadgeDataHandler(BadgeData data)
		{
			if (data.UserId == _characterEntity.UserId)
				UpdateBadgeView();
		}
		
		/// <summary>
		/// The first request for a color clones the renderer's current shared material. Later
		/// requests for that color return the cached clone, whatever material the renderer holds by
		/// then.
		/// </summary>
		private Material GetOrInitMaterial(Color color)
		{
			if (!MaterialByColor.ContainsKey(color))
			{
				Material material = Instantiate(_rendererCategory.sharedMaterial);
				material.color = color;
				MaterialByColor[color] = material;
			}

			return MaterialByColor[color];
		}

		private void SanctionsChangedHandler(int userId, SanctionsInfo sanctionsInfo)
		{
			if (userId == _characterEntity.UserId)
				UpdateBadgeView();
		}
		
		private void UpdateBadgeBasic()
		{
			BadgeUtil.Set(_characterEntity.UserId, 
				_textName, 
				_textInfo, 
				false,
				new []{ _loadingHelper });
		}

		private void UpdateBadgeCategory()
		{
			BadgesConfig.Item[] itemsBadge = BadgesConfig.ItemsBadge;
			bool categoryState = false;
			
			// Only the first item with UseOptions is used and the loop stops there. If no item has
			// it, categoryState stays false and the category stays hidden.
			for (int i = 0; i < itemsBadge.Length; i++)
			{
				var item = itemsBadge[i];

				if (item.UseOptions)
				{
					UpdateBadgeCategory(item, i, ref categoryState);
					break;
				}
			}

			_gameObjectCategory.SetActive(categoryState);
		}

		/// <summary>
		/// index is the item's position in the config array and picks the matching byte and string
		/// in the badge data. A zero byte leaves state false. A non-zero byte shows the category
		/// even when the item does not use color; in that case the text and material keep their
		/// previous values.
		/// </summary>
		private void UpdateBadgeCategory(BadgesConfig.Item item, int index, ref bool state)
		{
			BadgeData badgeData = UsersModel.GetBadge(_characterEntity.UserId);
			byte value = badgeData.ByteArray[index];

			if (value > 0)
			{
				if (item.UseColor)
				{
					Color color = BadgeUtil.GetColor(item, value);
					string stringValue = badgeData.StringArray[index];

					BadgeUtil.Set(_textCategory, item, value, stringValue);

					_rendererCategory.sharedMaterial = GetOrInitMaterial(color);
				}

				state = true;
			}
		}
		
		private void UpdateBadgeView()
		{
			UpdateBadgeBasic();
			UpdateBadgeCategory();
		}
	}
}
