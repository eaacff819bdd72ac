/*
 * Each time this object is enabled, it requests the team table poll from PollsModule through
 * CallNextFrame rather than calling it directly.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Activators
{
    public class TeamTablePollActivator : MonoBehaviour
    {
        private void OnEnable()
        {
            this.CallNextFrame(PollsModule.StartTeamTablePoll);
        }
    }
}
