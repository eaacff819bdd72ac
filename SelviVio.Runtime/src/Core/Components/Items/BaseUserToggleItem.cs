/*
 * Toggle counterpart of BaseUserButtonItem. Subclasses get a UserId resolved from serialized
 * provider data and this GameObject, and no click handling is added here.
 */
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;
using UnityEngine;
using PrinoNo.UILib.Runtime.Components.Items;

namespace SelviVio.Runtime.Core.Components.Items
{
    public abstract class BaseUserToggleItem : BaseToggleItem
    {
        [SerializeField]
        private UserIdProviderData _userIdProvider = new();

        /// <summary>
        /// Recomputed on every read, not stored.
        /// </summary>
        protected int UserId => UserIdProviderUtil.Provide(_userIdProvider, gameObject);
    }
}
