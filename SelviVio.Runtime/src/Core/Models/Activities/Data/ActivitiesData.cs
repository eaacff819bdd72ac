/*
 * Server-shared Firestore record listing the activities that are not sleeping;
 * ActivitiesModel.HandleActivitiesStates reads it.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;


namespace SelviVio.Runtime.Core.Models.Activities.Data
{
    [FirestoreData]
    public class ActivitiesData : ServerSharedData
    {
        [FirestoreProperty]
        public List<ActivityData> NonSleepingActivities { get; set; }  = new ();


        /// <summary>
        /// DataId is fixed to 5 on construction.
        /// </summary>
        public ActivitiesData () => DataId = 5;

        /// <summary>
        /// Linear search returning the first entry with that id, or null.
        /// </summary>
        public ActivityData FindNonSleepingActivity (int activityId)
        {
            foreach (var data in NonSleepingActivities)
                if (data.ActivityId == activityId)
                    return data;

            return null;
        }
    }
}
