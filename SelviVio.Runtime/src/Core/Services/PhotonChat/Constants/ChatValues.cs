/*
 * Chat tuning values: a visible history of 20 messages, 10 old messages removed at a time, a
 * client message limit of 1, and a 0.1 subscribe interval.
 */
namespace SelviVio.Runtime.Core.Services.PhotonChat.Constants {

    public static class ChatValues {

        public const int VisibleNumHistory = 20;

        public const int NumOldMessagesToRemove = 10;

        public const int ChatClientMessageLimit = 1;

        public const float SubscribeInterval = 0.1f;
    }
}
