/*
 * Keeps static, process-wide activity state: registered activity objects with their ids grouped by
 * runtime type, optional settings providers by id, a lifecycle state per id, and two maps of
 * stored server and session data. Incoming data enters through the Handle overloads, which store
 * it and, only when the map reports an update, dispatch it on the bus that DataEvents exposes.
 * Every state change goes through ChangeActivityState, which records the new state and raises
 * OnActivityStateChanged. HandleActivitiesStates reconciles states for every id in the activity
 * enum against the server list of non-sleeping activities. ResetData and ResetDataFor reset only
 * the two data maps, leaving registrations and states untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Models.Activities.Interfaces;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.EventBus;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Runtime.Model;


namespace SelviVio.Runtime.Core.Models.Activities
{
    public static class ActivitiesModel
    {
        /// <summary>
        /// Raised with activity id, previous state and new state after every state change. It
        /// starts with an empty handler.
        /// </summary>
        public static event Action<int, ActivityState, ActivityState> OnActivityStateChanged
            = (_, _, _) =>
            {
            };


        /// <summary>
        /// Registered instances in registration order. The kind overload of GetActivitiesIds
        /// filters this list and sorts the result.
        /// </summary>
        private static readonly List<IActivity> Activities = new ();

        /// <summary>
        /// Read through GetOrDefault, so an id that was never changed falls back to that call's
        /// default.
        /// </summary>
        private static readonly Dictionary<int, ActivityState> ActivityStateById = new ();

        /// <summary>
        /// Filled only by the IActivityWithSettings overloads and kept apart from Activities.
        /// Registering the same id again replaces the earlier entry.
        /// </summary>
        private static readonly Dictionary<int, IActivityWithSettings> ActivityWithSettingsById = new ();

        private static readonly StoredDataContainersMap<ServerActivityData> DataContainersMapServer = new ();

        private static readonly StoredDataContainersMap<SessionActivityData> DataContainersMapSession = new ();

        private static readonly EventBus<ActivityStoredData> EventBus = new ();

        /// <summary>
        /// Keyed by the runtime type from GetType(), so GetActivitiesIds&lt;T&gt; finds only
        /// activities whose exact type is T, not subclasses. Ids are kept in registration order.
        /// </summary>
        private static readonly Dictionary<Type, List<int>> IdsByType = new ();


        public static bool CanHaveSettings (int activityId) => ActivityWithSettingsById.ContainsKey(activityId);

        /// <summary>
        /// The LINQ query is deferred, so each enumeration reflects the registrations at that
        /// moment. Ids come out in ascending order.
        /// </summary>
        public static IEnumerable<int> GetActivitiesIds (ActivityKind kind)
        {
            var ids = Activities
               .Where(e => e.ActivityKind == kind)
               .Select(e => e.GetActivityId())
               .OrderBy(id => id);

            return ids;
        }

        /// <summary>
        /// Unlike the kind overload, ids come in registration order, with no sorting.
        /// </summary>
        public static IEnumerable<int> GetActivitiesIds<T> () where T : class, IActivity, new() =>
            GetActivitiesIds(typeof(T));

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id that has no settings
        /// provider, so check CanHaveSettings first.
        /// </summary>
        public static GameObject GetSettingsPrefab (int activityId) =>
            ActivityWithSettingsById[activityId].GetSettingsPrefab();

        /// <summary>
        /// The id goes into its type's list before the instance is added to Activities.
        /// </summary>
        public static void RegisterActivity (IActivity activity)
        {
            CheckForDuplicatesIfEditor(activity);

            GetActivitiesIds(activity.GetType()).Add(activity.GetActivityId());

            Activities.Add(activity);
        }

        public static void RegisterActivity (IActivityWithSettings activity) =>
            ActivityWithSettingsById[activity.GetActivityId()] = activity;

        /// <summary>
        /// Removes the first matching id from the type list and the instance from Activities. Its
        /// state and stored data stay in place.
        /// </summary>
        public static void UnregisterActivity (IActivity activity)
        {
            GetActivitiesIds(activity.GetType()).Remove(activity.GetActivityId());

            Activities.Remove(activity);
        }

        public static void UnregisterActivity (IActivityWithSettings activity) =>
            ActivityWithSettingsById.Remove(activity.GetActivityId());

        private static void CheckForDuplicatesIfEditor (IActivity entity)
        {
        }

        private static List<int> GetActivitiesIds (Type type) => IdsByType.GetOrAddNew(type);


        public static IEventBusHandling<ActivityStoredData> DataEvents => EventBus;


        /// <summary>
        /// ActivityId is stamped on every call, so a freshly created container carries its owner
        /// id. Handle later uses that id as its key.
        /// </summary>
        public static TData GetOrInitServer<TData> (int activityId, int dataId) where TData : ServerActivityData, new()
        {
            var data = DataContainersMapServer.GetOrInit<TData>(activityId, dataId);

            data.ActivityId = activityId;

            return data;
        }

        public static TData GetOrInitSession<TData> (int activityId, int dataId)
            where TData : SessionActivityData, new()
        {
            var data = DataContainersMapSession.GetOrInit<TData>(activityId, dataId);

            data.ActivityId = activityId;

            return data;
        }

        /// <summary>
        /// Settings are ordinary server data stored under the fixed DataIds.ActivitySettings data
        /// id.
        /// </summary>
        public static T GetSettings<T> (int activityId) where T : BaseSettings, new() =>
            GetOrInitServer<T>(activityId, DataIds.ActivitySettings);

        /// <summary>
        /// Null is ignored. Listeners are notified only when UpdateIfNeed returns true for the
        /// data's own ActivityId.
        /// </summary>
        public static void Handle (ServerActivityData data)
        {
            if (data != null && DataContainersMapServer.UpdateIfNeed(data.ActivityId, data, true))
                EventBus.Dispatching.Dispatch(data);
        }

        public static void Handle (SessionActivityData data)
        {
            if (data != null && DataContainersMapSession.UpdateIfNeed(data.ActivityId, data, true))
                EventBus.Dispatching.Dispatch(data);
        }


        public static bool HasReceivedSettings (int activityId) => HasServerData(activityId, DataIds.ActivitySettings);

        public static bool HasServerData (int activityId, int dataId) => DataContainersMapServer.HasData(activityId, dataId);

        public static bool HasSessionData (int activityId, int dataId) =>
            DataContainersMapSession.HasData(activityId, dataId);

        /// <summary>
        /// Returns false when no TActivity is in the given state, when its settings have not
        /// arrived yet, or when the predicate fails. HasReceivedSettings is checked before
        /// GetSettings, so no empty settings container is created.
        /// </summary>
        public static bool HasSettingsWhere<TActivity, TSettings>
            (ActivityState state, Predicate<TSettings> predicate)
            where TActivity : class, IActivity, new()
            where TSettings : BaseSettings, new()
        {
            int? id = FindActivityId<TActivity>(state);

            return id != null && HasReceivedSettings(id.Value) && predicate(GetSettings<TSettings>(id.Value));
        }


        public static void ResetData ()
        {
            DataContainersMapServer.ResetData();
            DataContainersMapSession.ResetData();
        }

        public static void ResetDataFor (int activityId)
        {
            DataContainersMapServer.ResetDataFor(activityId);
            DataContainersMapSession.ResetDataFor(activityId);
        }


        /// <summary>
        /// Returns the first id, in registration order, whose state matches, or null if none does.
        /// </summary>
        public static int? FindActivityId<T> (ActivityState state) where T : class, IActivity, new()
        {
            foreach (int id in GetActivitiesIds<T>())
                if (GetActivityState(id) == state)
                    return id;

            return null;
        }


        public static ActivityState GetActivityState (int activityId) =>
            ActivityStateById.GetOrDefault(activityId);

        /// <summary>
        /// Unlike FinishActivityRunning, neither this nor StartActivityRunning checks the current
        /// state.
        /// </summary>
        public static void PrepareActivityRunning (int activityId) =>
            ChangeActivityState(activityId, ActivityState.PreparingToRun);


        public static void StartActivityRunning (int activityId) =>
            ChangeActivityState(activityId, ActivityState.Running);

        /// <summary>
        /// Any non-sleeping state becomes Waking, and a Sleeping activity stays Sleeping.
        /// </summary>
        public static void FinishActivityRunning (int activityId)
        {
            if (GetActivityState(activityId) != ActivityState.Sleeping)
                ChangeActivityState(activityId, ActivityState.Waking);
        }


        /// <summary>
        /// Covers ids 0 to count-1 of the activity enum. Example: count 3 with only id 1 listed. If
        /// id 1 is Sleeping it becomes Waking, and ids 0 and 2 become Sleeping if they are not
        /// already. A listed id that is Running keeps its state.
        /// </summary>
        public static void HandleActivitiesStates (ActivitiesData data)
        {
            int count = EnumModel.GetEnumCount<ActivityEnumAttribute>();

            for (var id = 0; id < count; id++)
            {
                ActivityState activityState = GetActivityState(id);
                bool shouldRun = data.FindNonSleepingActivity(id) != null;

                if (activityState == ActivityState.Sleeping && shouldRun)
                    ChangeActivityState(id, ActivityState.Waking);
                else if (activityState != ActivityState.Sleeping && !shouldRun)
                    ChangeActivityState(id, ActivityState.Sleeping);
            }
        }


        /// <summary>
        /// The previous state is read before it is overwritten. The event fires even when the new
        /// state equals the old one.
        /// </summary>
        private static void ChangeActivityState (int id, ActivityState state)
        {
            ActivityState previousState = GetActivityState(id);
            ActivityStateById[id] = state;

            OnActivityStateChanged?.Invoke(id, previousState, state);
        }
    }
}
