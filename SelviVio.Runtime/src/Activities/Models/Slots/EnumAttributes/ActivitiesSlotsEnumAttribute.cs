/*
 * Supplies the slot names as this enum attribute's persistent entries and allows sliding of those
 * entries.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;

namespace SelviVio.Runtime.Activities.Models.Slots.EnumAttributes
{
    public class ActivitiesSlotsEnumAttribute : BaseEnumAttribute
    {
        /// <summary>
        /// SlotsData._slotsId is tagged with this attribute, so these fourteen names are the slot
        /// choices for it.
        /// </summary>
        private static readonly List<string> Names = new()
        {
            "SidePanel",
            "OtherUserSubview",
            "Badge",
            "GameScreenSubviews",
            "AdminSuperButtons",
            "ActionsPanel",
            "MyCharacter",
            "OtherCharacter",
            "ChatTopPanel",
            "AdminSubviews",
            "Legacy_GameScreenSubviews",
            "TutorialPages",
            "PanelUserItem",
            "PanelUserItemBadge"
        };

        /// <summary>
        /// Returns the static list itself, not a copy, so any change a caller makes is seen by
        /// every use of this attribute.
        /// </summary>
        public override List<string> Persistent => Names;
        public override bool CanSlidePersistent => true;
    }
}
