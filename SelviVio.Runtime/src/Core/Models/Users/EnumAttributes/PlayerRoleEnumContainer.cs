/*
 * Binds BaseEnumContainer to the player role name list and adds no members.
 */
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;

namespace SelviVio.Runtime.Core.Models.Users.EnumAttributes
{
    public class PlayerRoleEnumContainer : BaseEnumContainer<PlayerRoleEnumAttribute>
    {
    }
}
