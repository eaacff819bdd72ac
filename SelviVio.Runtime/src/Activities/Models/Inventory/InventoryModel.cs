/*
 * Static entry point to inventories, kept in a dictionary by activity id, with each inventory
 * holding items by item id. Callers use InitInventoryItem to set an item's parameters, read it
 * through the read-only interface, and spend it with ApplyInventoryItem. ApplyInventoryItem then
 * raises OnInventoryItemApplied with both ids.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Models.Inventory.Data;
using SelviVio.Runtime.Activities.Models.Inventory.Interfaces;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Models.Inventory
{
    public static class InventoryModel
    {
        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public static event Action<int, int> OnInventoryItemApplied = (_, _) => { };

        private static readonly Dictionary<int, InventoryData> InventoryByActivityId = new ();

        public static IInventoryItemReadonly GetInventoryItem(int activityId, int itemId) => GetOrAddInventoryItem(activityId, itemId);

        public static void InitInventoryItem(int activityId,
                                             int itemId,
                                             InventoryItemParamsData itemParams) =>
            GetOrAddInventoryItem(activityId, itemId).Init(itemParams);

        public static void ApplyInventoryItem(int activityId, int itemId)
        {
            GetOrAddInventoryItem(activityId, itemId).Apply();
            // Raised after Apply, so listeners already see the lowered count.
            OnInventoryItemApplied(activityId, itemId);
        }

        private static InventoryItemData GetOrAddInventoryItem(int activityId, int itemId) =>
            GetInventory(activityId).GetItem(itemId);

        private static InventoryData GetInventory(int activityId) =>
            CollectionsUtil.GetOrAddNew<int, InventoryData>(activityId, InventoryByActivityId);
    }
}
