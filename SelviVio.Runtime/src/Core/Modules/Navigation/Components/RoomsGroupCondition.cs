/*
 * A condition that holds while the current room belongs to a configured group of listed rooms and
 * room ranges, with membership decided by RoomsGroupUtil. It re-evaluates on each OnRoomChanged
 * event from the navigation module, through handlers the base class adds and removes.
 */
using SelviVio.Runtime.Core.Modules.Navigation.Model.Data;
using SelviVio.Runtime.Core.Modules.Navigation.Model.Utils;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Core.Modules.Navigation.Components
{
    public class RoomsGroupCondition : BaseCondition, IWithEnumAttributes
    {
        [SerializeField]
        private RoomsGroup _roomsGroup = new RoomsGroup();

        protected override void AddHandlersImpl()
        {
            NavigationModule.OnRoomChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            NavigationModule.OnRoomChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected()
        {
            return RoomsGroupUtil.Contains(_roomsGroup, NavigationModule.RoomId);
        }
    }
}
