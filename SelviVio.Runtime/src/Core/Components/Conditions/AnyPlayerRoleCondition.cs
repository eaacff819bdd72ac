/*
 * Condition that holds when the resolved user has at least one of the roles in _ids. It is
 * re-evaluated when role data changes, but only for events about that same user. Its handler is
 * added and removed through the base class hooks.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components.Conditions
{
    public class AnyPlayerRoleCondition : BaseUserCondition, IWithEnumAttributes
    {
        [PlayerRoleEnum]
        [SerializeField] private List<int> _ids = new List<int>();

        protected override void AddHandlersImpl()
        {
            UsersModel.DataEvents.AddHandler<PlayerRolesData>(PlayerRoleHandler);
        }

        protected override void RemoveHandlersImpl()
        {
            UsersModel.DataEvents.RemoveHandler<PlayerRolesData>(PlayerRoleHandler);
        }

        protected override bool IsConditionRespected()
        {
            return UsersModel.HasAnyRole(UserId, _ids);
        }

        /// <summary>
        /// UserId is resolved again for each event before the ids are compared.
        /// </summary>
        private void PlayerRoleHandler(PlayerRolesData data)
        {
            if (UserId == data.UserId)
            {
                UpdateStateImpl();
            }
        }
    }
}
