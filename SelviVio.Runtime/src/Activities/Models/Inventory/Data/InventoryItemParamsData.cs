/*
 * Serializable tuning for one inventory item: the starting count, the cap, seconds per produced
 * item and seconds of cooldown between uses. The fields are public so InventoryItemData reads them
 * directly.
 */
using System;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Models.Inventory.Data
{
    [Serializable]
    public class InventoryItemParamsData
    {
        [SerializeField] public int _startNum = 0;
        [SerializeField] public int _maxNum = 10;
        [SerializeField] public float _productionDuration = 2;
        [SerializeField] public float _canApplyDuration = 0.5f;
    }
}
