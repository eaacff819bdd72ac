/*
 * Lets an admin build a list of material toggles and switch a material override on or off for
 * each. The mode dropdown refills the list with no ids (Custom), or with avatar or scene material
 * ids from MaterialOverridesModule. The pick subview appends the chosen ids, and the filter field
 * hides rows whose simplified name does not start with the typed text. Switching a row on adds an
 * entry holding only the id to the shared MaterialOverridesData; switching it off removes every
 * entry with that id. _items and _itemsIds stay in step so each id is listed once, and disabling
 * the view releases all rows and removes its handlers.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Model.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using SelviVio.Runtime.Core.Subviews;
using TMPro;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
	public sealed class FindMaterialsSubview : BaseSubview
	{
		/// <summary>
		/// The dropdown index is used as a position in EnumUtil.GetValues&lt;Mode&gt;(), so the
		/// dropdown options must follow the same order.
		/// </summary>
		private enum Mode
		{
			Custom, Avatars, Scenes
		}
		
		[SerializeField]
        private Button _buttonPick;
        [SerializeField]
        private TMP_Dropdown _dropdownMode;
        [SerializeField]
        private TMP_InputField _inputFilter;
	    [SerializeField]
	    private Transform _container;
	    [SerializeField]
	    private MaterialToggleItem _itemPrefab;
		[SerializeField]
		private PickMaterialsSubview _pickMaterialsSubview;

		private readonly List<MaterialToggleItem> _items = new List<MaterialToggleItem>();
		/// <summary>
		/// Ids of the rows in _items, in the same order, used by EnsureItemsAdded to skip ids that
		/// are already listed.
		/// </summary>
		private readonly List<string> _itemsIds = new List<string>();

		/// <summary>
		/// Read from SharedModel on every access. It is static so the static toggle handlers can
		/// use it.
		/// </summary>
		private static MaterialOverridesData Data =>
			SharedModel.GetOrInitServer<MaterialOverridesData>(DataIds.MaterialOverrides);
        
        private void OnEnable()
        {
            // This runs before AddHandlers, so resetting to index 0 does not call
            // DropdownModeHandler. The list stays empty, because OnDisable released it, until a
            // mode or materials are picked.
            _dropdownMode.value = 0;
			_pickMaterialsSubview.Hide();
			AddHandlers();
        }

        private void OnDisable()
        {
			ReleaseItems();
			RemoveHandlers();
        }

        private void Start()
        {
	        _itemPrefab.gameObject.SetActive(false);
			DropdownsUtil.InitWith<Mode>(_dropdownMode, Mode.Custom);
        }

        private void AddHandlers()
        {
			_buttonPick.onClick.AddListener(_pickMaterialsSubview.Show);
	        _dropdownMode.onValueChanged.AddListener(DropdownModeHandler);
			_inputFilter.onValueChanged.AddListener(InputFilterHandler);
			_pickMaterialsSubview.OnAdded += PickMaterialsHandler;
        }

        private void RemoveHandlers()
		{
			_buttonPick.onClick.RemoveListener(_pickMaterialsSubview.Show);
			_dropdownMode.onValueChanged.RemoveListener(DropdownModeHandler);
			_inputFilter.onValueChanged.RemoveListener(InputFilterHandler);
			_pickMaterialsSubview.OnAdded -= PickMaterialsHandler;

        }

        private void ReleaseItems()
        {
	        _itemsIds.Clear();
	        _items.ReleaseAndClear(_itemPrefab, _container);
        }

        /// <summary>
        /// Adds only ids that are not listed yet, so repeated ids in the input also produce a
        /// single row.
        /// </summary>
        private void EnsureItemsAdded(IEnumerable<string> ids)
        {
	        foreach (var id in ids) {
				if (!_itemsIds.Contains(id))
					AddItem(id);
	        }
        }

        private void AddItem(string id)
        {
	        var item = PoolPrefabs.Get(_itemPrefab, _container);
	        // The toggle starts on when the shared data already holds an override with this id.
	        var overrideExists = ExistsOverride(id);
			item.Set(id, overrideExists, MaterialToggleHandler);
	        _items.Add(item);
	        _itemsIds.Add(id);
        }

        private void DropdownModeHandler(int value)
        {
	        var mode = EnumUtil.GetValues<Mode>()[value];
	        IReadOnlyCollection<string> ids = mode switch {
		        Mode.Custom => Array.Empty<string>(),
		        Mode.Avatars => MaterialOverridesModule.GetAvatarsMaterialsIds(),
		        Mode.Scenes => MaterialOverridesModule.GetScenesMaterialsIds(),
		        _ => Array.Empty<string>()
	        };
	        // The whole list is replaced: with Avatars, rows from the earlier mode or from picks
	        // are dropped.
	        ReleaseItems();
	        EnsureItemsAdded(ids);
	        // SetTextWithoutNotify empties the filter without running InputFilterHandler over the
	        // rows just added.
	        _inputFilter.SetTextWithoutNotify(string.Empty);
        }

        private void InputFilterHandler(string value)
        {
	        foreach (var item in _items) {
		        // An empty filter matches every name, so all rows show. Example: "met" keeps
		        // "Metal_01" and hides "Wood".
		        var active = item.SimplifiedName.StartsWith(value, StringComparison.OrdinalIgnoreCase);
		        item.gameObject.SetActive(active);
	        }
        }

		private void PickMaterialsHandler(IReadOnlyList<string> ids)
		{
			// If the mode was not index 0, this fires DropdownModeHandler, which clears the list
			// and loads that mode's ids first. If it was already 0, no event fires and the picked
			// ids are appended to the current rows.
			_dropdownMode.value = 0;
			// Assigning text fires InputFilterHandler with an empty string, which shows every row
			// again.
			_inputFilter.text = string.Empty;
			EnsureItemsAdded(ids);
		}

		private static void MaterialToggleHandler(MaterialToggleItem item)
		{
			if (item.IsOn)
				AddOverride(item.Id);
			else
				RemoveOverride(item.Id);
		}

		private static void AddOverride(string id)
		{
			// Keeps at most one entry per id when a row is toggled on repeatedly.
			if (ExistsOverride(id))
				return;

			var data = new MaterialSerializedData { Id = id };
			Data.Overrides.Add(data);
		}

		private static void RemoveOverride(string id)
		{
			// Every entry with this id is removed. Unlike adding, removal is followed by
			// MaterialOverridesModule.EnsureMaterialOverrides(false).
			Data.Overrides.RemoveAll(data => data.Id == id);
			MaterialOverridesModule.EnsureMaterialOverrides(false);
		}

		private static bool ExistsOverride(string id)
		{
			return Data.Overrides.Exists(data => data.Id == id);
		}
    }
}
