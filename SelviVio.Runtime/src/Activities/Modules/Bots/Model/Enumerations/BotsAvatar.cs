/*
 * Byte values 0 to 3, combining Draft or Predefined with Ids or RolesMask.
 */
namespace SelviVio.Runtime.Activities.Modules.Bots.Model.Enumerations
{
    public enum BotsAvatar : byte
    {
        DraftIds,
        DraftRolesMask,
        PredefinedIds,
        PredefinedRolesMask
    }
}
