/*
 * Declares video sessions in three groups, each with Prepare, Join and Leave: broadcasts and zones
 * keyed by an int id, and calls keyed by a creator id plus creation ticks. Prepare takes video and
 * voice options, and broadcasts also take broadcast options. The interface itself enforces no
 * calling order. A fourth member lists the screen-share variants.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Communication.Data;
using PrinoNo.AgoraLib.Runtime.Model.VO;

namespace SelviVio.Runtime.Core.Models.Communication.Interfaces {

    public interface IVideoCommunication {

        // ---

        void PrepareVideoBroadcast(
                int id,
                VideoOptionsData video,
                VoiceOptionsData voice,
                BroadcastOptionsData broadcast);

        /// <summary>
        /// channelName is an out parameter, so every implementation must assign it before returning
        /// normally.
        /// </summary>
        void JoinVideoBroadcast(int id, out string channelName);

        void LeaveVideoBroadcast(int id);

        // ---

        void PrepareVideoCall(
                int idCreator,
                long creationTicks,
                VideoOptionsData video,
                VoiceOptionsData voice);

        /// <summary>
        /// The creator id and creation ticks together identify one call, so two calls by the same
        /// creator differ by their ticks.
        /// </summary>
        void JoinVideoCall(int idCreator, long creationTicks, out string channelName);

        void LeaveVideoCall(int idCreator, long creationTicks);

        // ---

        void PrepareVideoZone(
                int id,
                VideoOptionsData video,
                VoiceOptionsData voice);

        void JoinVideoZone(int id, out string channelName);

        void LeaveVideoZone(int id);

        // ---

        IReadOnlyList<ScreenShareVariant> GetScreenShareVariants();
    }
}
