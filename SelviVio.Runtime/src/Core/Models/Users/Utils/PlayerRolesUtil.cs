/*
 * Role arithmetic on a long mask: role id n is handled by passing n - 1 to BitMaskUtil, so role 1
 * takes position 0. Id 0 is special. Adding or removing it leaves the mask unchanged, and HasRole
 * reports it as held for any mask, so HasAnyRole is true whenever ids contains 0. The plural
 * methods fold the single-id ones over ids.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Core.Models.Users.Utils
{
    public static class PlayerRolesUtil
    {
        public static long AddRole(int id, long mask) => id == 0 ? mask : BitMaskUtil.Add(mask, id - 1);

        public static long AddRoles(IEnumerable<int> ids, long mask)
        {
            foreach (var id in ids)
            {
                mask = AddRole(id, mask);
            }
            return mask;
        }

        public static bool HasAnyRole(IEnumerable<int> ids, long mask)
        {
            foreach (var id in ids)
            {
                if (HasRole(id, mask))
                    return true;
            }
            return false;
        }

        public static bool HasRole(int id, long mask) => id == 0 || BitMaskUtil.Contains(mask, id - 1);
        
        public static long RemoveRole(int id, long mask) => id == 0 ? mask : BitMaskUtil.Remove(mask, id - 1);

        public static long RemoveRoles(IEnumerable<int> ids, long mask)
        {
            foreach (var id in ids)
            {
                mask = RemoveRole(id, mask);
            }
            return mask;
        }
    }
}
