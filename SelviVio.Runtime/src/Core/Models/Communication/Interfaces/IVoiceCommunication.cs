/*
 * Mirrors the video contract for voice only: broadcasts, calls and zones each get Prepare, Join
 * and Leave, with the same id and ticks keys, and Prepare takes only voice options plus broadcast
 * options where needed.
 */
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Core.Models.Communication.Interfaces {

    public interface IVoiceCommunication {

        // ---

        void PrepareVoiceBroadcast(
                int id,
                VoiceOptionsData voice,
                BroadcastOptionsData broadcast);

        void JoinVoiceBroadcast(int id, out string channelName);

        void LeaveVoiceBroadcast(int id);

        // ---

        void PrepareVoiceCall(
                int idCreator,
                long creationTicks,
                VoiceOptionsData voice);

        /// <summary>
        /// Join hands back the channel name through an out parameter, which the implementation must
        /// assign before returning.
        /// </summary>
        void JoinVoiceCall(int idCreator, long creationTicks, out string channelName);

        void LeaveVoiceCall(int idCreator, long creationTicks);

        // ---

        void PrepareVoiceZone(
                int id,
                VoiceOptionsData voice);

        void JoinVoiceZone(int id, out string channelName);

        void LeaveVoiceZone(int id);
    }
}
