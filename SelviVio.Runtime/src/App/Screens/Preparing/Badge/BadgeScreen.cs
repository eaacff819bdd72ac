/*
 * Multi-page badge editor in which the configured badge pages come first, then the full-badge
 * pages, with one page index walking both lists. On enable, the current badge and full badge are
 * initialised from the start event's user data, then overwritten by locally saved combined arrays
 * when their lengths fit. After that, page 0 is built and each loading helper is passed to
 * BadgeUtil.Set with the current user id. Each page pools one input item per configured item,
 * bound to shared byte and string arrays. Next validates the items; on the last page, once the
 * policy toggle passes, it starts loading the next scene and saves the data remotely and locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Components;
using SelviVio.Runtime.App.Screens.Preparing.Badge.Components;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Loading.Components;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Preparing.Badge
{
	public class BadgeScreen : BasePreparingScreen
	{
		/// <summary>
		/// Local record keyed by event id that holds the badge arrays followed by the full-badge
		/// arrays, concatenated in that order.
		/// </summary>
		private static BadgeComplexData BadgeComplex => LocalModel.GetOrInit<BadgeComplexData>(DataIds.BadgeLocal, SharedModel.EventId, 0);
		private static BadgesConfig Config => ConfigModule.GetConfig<BadgesConfig>();

		/// <summary>
		/// Total page count: for example, 2 badge pages and 3 full pages give 5, indexed 0 to 4.
		/// </summary>
		private static int NumPages => NumPagesBadge + Config._pagesBadgeFull.Length;
		private static int NumPagesBadge => Config._pagesBadge.Length;

		/// <summary>
		/// Indexes from NumPagesBadge onward belong to the full-badge list. With 2 badge pages,
		/// index 3 maps to full page 1 through PageBadgeFull.
		/// </summary>
		private bool IsBadgeFullPage => PageIndex >= Config._pagesBadge.Length;
		private bool IsLastPage => PageIndex == NumPages - 1;

		private BadgesConfig.Page Page => IsBadgeFullPage ? PageBadgeFull : PageBadge;
		private BadgesConfig.Page PageBadge => Config._pagesBadge[PageIndex];
		private BadgesConfig.Page PageBadgeFull => Config._pagesBadgeFull[PageIndex - NumPagesBadge];
		private int PageIndex { get; set; }

		/// <summary>
		/// Items currently shown on the page; they return to the pool before each rebuild.
		/// </summary>
		private readonly List<BadgeInputItem> _badgeItems = new();

		[SerializeField]
		private BadgeInputItem _badgeItemPrefab;
		[SerializeField]
		private Button _buttonBack;
		[SerializeField]
		private Button _buttonNext;
		[SerializeField]
		private Button _buttonNextNavigator;
		[SerializeField]
		private GameObject _gameObjectPolicy;
		[SerializeField]
		private GameObject _gameObjectTipBadge;
		[SerializeField]
		private GameObject _gameObjectTipBadgeFull;
		[SerializeField]
		private GameObject _gameObjectTipPrivate;
		[SerializeField]
		private BaseStepIndicator _stepIndicator;
		[SerializeField]
		private BaseLoadingHelper[] _loadingHelpers = Array.Empty<BaseLoadingHelper>();
		[SerializeField]
		private Toggle _togglePolicy;
		[SerializeField]
		private Transform _transformContainer;

		/// <summary>
		/// Each enable reinitialises the badge data and restarts at page 0.
		/// </summary>
		protected void OnEnable()
		{
			InitBadgeData();
			GoPage(0);
			SetLoadingHelpers();
		}

		protected void Awake()
		{
			InitHandlers();
		}

		private static void InitBadgeData()
		{
			string name = SharedModel.StartEventData._userName;
			string company = SharedModel.StartEventData._userCompany;
			string position = SharedModel.StartEventData._userPosition;
			BadgeDataUtil.AccountInfo accountInfo = new(name, company, position);

			BadgeData badgeData = UsersModel.CurrentBadge;
			BadgeFullData badgeFullData = UsersModel.CurrentBadgeFull;
			BadgeDataUtil.Init(badgeData, accountInfo);
			BadgeDataUtil.Init(badgeFullData, accountInfo);

			// Saved values replace the freshly initialised ones only when the saved array length
			// matches the current badge plus full-badge layout.
			CopyFromComplex(badgeData.ByteArray, badgeFullData.ByteArray, BadgeComplex.ByteArray);
			CopyFromComplex(badgeData.StringArray, badgeFullData.StringArray, BadgeComplex.StringArray);
		}

		/// <summary>
		/// Splits a combined array back into its two parts. For example, lengths 4 and 6 need a
		/// combined length of 10: entries 0 to 3 go to array and 4 to 9 go to arrayFull. Any other
		/// length leaves both arrays unchanged.
		/// </summary>
		private static void CopyFromComplex<T>(T[] array, T[] arrayFull, T[] arrayComplex)
		{
			if (arrayComplex.Length == array.Length + arrayFull.Length)
			{
				Array.Copy(arrayComplex, array, array.Length);
				Array.Copy(arrayComplex, array.Length, arrayFull, 0, arrayFull.Length);
			}
		}

		/// <summary>
		/// Concatenates in the same order CopyFromComplex splits, sends the full badge to Firebase,
		/// and saves the combined record locally.
		/// </summary>
		private static void SaveBadgeData()
		{
			BadgeComplex.ByteArray = UsersModel.CurrentBadge.ByteArray
				.Concat(UsersModel.CurrentBadgeFull.ByteArray).ToArray();
			BadgeComplex.StringArray = UsersModel.CurrentBadge.StringArray
				.Concat(UsersModel.CurrentBadgeFull.StringArray).ToArray();
			FirebaseService.SetUser(UsersModel.CurrentBadgeFull);
			LocalModel.Save(BadgeComplex);
		}

		private void BackHandler()
		{
			if (PageIndex > 0)
			{
				// Stores the current input without validation, so going back never blocks and
				// edits stay in the shared arrays.
				HandleItems(false);
				GoPage(PageIndex - 1);
			}
		}

		private void GoPage(int page)
		{
			PageIndex = page;
			RecreateItems();
			UpdateUIForPage();
		}

		private bool HandleItems(bool toValidate)
		{
			// All stops at the first item that fails, so later items are neither stored nor
			// checked and at most one required message appears.
			return _badgeItems.All(i => i.HandleItem(toValidate));
		}

		private void InitHandlers()
		{
			_buttonBack.onClick.AddListener(BackHandler);
			_buttonNext.onClick.AddListener(NextHandler);
			_buttonNextNavigator.onClick.AddListener(NextHandler);
		}

		private void NextHandler()
		{
			if (!HandleItems(true))
			{
				return;
			}

			if (IsLastPage)
			{
				if (InputFieldsUtil.ValidatePrivacyPolicy(_togglePolicy))
				{
					BaseSelviVioApp.LoadContentToNextScene();
					SaveBadgeData();
				}
			}
			else
			{
				GoPage(PageIndex + 1);
			}
		}

		private void RecreateItems()
		{
			BadgesConfig.Item[] items = IsBadgeFullPage ? Config.ItemsBadgeFull : Config.ItemsBadge;
			byte[] byteArray = IsBadgeFullPage ? UsersModel.CurrentBadgeFull.ByteArray : UsersModel.CurrentBadge.ByteArray;
			string[] stringArray = IsBadgeFullPage ? UsersModel.CurrentBadgeFull.StringArray : UsersModel.CurrentBadge.StringArray;

			BadgesConfig.Item[] pageItems = Page._items;
			// Returns the previous page's items to the pool under the container before new ones
			// are taken from it.
			_badgeItems.ReleaseAndClear(_badgeItemPrefab, _transformContainer);

			foreach (var item in pageItems)
			{
				BadgeInputItem badgeItem = _badgeItemPrefab.Get(_transformContainer);
				// The value index is the item's position in the full item list for its badge kind,
				// not on the page, so each item keeps a fixed slot in the byte and string arrays
				// across pages.
				int index = Array.IndexOf(items, item);
				badgeItem.Init(item, byteArray, stringArray, index);
				_badgeItems.Add(badgeItem);
			}
		}

		private void SetLoadingHelpers()
		{
			foreach (var loadingHelper in _loadingHelpers)
				BadgeUtil.Set(UsersModel.CurrentUserId, loadingHelper);
		}

		private void UpdateUIForPage()
		{
			// If the page has any Private item, the private tip replaces the full-badge tip.
			bool hasPrivate = Array.Exists(Page._items, i => i._kind == BadgesConfig.ItemKind.Private);

			_buttonBack.gameObject.SetActive(PageIndex > 0);
			_gameObjectPolicy.SetActive(IsLastPage);
			// Moves the policy block to the end of its parent's children, so it comes after the
			// recreated items when it shares their container.
			_gameObjectPolicy.transform.SetAsLastSibling();
			_gameObjectTipBadge.SetActive(!IsBadgeFullPage);
			_gameObjectTipBadgeFull.SetActive(IsBadgeFullPage && !hasPrivate);
			_gameObjectTipPrivate.SetActive(IsBadgeFullPage & hasPrivate);
			// The indicator gets the zero-based index and the combined count of both page lists.
			_stepIndicator.Show(PageIndex, NumPages);
		}
	}
}
