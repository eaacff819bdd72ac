/*
 * Keeps user video entries in two indexes, one by communication kind and video kind and one by
 * user id. OnUserVideosChanged is raised once whenever an add or remove reports a change in either
 * index. Only Basic videos enter the per-user index, so lookups by user id see just those. The
 * lists live in the shared CommunicationModel fields and are reached through its GetUserVideosBy
 * helpers.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.VO;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Core.Models.Communication
{
    public static partial class CommunicationModel
    {
        public static void EnsureVideoAdded(UserVideo userVideo)
        {
            // Both helpers are called into locals before the test, so the per-user index is still
            // updated when the per-kind update already returned true; an inline || would skip the
            // second call.
            var ensuredByKind = EnsureVideoAddedByKind(userVideo);
            var ensuredByUserId = EnsureVideoAddedByUserId(userVideo);
            if (ensuredByKind || ensuredByUserId)
            {
                OnUserVideosChanged.SafeInvoke();
            }
        }

        public static void EnsureVideoRemoved(UserVideo userVideo)
        {
            var ensuredByKind = EnsureVideoRemovedByKind(userVideo);
            var ensuredByUserId = EnsureVideoRemovedByUserId(userVideo);
            if (ensuredByKind || ensuredByUserId)
            {
                OnUserVideosChanged.SafeInvoke();
            }
        }

        public static IReadOnlyList<UserVideo> GetUserVideos(CommunicationKind kind, UserVideoKind videoKind)
        {
            return GetUserVideosBy(kind, videoKind);
        }

        public static bool TryGetUserVideo(int userId, out UserVideo userVideo)
        {
            var userVideos = GetUserVideosBy(userId);
            var result = userVideos.Count > 0;
            // The first Basic video stored for the user is returned; with none, the out value is
            // default and the result is false.
            userVideo = result ? userVideos[0] : default;
            return result;
        }

        #region Helpers

        private static bool EnsureVideoAddedByKind(UserVideo userVideo)
        {
            var userVideos = GetUserVideosBy(userVideo.Kind, userVideo.VideoKind);
            return userVideos.EnsureAdded(userVideo);
        }

        private static bool EnsureVideoAddedByUserId(UserVideo userVideo)
        {
            var isCommon = userVideo.VideoKind == UserVideoKind.Basic;
            var userVideos = GetUserVideosBy(userVideo.UserId);
            // Non-Basic videos short-circuit out before EnsureAdded runs, so they never enter the
            // per-user list and this returns false for them.
            return isCommon && userVideos.EnsureAdded(userVideo);
        }

        private static bool EnsureVideoRemovedByKind(UserVideo userVideo)
        {
            var userVideos = GetUserVideosBy(userVideo.Kind, userVideo.VideoKind);
            return userVideos.Remove(userVideo);
        }

        private static bool EnsureVideoRemovedByUserId(UserVideo userVideo)
        {
            var isCommon = userVideo.VideoKind == UserVideoKind.Basic;
            var userVideos = GetUserVideosBy(userVideo.UserId); ;
            // Mirrors the add path, so a non-Basic video is never removed from a per-user list,
            // where it could not have been added.
            return isCommon && userVideos.Remove(userVideo);
        }

        #endregion
    }
}
