using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Data;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Communication.Models.Call
{
    /// <summary>
    ///     Модель звонков.
    /// </summary>
    public static class CallModel
    {
        /// <summary>
        ///     Вызывает событие входящего запроса на звонок.
        /// </summary>
        /// <param name="data"> Данные звонка. </param>
        public static void DispatchCallRequest(CallPrivateData data)
        {
            // Each Dispatch method only raises its event. Every event starts with an empty
            // handler, so it is never null with no subscribers.
            OnCallRequest.SafeInvoke(data);
        }

        /// <summary>
        ///     Вызывает событие ответа на запрос.
        /// </summary>
        /// <param name="mode"> Режим звонка. </param>
        /// <param name="otherUserId"> Id получателя. <c>0</c> - общий звонок; </param>
        public static void DispatchCallResponse(CommunicationMode mode, int otherUserId)
        {
            // An otherUserId of 0 means a common call rather than one with a single user.
            OnCallResponse.SafeInvoke(mode, otherUserId);
        }

        /// <summary>
        ///     Вызывает событие запроса на изменение конфигурации звонка.
        /// </summary>
        /// <param name="mode"> Режим звонка. </param>
        /// <param name="adminAction"> Действие администратора. </param>
        public static void DispatchWantAdminAction(CommunicationMode mode, CallAdminAction adminAction)
        {
            // This is a request only: the handler decides whether the change is applied.
            OnWantAdminAction.SafeInvoke(mode, adminAction);
        }

        /// <summary>
        ///     Вызывает событие запроса на звонок.
        /// </summary>
        /// <param name="mode"> Режим звонка. </param>
        /// <param name="otherUserId"> Id получателя. <c>0</c> - общий звонок; </param>
        public static void DispatchWantCall(CommunicationMode mode, int otherUserId)
        {
            // This is a request only: whoever subscribes starts the call. An otherUserId of 0
            // means a common call.
            OnWantCall.SafeInvoke(mode, otherUserId);
        }

        /// <summary>
        ///     Вызывает событие запроса на выход с любого звонка в блоке связи.
        /// </summary>
        public static void DispatchWantLeaveCall()
        {
            // Takes no call id. It asks to leave whichever call is active in the communication
            // block.
            OnWantLeaveCall.SafeInvoke();
        }

        /// <summary>
        ///     Вызывает событие запроса на ответ о одобрении запроса на звонок.
        /// </summary>
        /// <param name="data"> Данные звонка. </param>
        public static void DispatchWantResponseAccept(CallPrivateData data)
        {
            // Carries the same data that came with the incoming request, so the reply matches that
            // request.
            OnWantResponseAccept.SafeInvoke(data);
        }

        /// <summary>
        ///     Вызывает событие запроса на ответ об отвержении запроса на звонок.
        /// </summary>
        /// <param name="data"> Данные звонка. </param>
        public static void DispatchWantResponseReject(CallPrivateData data)
        {
            OnWantResponseReject.SafeInvoke(data);
        }

        #region Events

        /// <summary>
        ///     Событие входящего запроса на звонок.
        /// </summary>
        public static event System.Action<CallPrivateData> OnCallRequest
            = _ => { };

        /// <summary>
        ///     Событие ответа на запрос.
        /// </summary>
        public static event System.Action<CommunicationMode, int> OnCallResponse
            = ( _, _ ) => { };

        /// <summary>
        ///     Событие запроса на изменение конфигурации звонка.
        /// </summary>
        public static event System.Action<CommunicationMode, CallAdminAction> OnWantAdminAction
            = ( _, _ ) => { };

        /// <summary>
        ///     Событие запроса на звонок.
        /// </summary>
        public static event System.Action<CommunicationMode, int> OnWantCall
            = ( _, _ ) => { };

        /// <summary>
        ///     Событие запроса на выход с любого звонка в блоке связи.
        /// </summary>
        public static event System.Action OnWantLeaveCall
            = () => { };

        /// <summary>
        ///     Событие запроса на ответ о одобрении запроса на звонок.
        /// </summary>
        public static event System.Action<CallPrivateData> OnWantResponseAccept
            = _ => { };

        /// <summary>
        ///     Событие запроса на ответ об отвержении запроса на звонок.
        /// </summary>
        public static event System.Action<CallPrivateData> OnWantResponseReject
            = _ => { };

        #endregion
    }
}
