/*
 * Broadcast state condition bound to voice broadcast settings and activity, inheriting the
 * allow-questions check.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Entities;
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Conditions {
    public class VoiceBroadcastActivityStateCondition : BaseBroadcastActivityStateCondition<VoiceBroadcastSettings, VoiceBroadcastActivity> { }
}
