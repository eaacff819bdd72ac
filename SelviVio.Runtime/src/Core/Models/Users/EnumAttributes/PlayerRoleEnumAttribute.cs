/*
 * Supplies the enum library's BaseEnumAttribute with a fixed list of player role names, exposed as
 * Persistent, and answers true for CanSlidePersistent.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;

namespace SelviVio.Runtime.Core.Models.Users.EnumAttributes
{
    public class PlayerRoleEnumAttribute : BaseEnumAttribute
    {
        /// <summary>
        /// Sixteen names, with the no-role entry at index 0. Persistent returns this same static
        /// list object, so any change made through it reaches every caller.
        /// </summary>
        private static readonly List<string> Names = new List<string>()
            {
                "Without Role",
                "SanctionsAdmin",
                "PlayerRolesAdmin",
                "WeatherAdmin",
                "SpecialObjectsAdmin",
                "ActivitiesAdmin",
                "PresentationsAdmin",
                "VideosAdmin",
                "SuperAdmin",
                "SpeakersModerator",
                "SpeakerMain",
                "SpeakerAdditional",
                "WantsAsk",
                "Reserved",
                "Business",
                "Vip",
            };

        public override List<string> Persistent => Names;
        public override bool CanSlidePersistent => true;
    }
}
