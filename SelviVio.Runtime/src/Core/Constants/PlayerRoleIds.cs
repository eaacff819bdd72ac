/*
 * Integer ids for player roles, numbered 1 to 13 without gaps.
 */
namespace SelviVio.Runtime.Core.Constants
{
    public static class PlayerRoleIds
    {
        public const int SanctionsAdmin = 1;
        public const int PlayerRolesAdmin = 2;
        public const int WeatherAdmin = 3;
        public const int SpecialObjectsAdmin = 4;
        public const int ActivitiesAdmin = 5;
        public const int PresentationsAdmin = 6;
        public const int VideosAdmin = 7;
        public const int SuperAdmin = 8;
        public const int SpeakersModerator = 9;
        public const int SpeakerMain = 10;
        public const int SpeakerAdditional = 11;
        public const int WantsAsk = 12;
        public const int Reserved = 13;

        /// <summary>
        /// The admin subset, ids 1 through 8. The moderator, speaker, WantsAsk and Reserved ids (9
        /// to 13) are not in it. The reference is readonly, but the elements can be written.
        /// </summary>
        public static readonly int[] AdminRoleIds =
        {
            SanctionsAdmin,
            PlayerRolesAdmin,
            WeatherAdmin,
            SpecialObjectsAdmin,
            ActivitiesAdmin,
            PresentationsAdmin,
            VideosAdmin,
            SuperAdmin
        };
    }
}
