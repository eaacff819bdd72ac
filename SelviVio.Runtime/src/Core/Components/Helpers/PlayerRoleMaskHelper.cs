/*
 * On every enable, it overwrites the current player's role mask in UsersModel with this
 * component's inspector value, replacing the mask set before.
 */
using SelviVio.Runtime.Core.Models.Users;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components.Helpers
{
    public class PlayerRoleMaskHelper : MonoBehaviour
    {
        [SerializeField]
        private long _mask;

        private void OnEnable() => UsersModel.CurrentPlayerRoles.Mask = _mask;
    }
}
