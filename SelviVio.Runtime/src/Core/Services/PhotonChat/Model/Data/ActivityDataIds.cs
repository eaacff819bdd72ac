using System.Collections.Generic;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Data
{
    /// <summary>
    /// A running activity with the ids of its server and session data, each of which has a channel.
    /// </summary>
    public class ActivityDataIds
    {
        public ActivityDataIds(int activityId, List<int> serverDataIds, List<int> sessionDataIds)
        {
            ActivityId = activityId;
            ServerDataIds = serverDataIds;
            SessionDataIds = sessionDataIds;
        }

        public int ActivityId { get; }
        public List<int> ServerDataIds { get; }
        public List<int> SessionDataIds { get; }
    }
}
