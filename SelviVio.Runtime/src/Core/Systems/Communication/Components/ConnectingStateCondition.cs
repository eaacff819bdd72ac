/*
 * A condition that holds while CommunicationSystem is connecting. It is checked again each time
 * the connecting state changes, through the handlers it adds and removes.
 */
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.Core.Systems.Communication.Components
{
    public class ConnectingStateCondition : BaseCondition
    {
        protected override void AddHandlersImpl()    => CommunicationSystem.OnConnectingStateChanged += UpdateStateImpl;
        protected override void RemoveHandlersImpl() => CommunicationSystem.OnConnectingStateChanged -= UpdateStateImpl;

        protected override bool IsConditionRespected() => CommunicationSystem.IsConnecting;
    }
}
