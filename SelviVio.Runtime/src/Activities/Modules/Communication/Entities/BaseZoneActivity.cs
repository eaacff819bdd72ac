/*
 * Zone channel that stays joined for as long as the activity runs. It joins right after the base
 * subscribes to pause events, checks the user limit after the configured delay, and leaves when
 * the activity finishes. Settings.Zone supplies the options for the base's distance muting.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;

namespace SelviVio.Runtime.Activities.Modules.Communication.Entities
{
    public abstract class BaseZoneActivity<T> : BaseCommunicationActivity<T> where T : BaseZoneSettings, new()
    {
        protected override CommunicationKind Kind => CommunicationKind.Zone;
        protected override ZoneOptionsData ZoneOptions => Settings.Zone;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            EnsureJoin();
            ProcessUsersLimitAfterDelay();
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();

            EnsureLeave();
        }
    }
}
