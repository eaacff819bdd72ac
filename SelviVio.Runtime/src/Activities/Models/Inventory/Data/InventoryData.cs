/*
 * Holds one InventoryItemData per item id for a single activity, in a private dictionary that only
 * GetItem reaches, through CollectionsUtil.GetOrAddNew.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Models.Inventory.Data
{
    public class InventoryData
    {
        private readonly Dictionary<int, InventoryItemData> _itemById = new();

        public InventoryItemData GetItem(int itemId) =>
            CollectionsUtil.GetOrAddNew<int, InventoryItemData>(itemId, _itemById);
    }
}
