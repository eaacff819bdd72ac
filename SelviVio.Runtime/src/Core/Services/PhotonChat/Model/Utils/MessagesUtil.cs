using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils
{
    public static class MessagesUtil
    {
        /// <summary>
        /// Signs the data as sent by the current user, gives it the current badge when it needs one,
        /// and returns the object to publish.
        /// </summary>
        public static object PrepareMessage<T>(T data) where T : VolatileSerializedData
        {
            data.SenderUserId = UsersModel.CurrentUserId;

            if (data is IVolatileNeedSetBadge needSetBadge)
            {
                needSetBadge.SetBadgeData(UsersModel.CurrentBadge);
            }

            return SerializedData.Serialize(data);
        }

        /// <summary>
        /// Every message not yet read is a notification.
        /// </summary>
        public static int GetNumNotifications(List<VisibleMessageData> messages)
        {
            return messages.FindAll(m => !m.WasRead).Count;
        }

        public static bool HasNotification(List<VisibleMessageData> messages)
        {
            return messages.Exists(m => !m.WasRead);
        }
    }
}
