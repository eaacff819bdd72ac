/*
 * Integer ids for data slots, grouped by the comments into server, activity, session-activity,
 * shared and user sets. Numbering restarts within each group, so the same number names different
 * entries in different groups and has meaning only when its group is known. The four arrays gather
 * the ids that belong to each server or session, shared or user scope.
 */
namespace SelviVio.Runtime.Core.Constants
{
    public static class DataIds
    {
        //server settings ids
        public const int Universal = 0;
        public const int GameSettings = 1;
        public const int SpecialValues = 2;
        public const int AvatarLocal = 3;
        public const int BadgeLocal = 4;
        public const int DroneSettings = 5;
        public const int AdminSettings = 6;

        //activity settings ids
        public const int ActivitySettings = 1;
        public const int ActivityScoreboard = 2;
        public const int ActivityServerCustom0 = 3;
        public const int ActivityServerCustom1 = 4;
        public const int ActivityServerCustom2 = 5;

        /// <summary>
        /// A further set that again starts at 1 and overlaps the activity ids above.
        /// </summary>
        public const int ActivitySessionCustom0 = 1;
        public const int ActivitySessionCustom1 = 2;
        public const int ActivitySessionCustom2 = 3;

        //shared settings ids
        public const int EventSettings = 1;
        public const int VideoStreams = 2;
        public const int Weather = 3;
        public const int SpecialObjects = 4;
        public const int Activities = 5;
        public const int MaterialOverrides = 6;

        //user settings ids
        public const int BadgeFull = 1;
        /// <summary>
        /// Same value as BadgeFull, so any code that compares ids treats the two as one.
        /// </summary>
        public const int Badge = 1;
        public const int PlayerRoles = 2;
        public const int AvatarUser = 3;
        public const int Sit = 4;
        public const int RoomArea = 5;
        public const int Communication = 6;

        public static readonly int[] ServerSharedIds =
        {
            Universal,
            GameSettings,
            SpecialValues,
            AvatarLocal,
            BadgeLocal,
            DroneSettings,
            AdminSettings,
        };

        /// <summary>
        /// The literal 0 here and in the next two arrays has the same value as Universal.
        /// </summary>
        public static readonly int[] ServerUserIds =
        {
            0
        };

        public static readonly int[] SessionSharedIds =
        {
            0
        };

        /// <summary>
        /// Holds 0 followed by the user ids. BadgeFull is not listed by name, but its value is
        /// present through Badge.
        /// </summary>
        public static readonly int[] SessionUserIds =
        {
            0,
            Badge,
            PlayerRoles,
            AvatarUser,
            Sit,
            RoomArea,
            Communication,
        };
    }
}
