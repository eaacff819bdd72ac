/*
 * Read-only view of one inventory item's counts, progress values and whether it can be applied.
 */
namespace SelviVio.Runtime.Activities.Models.Inventory.Interfaces
{
    public interface IInventoryItemReadonly
    {
        int MaxNum { get; }
        int CurrentNum { get; }
        float ProductionProgress { get; }
        float CanApplyProgress { get; }
        bool CanApply { get; }
    }
}
