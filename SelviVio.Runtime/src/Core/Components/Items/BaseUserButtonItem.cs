/*
 * Base for buttons tied to a user. It resolves a user id from serialized provider data and this
 * GameObject, and on click it can tell UsersModel that an interaction was selected.
 */
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;
using UnityEngine;
using PrinoNo.UILib.Runtime.Components.Items;

namespace SelviVio.Runtime.Core.Components.Items
{
    public abstract class BaseUserButtonItem : BaseButtonItem
    {
        [SerializeField]
        private bool _toDispatchInteractionSelected = true;

        [SerializeField]
        private UserIdProviderData _userIdProvider = new();

        /// <summary>
        /// The id is not cached: each read calls UserIdProviderUtil.Provide again, so it follows
        /// any change to the provider data or the object.
        /// </summary>
        protected int UserId => UserIdProviderUtil.Provide(_userIdProvider, gameObject);

        /// <summary>
        /// Dispatch happens only while the inspector flag is on, and the flag is on by default. A
        /// subclass that overrides this loses the dispatch unless it calls the base method.
        /// </summary>
        protected override void HandleClick()
        {
            if (_toDispatchInteractionSelected)
            {
                UsersModel.DispatchInteractionSelected();
            }
        }
    }
}
