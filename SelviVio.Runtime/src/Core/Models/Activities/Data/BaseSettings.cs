/*
 * Common base for activity settings, stored as server activity data and required by
 * ActivitiesModel.GetSettings.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;


namespace SelviVio.Runtime.Core.Models.Activities.Data
{
    [FirestoreData]
    public abstract class BaseSettings : ServerActivityData
    {
    }
}
