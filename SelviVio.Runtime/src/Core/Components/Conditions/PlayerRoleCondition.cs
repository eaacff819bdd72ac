/*
 * Condition that checks whether the resolved user has role _playerRoleId and compares that with
 * _hasRole, so it can require either having or lacking the role. Role-data events re-evaluate it
 * only when they concern that same user.
 */
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components.Conditions
{
    public class PlayerRoleCondition : BaseUserCondition, IWithEnumAttributes
    {
        [PlayerRoleEnum]
        [SerializeField] private int _playerRoleId = default;
        [SerializeField] private bool _hasRole = true;

        public int PlayerRoleId => _playerRoleId;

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
            // Example: with _hasRole false and a user who lacks the role, false == false holds.
            return UsersModel.HasRole(UserId, _playerRoleId) == _hasRole;
        }

        private void PlayerRoleHandler(PlayerRolesData data)
        {
            if (UserId == data.UserId)
            {
                UpdateStateImpl();
            }
        }
    }
}
