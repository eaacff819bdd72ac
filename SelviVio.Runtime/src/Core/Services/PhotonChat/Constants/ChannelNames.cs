/*
 * Photon Chat channel-name prefixes forming a dot-separated tree in which each deeper prefix
 * extends a shorter one: ".hdn.v.a" starts with ".hdn.v", which starts with ".hdn". A prefix test
 * on a short prefix therefore also matches all longer ones, so HiddenPrefix matches every
 * volatile, server and session name, and VisiblePrefix matches VisibleUsersPrefix names.
 */
namespace SelviVio.Runtime.Core.Services.PhotonChat.Constants {

    public static class ChannelNames {

        public const string VisiblePrefix = ".vsb";

        public const string VisibleUsersPrefix = ".vsb.u";

        public const string HiddenPrefix = ".hdn";

        // ---

        public const string VolatilePrefix = ".hdn.v";

        public const string VolatileActivityPrefix = ".hdn.v.a";

        public const string VolatileNearbyRoomsPrefix = ".hdn.v.nr";

        public const string VolatileRoomPrefix = ".hdn.v.r";

        public const string VolatileSharedName = ".hdn.v.sh";

        private const string ServerPrefix = ".hdn.sr";

        public const string ServerSharedPrefix = ".hdn.sr.sh";

        public const string ServerActivityPrefix = ".hdn.sr.a";

        private const string SessionPrefix = ".hdn.ss";

        public const string SessionSharedPrefix = ".hdn.ss.sh";

        public const string SessionActivityPrefix = ".hdn.ss.a";

        public const string ShownNameIdMarker = ".shn:";
    }
}
