/*
 * When its conditions are met, resolves a user id from the serialized provider data and this
 * object, then reports the wish to interact with that user to UsersModel.
 */
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;

namespace SelviVio.Runtime.App.Systems.Gameplay.Components
{
    public sealed class UserInteractionInitiator : BaseConditionsHandler
    {
        [SerializeField]
        private UserIdProviderData _userIdProvider = new();

        protected override void HandleConditionsRespected()
        {
            UsersModel.HandleWantInteractWith(UserIdProviderUtil.Provide(_userIdProvider, gameObject));
        }

    }
}
