/*
 * Builds and classifies chat channel names. Hidden names join a ChannelNames prefix with activity,
 * data or room ids, and ordinal prefix tests recognise them again. Building and testing read the
 * same prefixes, so a name built here matches the predicate for its prefix. Visible channel
 * objects are made from configured channel descriptions, from invitations, or from a user id
 * string. Public visible names carry a shown-name marker before the shown name id.
 */
using System;
using SelviVio.Runtime.Core.Services.PhotonChat.Constants;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils
{
    /// <summary>
    /// Channel names are a prefix from ChannelNames followed by ids, e.g. ".hdn.v.r12" for room 12
    /// and ".hdn.sr.a5.1" for data 1 of activity 5.
    /// </summary>
    public static class ChannelsUtil
    {
        /// <summary>
        /// Appears only between an activity id and a data id; a single id follows its prefix
        /// directly.
        /// </summary>
        private const char IdsSeparator = '.';

        /// <summary>
        /// Ready to filter name lists, for example with List.FindAll; a null name throws from
        /// StartsWith.
        /// </summary>
        public static readonly Predicate<string> PredicateServerActivity = n => StartsWith(n, ChannelNames.ServerActivityPrefix);
        public static readonly Predicate<string> PredicateSessionActivity = n => StartsWith(n, ChannelNames.SessionActivityPrefix);
        public static readonly Predicate<string> PredicateVolatileActivity = n => StartsWith(n, ChannelNames.VolatileActivityPrefix);
        public static readonly Predicate<string> PredicateVolatileNearbyRooms = n => StartsWith(n, ChannelNames.VolatileNearbyRoomsPrefix);
        public static readonly Predicate<string> PredicateVolatileRoom = n => StartsWith(n, ChannelNames.VolatileRoomPrefix);

        #region HIDDEN

        public static string GetServerActivityChannelName(int activityId, int dataId)
        {
            // Activity 5 with data 1 appends "5.1" to the prefix, because string concatenation
            // turns each id into its decimal text.
            return ChannelNames.ServerActivityPrefix + activityId + IdsSeparator + dataId;
        }

        public static string GetServerSharedChannelName(int dataId)
        {
            return ChannelNames.ServerSharedPrefix + dataId;
        }

        public static string GetSessionActivityChannelName(int activityId, int dataId)
        {
            return ChannelNames.SessionActivityPrefix + activityId + IdsSeparator + dataId;
        }

        public static string GetSessionSharedChannelName(int dataId)
        {
            return ChannelNames.SessionSharedPrefix + dataId;
        }

        public static string GetVolatileActivityChannelName(int activityId)
        {
            return ChannelNames.VolatileActivityPrefix + activityId;
        }

        public static string GetVolatileNearbyRoomsChannelName(int roomId)
        {
            return ChannelNames.VolatileNearbyRoomsPrefix + roomId;
        }

        public static string GetVolatileRoomChannelName(int roomId)
        {
            return ChannelNames.VolatileRoomPrefix + roomId;
        }

        public static string GetVolatileSharedChannelName()
        {
            return ChannelNames.VolatileSharedName;
        }

        public static bool IsHidden(string channelName)
        {
            return StartsWith(channelName, ChannelNames.HiddenPrefix);
        }

        public static bool IsVolatile(string channelName)
        {
            return StartsWith(channelName, ChannelNames.VolatilePrefix);
        }

        #endregion

        #region VISIBLE

        public static string GetUsersChannelName(int ownerUserId, string visibleName)
        {
            // Owner 42 with name "Team" gives the users prefix, "42", the marker, then "Team". Two
            // owners with the same visible name therefore get different channel names.
            return ChannelNames.VisibleUsersPrefix + ownerUserId + ChannelNames.ShownNameIdMarker + visibleName;
        }

        public static VisibleChannel GetVisibleChannel(MetaVisibleChannel channel)
        {
            // Configured names contain no owner id, so two descriptions with the same shown name
            // id map to one channel name.
            var channelName = ChannelNames.VisiblePrefix + ChannelNames.ShownNameIdMarker + channel._shownNameId;
            return new VisibleChannel(channelName, channel._shownNameId, channel._isPermanent, channel._isSpecial);
        }

        /// <summary>
        /// A users channel stays subscribed, so that its members get its messages while another
        /// channel is selected.
        /// </summary>
        public static VisibleChannel GetVisibleChannel(InviteToChannelData invite)
        {
            return new VisibleChannel(invite.ChannelName, invite.ShownNameId, true, false);
        }

        /// <summary>
        /// Private channel with the user whose id is given as string.
        /// </summary>
        public static VisibleChannel GetVisibleChannel(string withUserId)
        {
            // int.Parse throws on text that is not a whole number or lies outside the int range.
            // The channel name is the parsed number formatted again, so "007" becomes "7".
            return new VisibleChannel(int.Parse(withUserId));
        }

        public static bool IsSpecial(VisibleChannel channel)
        {
            return channel.IsSpecialChannel;
        }

        #endregion

        /// <summary>
        /// Ordinal comparison keeps the test case-sensitive and independent of the current culture.
        /// </summary>
        private static bool StartsWith(string channelName, string prefix)
        {
            return channelName.StartsWith(prefix, StringComparison.Ordinal);
        }
    }
}
