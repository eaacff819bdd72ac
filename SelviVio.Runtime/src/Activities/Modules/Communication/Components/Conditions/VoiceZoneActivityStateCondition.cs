/*
 * Activity state condition for the voice zone activity, using only the base state check.
 */
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Communication.Entities;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Conditions {
	public class VoiceZoneActivityStateCondition : BaseActivityStateCondition<VoiceZoneActivity> { }
}
