/*
 * Admin panel that lists users found by role and edits the roles of one selected user. Search
 * results become PlayerRolesUserItem rows through the base class. Clicking a row opens the
 * selected-player panel, whose toggles, one per role name, show that user's roles. Changing a
 * toggle refreshes the mask number shown as text, Apply sends that mask with the user id to
 * PlayerRolesService, and Copy puts the text on the clipboard. Role data events refresh the
 * matching row and, when that user is open, the toggles as well.
 */
using System;
using System.Collections.Generic;
using PrinoNo.EnumLib.Runtime.Model;
using SelviVio.Runtime.App.Services.PlayerRoles;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Models.Users.Utils;
using SelviVio.Runtime.Core.Services.Loading.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.PlayerRoles
{
	public class PlayerRolesSubview : BaseUsersSubview<PlayerRolesUserItem>
    {
        [SerializeField]
        private Button _buttonFindByRole;
        [SerializeField]
        private TMP_Dropdown _dropdownRoles;
		[FormerlySerializedAs("_selectedPlayerUi")]
		[SerializeField]
		private SelectedPlayerUI _selectedPlayerUI;
        
        /// <summary>
        /// Toggle i stands for role index i, so the toggles follow the order of the names from
        /// GetEnumNames.
        /// </summary>
        private readonly List<Toggle> _toggles = new List<Toggle> ();

        private int SelectedUserId { get; set; }

        protected override void Awake()
        {
	        base.Awake();
            // Built in Awake, so the dropdown and toggles are created once and not again on each
            // enable.
            InitRolesRelated();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            HideSelectedPlayer();
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
			RemoveHandlers();
        }

        protected override void HandleItemClicked(int userId)
        {
			SelectedUserId = userId;
			// Shows the panel before filling it, so UpdateViewFor sees it as active for this user.
			_selectedPlayerUI._container.SetActive(true);

			var textName = _selectedPlayerUI._textName;
			var textInfo = _selectedPlayerUI._textInfo;
			var loadingHelper = _selectedPlayerUI._loadingHelper;
			BadgeUtil.Set(userId, textName, textInfo, false, loadingHelper);
			UpdateSelectedToggles();
        }

		protected override void UpdateViewFor(int userId)
		{
			base.UpdateViewFor(userId);
			// Toggles are synced only when the changed user is the one shown and the panel is
			// visible.
			if (userId == SelectedUserId && (_selectedPlayerUI._container.activeSelf))
				UpdateSelectedToggles();
		}

		private void InitRolesRelated()
		{
			var roles = EnumModel.GetEnumNames<PlayerRoleEnumAttribute>();
			DropdownsUtil.InitWith<PlayerRoleEnumAttribute>(_dropdownRoles);
			InitSelectedToggles(roles);
		}

		private void InitSelectedToggles(IEnumerable<string> names)
        {
			var prefab = _selectedPlayerUI._togglePrefab;
			// Copies are placed next to the template toggle under its parent.
			var container = prefab.transform.parent;
            foreach (var name in names)
            {
                var item = Instantiate(prefab, container, false);
                item.GetComponentInChildren<TMP_Text>().text = name;
				// Every toggle shares one handler, which recomputes the mask from all toggles.
				item.onValueChanged.AddListener(SelectedToggleHandler);
                item.gameObject.SetActive(true);
				_toggles.Add(item);
            }
        }

		private void SelectedToggleHandler(bool _)
		{
			_selectedPlayerUI._textMask.text = CalculateTogglesMask().ToString();
		}

		private long CalculateTogglesMask()
		{
			long mask = 0;
			for (int i = 0; i < _toggles.Count; i++) {
				// Adds role index i for each toggle that is on. Example: toggles 1 and 3 on gives
				// AddRole(3, AddRole(1, 0)).
				if (_toggles[i].isOn)
					mask = PlayerRolesUtil.AddRole(i, mask);
			}

			return mask;
		}

		private void AddHandlers()
		{
			_buttonFindByRole.onClick.AddListener(FindByRoleHandler);
			_dropdownRoles.onValueChanged.AddListener(DropdownRolesHandler);
			
			_selectedPlayerUI._buttonApply.onClick.AddListener(SelectedApplyHandler);
			_selectedPlayerUI._buttonCopy.onClick.AddListener(SelectedCopyHandler);
			_selectedPlayerUI._buttonHide.onClick.AddListener(HideSelectedPlayer);

			UsersModel.DataEvents.AddHandler<PlayerRolesData>(PlayerRoleHandler);
		}

		private void RemoveHandlers()
		{
			_buttonFindByRole.onClick.RemoveListener(FindByRoleHandler);
			_dropdownRoles.onValueChanged.RemoveListener(DropdownRolesHandler);
			
			_selectedPlayerUI._buttonApply.onClick.RemoveListener(SelectedApplyHandler);
			_selectedPlayerUI._buttonCopy.onClick.RemoveListener(SelectedCopyHandler);
			_selectedPlayerUI._buttonHide.onClick.RemoveListener(HideSelectedPlayer);

			UsersModel.DataEvents.RemoveHandler<PlayerRolesData>(PlayerRoleHandler);
		}

		private void DropdownRolesHandler(int _)
		{
			// Picking a role in the dropdown starts the search at once, without pressing the
			// button.
			FindByRoleHandler();
		}

		private void FindByRoleHandler()
        {
            ReleaseItems();
			// Rows are released and the search is reset before the role request. Results then
			// arrive as AddItem calls from OnSearchSuccess.
			_searchSubview.ResetSearch();
			_searchSubview.RequestByRole(_dropdownRoles.value);
        }

		private void SelectedApplyHandler()
		{
			var mask = CalculateTogglesMask();
			// The mask is recomputed from the toggles rather than read from the text, so it always
			// matches the toggle states.
			PlayerRolesService.SendCommand(SelectedUserId, mask);
		}

		private void SelectedCopyHandler()
		{
			// Copies the mask number as shown, through the system clipboard.
			GUIUtility.systemCopyBuffer = _selectedPlayerUI._textMask.text;
		}

		private void PlayerRoleHandler(PlayerRolesData data)
		{
			UpdateViewFor(data.UserId);
		}

		private void HideSelectedPlayer()
		{
			_selectedPlayerUI._container.SetActive(false);
		}

		private void UpdateSelectedToggles()
		{
            for (int i = 0; i < _toggles.Count; i++) {
				// Setting isOn fires SelectedToggleHandler for each toggle whose value changes,
				// which rewrites the mask text.
				_toggles[i].isOn = UsersModel.HasRole(SelectedUserId, i);
				// Toggle 0 is never editable, toggles 1 to 8 only when
				// UsersModel.HasCurrentRole(i) is true, and toggles 9 and up always.
				_toggles[i].interactable = i > 0 && (i > 8 || UsersModel.HasCurrentRole(i));
            }
        }

		/// <summary>
		/// Groups the selected-player widgets for the inspector. The fields are public so the outer
		/// class reads them directly.
		/// </summary>
		[Serializable]
		private class SelectedPlayerUI
		{
			[SerializeField]
			public Button _buttonApply;
			[SerializeField]
			public Button _buttonCopy;
			[SerializeField]
			public Button _buttonHide;
			[SerializeField]
			public GameObject _container;
			[SerializeField]
			public LoadingHelperUI _loadingHelper;
			[SerializeField]
			public TMP_Text _textInfo;
			[SerializeField]
			public TMP_Text _textMask;
			[SerializeField]
			public TMP_Text _textName;
			[SerializeField]
			public Toggle _togglePrefab;
		}
    }
}
