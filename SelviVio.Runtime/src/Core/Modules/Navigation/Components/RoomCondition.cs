/*
 * A condition that holds while the navigation module's current room equals the configured room id.
 * It re-evaluates through UpdateStateImpl each time OnRoomChanged fires, using handlers the base
 * class adds and removes. RoomId exposes the configured id.
 */
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Core.Modules.Navigation.Components
{
    public class RoomCondition : BaseCondition, IWithEnumAttributes
    {
        public int RoomId => _roomId;
        
        [RoomEnum]
        [SerializeField]
        private int _roomId;
        
        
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
            return NavigationModule.RoomId == _roomId;
        }
    }
}
