/*
 * Models a consumable item whose count refills over Time.time and whose use is limited by a
 * cooldown. The stored _numStocks is an offset; the count adds items produced since
 * _startProductionTime, capped so the total never exceeds MaxNum. Init sets the parameters and
 * starting stock, Apply spends one item, and the read-only progress values are recomputed on each
 * read.
 */
using SelviVio.Runtime.Activities.Models.Inventory.Interfaces;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Models.Inventory.Data
{
    public class InventoryItemData : IInventoryItemReadonly
    {
        /// <summary>
        /// Without Init, the defaults from InventoryItemParamsData apply, and both timers count
        /// from 0.
        /// </summary>
        private InventoryItemParamsData _itemParams = new();

        private float _startCanApplyTime;
        private float _startProductionTime;

        private int _numStocks;

        public int MaxNum => _itemParams._maxNum;
        public int CurrentNum => _numStocks + NumProduced;
        /// <summary>
        /// The fraction of the item currently in production. Example: duration 2 and 3 seconds
        /// elapsed gives a raw value of 1.5, so progress is 0.5; at the cap it reads 1.
        /// </summary>
        public float ProductionProgress => IsMaxNumNow ? 1 : NonClampedProduction % 1;
        public float CanApplyProgress => Mathf.Clamp01((Time.time - _startCanApplyTime) / _itemParams._canApplyDuration);
        public bool CanApply => CanApplyProgress >= 1;
        private float NonClampedProduction => (Time.time - _startProductionTime) / _itemParams._productionDuration;
        /// <summary>
        /// _numStocks can go below zero after Apply, and the cap MaxNum - _numStocks grows to
        /// match, so CurrentNum still falls by exactly one.
        /// </summary>
        private int NumProduced => Mathf.Min((int) NonClampedProduction, MaxNum - _numStocks);
        private bool IsMaxNumNow => CurrentNum == MaxNum;

        public void Init(InventoryItemParamsData itemParams)
        {
            _itemParams = itemParams;
            UpdateProduction(_itemParams._startNum);
            // With no starting items, using an item waits for the first one to be produced. With
            // defaults, production ends at 2 s and the cooldown ends at 2.5 s.
            UpdateStartCanApplyTime(_itemParams._startNum == 0);
        }

        /// <summary>
        /// Apply does not test CanApply or CurrentNum itself before decrementing.
        /// </summary>
        public void Apply()
        {
            var wasMax = IsMaxNumNow;
            var wasLast = CurrentNum == 1;
            _numStocks--;
            // At the cap, time kept building up. Example: max 10, stock 0, raw value 15 gives 10;
            // after a decrement, min(15, 11) is 11 and the count would stay at 10. Restarting at
            // MaxNum - 1 yields 9.
            UpdateProductionIfNeed(wasMax);
            UpdateStartCanApplyTime(wasLast);
        }

        private void UpdateStartCanApplyTime(bool wasLast)
        {
            // After the last item is spent, the cooldown begins only once the next item finishes,
            // delayed by the remaining share of the production duration. Otherwise it begins now.
            _startCanApplyTime = Time.time + (wasLast ? _itemParams._productionDuration * (1 - ProductionProgress) : 0);
        }

        private void UpdateProductionIfNeed(bool wasMax)
        {
            if (wasMax)
            {
                UpdateProduction(MaxNum - 1);
            }
        }

        private void UpdateProduction(int numStocks)
        {
            _numStocks = numStocks;
            _startProductionTime = Time.time;
        }
    }
}
