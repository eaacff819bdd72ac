/*
 * Lets a player request a role once the handler's conditions hold. It first scans _restrictions
 * and, if the current user already has a listed role, shows that entry's message instead.
 * Otherwise it shows a Confirm popup whose callback adds _requestedPlayerRoleId to the current
 * user, sends the updated role list through CommunicationSystem and shows the
 * _requestedLocalizationId message.
 */
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;

namespace SelviVio.Runtime.Activities.Components.ConditionsHandlers
{
    public sealed class PlayerRoleHandler : BaseConditionsHandler, IWithEnumAttributes
    {
        [SerializeField]
        private string _confirmLocalizationId = default!;
        [SerializeField]
        private string _requestedLocalizationId = default!;
        [SerializeField]
        [PlayerRoleEnum]
        private int _requestedPlayerRoleId;
        [SerializeField]
        private List<Restriction> _restrictions = default!;

        protected override void HandleConditionsRespected()
        {
            // Find returns the first match, so when several restricted roles apply, the earliest
            // entry's message wins; an empty list gives null and leads straight to the confirm.
            Restriction restriction = _restrictions.Find(r => UsersModel.HasCurrentRole(r._restrictedPlayerRoleId));

            if (restriction != null)
            {
                Message.Show(restriction._restrictedLocalizationId, "cmn.Ok");
            }
            else
            {
                Confirm.Show(_confirmLocalizationId, SendPlayerRole);
            }
        }

        private void SendPlayerRole()
        {
            UsersModel.AddRoleToCurrent(_requestedPlayerRoleId);
            // Sent after the local add, so CurrentPlayerRoles already includes the new role.
            CommunicationSystem.SendSessionUser(UsersModel.CurrentPlayerRoles, VolatileLevel.NearbyRooms, 0);
            Message.Show(_requestedLocalizationId, "cmn.Cool");
        }

        [Serializable]
        private class Restriction
        {
            [SerializeField]
            public string _restrictedLocalizationId = default!;
            [SerializeField]
            [PlayerRoleEnum]
            public int _restrictedPlayerRoleId;
        }
    }
}
