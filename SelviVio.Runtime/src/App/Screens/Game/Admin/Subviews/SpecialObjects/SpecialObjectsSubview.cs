/*
 * Admin panel with one toggle per server special object id. The toggles are built once in Awake
 * with their states taken from the shared SpecialObjectsData. Any toggle change rewrites ActiveIds
 * from all selected items and sends the whole data to the server, with PopupsUtil handlers for
 * success and failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.EnumLib.Runtime.Model;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.App.Modules.World.Model.Data;
using SelviVio.Runtime.App.Modules.World.Model.EnumAttributes;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Systems.Communication;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.SpecialObjects
{
	public class SpecialObjectsSubview : BaseAdminSubview
    {
        [SerializeField]
        private SpecialObjectItem _itemPrefab;
        [SerializeField]
        private Transform _transformContainer;

		private readonly List<SpecialObjectItem> _specialObjectItems = new List<SpecialObjectItem>();
        
        private static SpecialObjectsData Data =>
	        SharedModel.GetOrInitServer<SpecialObjectsData>(SpecialObjectsData.Id);

        protected override void Awake()
        {
	        base.Awake();
	        CreateItems();
        }

        private void CreateItems()
        {
			var enumCount = EnumModel
				.GetEnumCount<SpecialObjectServerEnumAttribute>();
	        // Starts at 1, so id 0 gets no toggle. With an enum count of 4, items are created for
	        // ids 1, 2 and 3.
	        for (int i = 1; i < enumCount; i++) {
				var item = Instantiate(_itemPrefab, _transformContainer);

				var isActive = Data.ActiveIds.Contains(i);
				item.Init(i, isActive, ItemChangedHandler);
				item.gameObject.SetActive(true);
				_specialObjectItems.Add(item);
	        }
        }

        private void ItemChangedHandler()
        {
	        // Rebuilt from every item, not patched. For example, ids 1 and 3 on gives [1, 3], in
	        // item order.
	        Data.ActiveIds = _specialObjectItems
		        .Where(i => i.IsSelected)
		        .Select(i => i.SpecialObjectId)
		        .ToArray();

	        Loading.ShowMinimal(3);
	        CommunicationSystem.SendServerShared(Data, PopupsUtil.ProcessSuccess,
		        PopupsUtil.ProcessFail);
        }
    }
}
