/*
 * Derives per-run values from the start server time of the activity's non-sleeping entry in the
 * shared ActivitiesData. That time gives a run identifier and the elapsed time since start. With
 * no such entry, the start time is taken as 0.
 */
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Firebase;

namespace SelviVio.Runtime.Activities.Model.Utils
{
    public static class ActivityTimeUtil
    {
        #region PropertiesAndFields

        private static ActivitiesData Activities => SharedModel.GetOrInitServer<ActivitiesData>(DataIds.Activities);

        #endregion

        public static long GetActivityStartId(int activityId)
        {
            // Start time is cast to long, so any fractional part is dropped before it is
            // multiplied by the fixed constant. With a start time of 0 the result equals
            // activityId. ScoreboardModel compares this value to detect a new run.
            return activityId + 0b111111111111111 * (long) GetStartServerTime(activityId);
        }

        public static float GetTimeFromStart(int activityId)
        {
            var startServerTime = GetStartServerTime(activityId);
            // Returns whatever FirebaseService.GetDeltaFromServerTime gives for this start time.
            return FirebaseService.GetDeltaFromServerTime(startServerTime);
        }

        #region Private methods

        private static double GetStartServerTime(int activityId)
        {
            return Activities.FindNonSleepingActivity(activityId)?.StartServerTime ?? 0;
        }

        #endregion
    }
}
