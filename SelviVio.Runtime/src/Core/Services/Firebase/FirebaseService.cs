/*
 * Wraps FirebaseWrapper in one static service that handles sign-in and account records, event
 * lists, numeric user and document ids, per-platform launching data, a server clock, texture
 * uploads and event-scoped stored data. Init registers AuthStateHandler and starts the wrapper.
 * InitCachedUser then waits for the flag that the handler sets. Account and _accountEvents are
 * filled by RequestAccount and RequestAvailableEvents, and CreateStartEventData reads both when it
 * builds a start record. Document and storage paths are rebuilt on each access from AuthUserId,
 * the signed-in email or SharedModel.EventId, so they follow whatever user and event are current
 * at call time. Every request is asynchronous and reports back through success and fail callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Firebase.Constants;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.FirebaseLib.Runtime;
using PrinoNo.FirebaseLib.Runtime.Model.Data;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using Random = UnityEngine.Random;
using StartEventData = SelviVio.Runtime.Core.Models.Shared.Data.StartEventData;
using Values = SelviVio.Runtime.Core.Constants.Values;
using UserIdData = SelviVio.Runtime.Core.Services.Firebase.Model.Data.UserIdData;

namespace SelviVio.Runtime.Core.Services.Firebase
{
    /// <summary>
    /// Instance is touched only to host the coroutine in InitCachedUser; every other member is
    /// static and works without the MonoBehaviour being used.
    /// </summary>
    public class FirebaseService : BaseMonoService<FirebaseService>
    {
        public static string AuthEmail => FirebaseWrapper.AuthEmail;
        public static bool ExistAuthUser => FirebaseWrapper.ExistAuthUser;
        
        /// <summary>
        /// Set by AuthStateHandler on the first auth state callback and never cleared here;
        /// InitCachedUser waits on it.
        /// </summary>
        private static bool _cachedUserWasInit;
        
        private static string AuthUserId => FirebaseWrapper.AuthUserId;

        #region Auth Requesting

        /// <summary>
        /// Instance must exist, because the wait is started as a coroutine on it; onInit runs only
        /// after the wrapper has reported an auth state at least once.
        /// </summary>
        public static void InitCachedUser(Action onInit)
        {
            Instance.StartCoroutine(InitCachedUserRoutine(onInit));
        }

        public static void CreateUser(string email, string password, Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.CreateUser(email, password, onSuccess, onFail);
        }

        public static void SendEmailVerification(Action onSuccess = null, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.SendEmailVerification(onSuccess, onFail);
        }

        public static void SendPasswordReset(string email, Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.SendPasswordReset(email, onSuccess, onFail);
        }

        public static void SignIn(string email, string password, Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.SignIn(email, password, onSuccess, onFail);
        }

        public static void SignOut()
        {
            FirebaseWrapper.SignOut();
        }

        /// <summary>
        /// Marks the cached user as resolved even when nobody is signed in, so waiters are released
        /// either way. Only a signed-in user gets a server timestamp written to
        /// signInTimestamps/&lt;uid&gt;, and no callbacks are attached to that write.
        /// </summary>
        private static void AuthStateHandler()
        {
            _cachedUserWasInit = true;
            
            if (!ExistAuthUser)
                return;
            
            FirebaseWrapper.SetServerTime(SignInTimestampRef, null);
        }

        /// <summary>
        /// WaitUntil re-checks the flag every frame, so onInit can run at the earliest on the frame
        /// after the flag is set.
        /// </summary>
        private static IEnumerator InitCachedUserRoutine(Action onInit)
        {
            yield return new WaitUntil(() => _cachedUserWasInit);
            
            onInit.SafeInvoke();
        }

        #endregion

        #region Account Requesting

        /// <summary>
        /// Starts as an empty instance and is replaced wholesale by RequestAccount. Callers edit
        /// its fields and then call SetAccount to write the object back to accounts/&lt;uid&gt;.
        /// </summary>
        public static AccountData Account { get; private set; } = new AccountData();

        public static void RequestAccount(Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Get<AccountData>(
                AccountRef,
                account =>
                {
                    Account = account;
                    onSuccess.SafeInvoke();
                },
                onFail
            );
        }
        
        public static void SetAccount(Action onSuccess = null, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Set(AccountRef, Account, onSuccess, onFail);
        }

        public static void DeleteAccount(Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            // The Firestore account document is deleted first and the auth user only after that
            // succeeds. If the document delete fails, the auth user is kept and the same onFail
            // receives the failure.
            FirebaseWrapper.Delete(AccountRef, () => FirebaseWrapper.DeleteUser(onSuccess, onFail), onFail);
        }

        #endregion
        
        #region Service Initializing

        /// <summary>
        /// The handler is subscribed before the wrapper is initialised, so any auth state event
        /// raised during Init already reaches AuthStateHandler.
        /// </summary>
        public static void Init()
        {
            var appName = GetFirebaseAppName();
            
            FirebaseWrapper.OnAuthState += AuthStateHandler;
            FirebaseWrapper.Init(appName, Values.AppOptions);
        }
        
        #endregion
        
        #region Events Requesting

        public static List<EventData> AvailableEvents { get; } = new List<EventData>();
        
        /// <summary>
        /// Per-account event entries for the signed-in email. RequestAvailableEvents replaces it
        /// and resets it to empty when the fetch fails; both CreateStartEventData and FilterEvents
        /// read it.
        /// </summary>
        private static IEnumerable<AccountEventData> _accountEvents = Array.Empty<AccountEventData>();

        /// <summary>
        /// A matching account event overrides name, position and company only where its value is
        /// non-empty. For example, SpecialName "" falls back to Account.Name. Without a match the
        /// roles mask becomes 0. The user id comes from the locally stored LastUserId, so it
        /// reflects whatever RequestUserId last saved.
        /// </summary>
        public static StartEventData CreateStartEventData(EventData eventData)
        {
            StartEventData startEventData = new StartEventData();
            AccountEventData accountEventData = _accountEvents.FirstOrDefault(d => d.EventId == eventData.EventId);
            string specialName = accountEventData?.SpecialName;
            string specialPosition = accountEventData?.SpecialPosition;
            string specialCompany = accountEventData?.SpecialCompany;

            startEventData._userId = LastUserId;
            startEventData._userName = string.IsNullOrEmpty(specialName) ? Account.Name : specialName;
            startEventData._userPosition = string.IsNullOrEmpty(specialPosition) ? Account.Position : specialPosition;
            startEventData._userCompany = string.IsNullOrEmpty(specialCompany) ? Account.Company : specialCompany;
            startEventData._userPhotoUrl = Account.CustomPhotoUrl;
            startEventData._userPlayerRolesMask = accountEventData?.StartPlayerRolesMask ?? 0;
            startEventData._userEmail = AuthEmail;
            startEventData._eventId = eventData.EventId;
            startEventData._eventLocalizationNames = eventData.NameLocalizations;
            startEventData._contentStepsAddress = eventData.ContentStepsAddress;
            startEventData._eventVersion = eventData.EventVersion;
            startEventData._isPrivateEvent = eventData.IsPrivate;

            return startEventData;
        }

        /// <summary>
        /// A failure to load account events is not reported; the list is treated as empty and the
        /// events are still fetched. Private events then drop out of AvailableEvents, and only a
        /// failure of the events fetch reaches onFail.
        /// </summary>
        public static void RequestAvailableEvents(Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            GetAccountEvents(
                events =>
                {
                    _accountEvents = events;
                    
                    RequestFilteredEvents(onSuccess, onFail);
                },
                _ =>
                {
                    _accountEvents = Array.Empty<AccountEventData>();

                    RequestFilteredEvents(onSuccess, onFail);
                }
            );
        }

        public static void GetEvents(Action<IEnumerable<EventData>> onSuccess,
            Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Get(EventsRef, onSuccess, onFail);
        }
        
        public static void SetAccountEvent(string email, AccountEventData data, Action onSuccess,
            Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Set(GetAccountEventRef(email, data.EventId), data, onSuccess, onFail);
        }

        public static void SetEvent(EventData data, Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Set(GetEventRef(data.EventId), data, onSuccess, onFail);
        }

        /// <summary>
        /// With no signed-in email the callback receives an empty list straight away and no request
        /// is made.
        /// </summary>
        private static void GetAccountEvents(Action<IEnumerable<AccountEventData>> onSuccess, Action<FirebaseFail> onFail)
        {
            if (string.IsNullOrEmpty(AuthEmail))
            {
                onSuccess.SafeInvoke(Array.Empty<AccountEventData>());
                return;
            }
            
            FirebaseWrapper.Get(GetAccountEventsRef(AuthEmail), onSuccess, onFail);
        }
        
        private static void RequestFilteredEvents(Action onSuccess, Action<FirebaseFail> onFail)
        {
            GetEvents(
                events =>
                {
                    FilterEvents(events);
                    onSuccess.SafeInvoke();
                },
                onFail
            );
        }

        /// <summary>
        /// Keeps only events with EventsGeneration 1 and IsActual set. A private event is kept only
        /// if the account has an entry with the same id, so private event 5 needs an account event
        /// with EventId 5. The shared list is cleared first, so anyone holding AvailableEvents sees
        /// it refilled in place.
        /// </summary>
        private static void FilterEvents(IEnumerable<EventData> events)
        {
            AvailableEvents.Clear();
            
            List<int> accountEventIds = _accountEvents.Select(data => data.EventId).ToList();

            foreach (EventData eventData in events)
            {
                bool isActive = eventData.EventsGeneration == 1 && eventData.IsActual;

                if (!isActive)
                    continue;

                if (!eventData.IsPrivate || accountEventIds.Contains(eventData.EventId))
                    AvailableEvents.Add(eventData);
            }
        }
        
        #endregion
        
        #region Ids Requesting
        
        /// <summary>
        /// Valid id range for generated ids. Unity's integer Random.Range excludes its upper bound,
        /// so RandomId yields 32767..2147483645; MaxId itself can only be used when passed in as
        /// idToTry.
        /// </summary>
        private const int MinId = 32767;
        private const int MaxId = 2147483646;
        
        private static int RandomId => Random.Range(MinId, MaxId);
        
        public static void FindFreeEventId(Action<int> onSuccess, Action<FirebaseFail> onFail = null)
        {
            FindFreeDocId<EventData>(EventsRef, RandomId, onSuccess, onFail);
        }
        
        /// <summary>
        /// The id found is stored in the local SpecialValues record and saved, so LastUserId
        /// returns it in later sessions and as the first candidate for FindFreeUserId.
        /// </summary>
        public static void RequestUserId(Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            RequestUserId(
                userId =>
                {
                    SpecialValues.LastUserId = userId;
                    LocalModel.Save(SpecialValues);

                    onSuccess.Invoke();
                },
                onFail
            );
        }

        /// <summary>
        /// A signed-in user reads the map document ids/user/map/&lt;uid&gt; and reuses the Id
        /// stored there. Without a signed-in user, a free id is searched for starting from
        /// LastUserId, but nothing is written to reserve it.
        /// </summary>
        private static void RequestUserId(Action<int> onSuccess, Action<FirebaseFail> onFail)
        {
            if (ExistAuthUser)
            {
                FirebaseWrapper.Get(
                    IdsUserMapDocRef,
                    (UserIdData userIdData) => onSuccess.SafeInvoke(userIdData.Id),
                    fail => HandleIdsUserMapDocFail(fail, onSuccess, onFail)
                );
                
                return;
            }

            FindFreeUserId(onSuccess, onFail);
        }
        
        /// <summary>
        /// ResultIsNull means the user has no mapping yet, so a new id is found and recorded. Any
        /// other failure is passed to onFail unchanged.
        /// </summary>
        private static void HandleIdsUserMapDocFail(FirebaseFail fail, Action<int> onSuccess,
            Action<FirebaseFail> onFail)
        {
            if (fail == FirebaseFail.ResultIsNull)
            {
                FindFreeUserId(userId => SetUserId(userId, onSuccess, onFail), onFail);
                return;
            }

            onFail.SafeInvoke(fail);
        }
        
        /// <summary>
        /// Writes ids/user/used/&lt;id&gt; first and the user's map document second, and onSuccess
        /// fires only after both writes. If the second write fails, the used entry stays in place
        /// without a mapping.
        /// </summary>
        private static void SetUserId(int userId, Action<int> onSuccess, Action<FirebaseFail> onFail)
        {
            DocumentRefData idsUsedRef = IdsUserUsedRef.Child(userId);
            UserIdData userIdData = new UserIdData { Id = userId };
            
            FirebaseWrapper.Set(idsUsedRef, userIdData, () =>
            {
                FirebaseWrapper.Set(IdsUserMapDocRef, userIdData, () => onSuccess.SafeInvoke(userId), onFail);
            }, onFail);
        }

        private static void FindFreeUserId(Action<int> onSuccess, Action<FirebaseFail> onFail)
        {
            FindFreeDocId<UserIdData>(IdsUserUsedRef, LastUserId, onSuccess, onFail);
        }

        /// <summary>
        /// An out-of-range candidate, such as a LastUserId of 0 before any id is saved, is replaced
        /// with a random one. A successful read means the id is taken, so the method calls itself
        /// again with a new random id. It keeps retrying until a read returns ResultIsNull or fails
        /// some other way; there is no retry limit.
        /// </summary>
        private static void FindFreeDocId<T>(CollectionRefData colRef, int idToTry, Action<int> onSuccess,
            Action<FirebaseFail> onFail)
        {
            int id = idToTry >= MinId && idToTry <= MaxId ? idToTry : RandomId;

            FirebaseWrapper.Get(
                colRef.Child(id),
                (T _) => FindFreeDocId<T>(colRef, RandomId, onSuccess, onFail),
                fail => HandleDocIdFail(fail, id, onSuccess, onFail)
            );
        }
        
        /// <summary>
        /// Only the "no document" failure counts as success and returns the probed id; any other
        /// failure ends the search.
        /// </summary>
        private static void HandleDocIdFail(FirebaseFail fail, int id, Action<int> onSuccess, Action<FirebaseFail> onFail)
        {
            if (fail == FirebaseFail.ResultIsNull)
            {
                onSuccess.SafeInvoke(id);
                return;
            }
            
            onFail.SafeInvoke(fail);
        }

        #endregion
        
        #region Launching Requesting
        
        /// <summary>
        /// Reads launching/&lt;platform&gt; for the platform the build was compiled for; the
        /// overload below takes any platform, and the document key is the enum name.
        /// </summary>
        public static void GetLaunching(Action<LaunchingData> onSuccess, Action<FirebaseFail> onFail = null)
        {
            GetLaunching(ApplicationUtil.CompilationPlatform, onSuccess, onFail);
        }

        public static void GetLaunching(RuntimePlatform platform, Action<LaunchingData> onSuccess, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Get(GetLaunchingRef(platform), onSuccess, onFail);
        }
        
        #endregion
        
        #region Server Time Requesting

        public static bool WasServerTimeReceived { get; private set; }

        public static void RequestServerTime()
        {
            FirebaseWrapper.GetServerTime(TimestampsRef, GetTimeHandler);
        }
        
        /// <summary>
        /// Seconds elapsed between the given server timestamp and the current server clock
        /// estimate.
        /// </summary>
        public static float GetDeltaFromServerTime(double serverTime) => (float)(GetServerTime() - serverTime);

        /// <summary>
        /// After a server time arrives, the result is extrapolated with Unity's real-time clock.
        /// For example, server 1000.0 received at realtime 5.0 and read at realtime 12.5 gives
        /// 1007.5. Before that, the local UTC clock in seconds is used.
        /// </summary>
        public static double GetServerTime()
        {
            return WasServerTimeReceived
                ? _lastServerTime + Time.realtimeSinceStartup - _realtimeServerTimeReceived
                : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000d;
        }

        /// <summary>
        /// Stores the server time together with the local real-time reading taken at the same
        /// moment; GetServerTime needs both values.
        /// </summary>
        private static void GetTimeHandler(DateTimeOffset offset)
        {
            _lastServerTime = offset.ToUnixTimeMilliseconds() / 1000d;
            _realtimeServerTimeReceived = Time.realtimeSinceStartup;
            WasServerTimeReceived = true;
        }

        private static double _lastServerTime;
        private static float _realtimeServerTimeReceived;
        
        #endregion
        
        #region Storage Requesting
        
        public static void UploadAvatar(Texture2D texture, Action<string> onSuccess, Action<FirebaseFail> onFail = null)
        {
            UploadTexture(texture, TextureEncoding.Png, StorageAvatarRef, onSuccess, onFail);
        }

        public static void UploadShared(int id, Texture2D texture, TextureEncoding encoding, Action<string> onSuccess,
            Action<FirebaseFail> onFail = null)
        {
            // Any encoding other than Png gets a .jpg name. For example, id 42 with Png uploads to
            // e/<EventId>/sh/42.png, under the event that is current at call time.
            string fileName = string.Format(encoding == TextureEncoding.Png ? "{0}.png" : "{0}.jpg", id);
            StorageRefData fileRef = StorageSharedRef.Child(fileName);

            UploadTexture(texture, encoding, fileRef, onSuccess, onFail);
        }

        /// <summary>
        /// The encoding picks both the encoded bytes and the matching content-type metadata, so the
        /// two always agree.
        /// </summary>
        private static void UploadTexture(Texture2D texture, TextureEncoding encoding, StorageRefData storageRef,
            Action<string> onSuccess, Action<FirebaseFail> onFail)
        {
            byte[] bytes = texture.EncodeTexture(encoding);
            MetadataData metadata = encoding == TextureEncoding.Png ? StorageMetadata.ImagePng : StorageMetadata.ImageJpg;

            FirebaseWrapper.PutFile(storageRef, bytes, metadata, onSuccess, onFail);
        }
        
        #endregion
        
        #region Stored Requesting

        public static void GetActivity<TResult>(int activityId, int dataId, Action<TResult> onSuccess,
            Action<FirebaseFail> onFail = null)
            where TResult : ActivityStoredData
        {
            // Activity data lives at
            // eventsRelated/<EventId>/activities/<activityId>/data/<dataId>, scoped to the current
            // SharedModel event.
            FirebaseWrapper.Get(GetActivityDataRef(activityId, dataId), onSuccess, onFail);
        }
        
        public static void SetActivity(ActivityStoredData data, Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Set(GetActivityDataRef(data.ActivityId, data.DataId), data, onSuccess, onFail);
        }

        public static void GetShared<TResult>(int dataId, Action<TResult> onSuccess, Action<FirebaseFail> onFail = null)
            where TResult : SharedStoredData
        {
            FirebaseWrapper.Get(GetSharedDataRef(dataId), onSuccess, onFail);
        }

        public static void SetShared(SharedStoredData data, Action onSuccess, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Set(GetSharedDataRef(data.DataId), data, onSuccess, onFail);
        }

        public static void GetUser<TResult>(int userId, int dataId, Action<TResult> onSuccess,
            Action<FirebaseFail> onFail = null)
            where TResult : UserStoredData
        {
            // User data follows the same layout under users/<userId>/data/<dataId> in the current
            // event.
            FirebaseWrapper.Get(GetUserDataRef(userId, dataId), onSuccess, onFail);
        }

        public static void SetUser(UserStoredData data, Action onSuccess = null, Action<FirebaseFail> onFail = null)
        {
            FirebaseWrapper.Set(GetUserDataRef(data.UserId, data.DataId), data, onSuccess, onFail);
        }

        /// <summary>
        /// The platform enum's name is the document key, so renaming an enum value would change
        /// which document is read.
        /// </summary>
        protected static DocumentRefData GetLaunchingRef(RuntimePlatform platform)
        {
            return LaunchingRef.Child(platform.ToString());
        }
        
        /// <summary>
        /// Recomputed on every access from AuthUserId, so it always points at the currently
        /// signed-in user's account document.
        /// </summary>
        private static DocumentRefData AccountRef => AccountsRef.Child(AuthUserId);
        
        /// <summary>
        /// Reads SharedModel.EventId at call time; every activity, shared and user data path hangs
        /// off this reference.
        /// </summary>
        private static DocumentRefData EventRelatedRef => EventsRelatedRef.Child(SharedModel.EventId);

        private static readonly CollectionRefData AccountsRef =
            FirebaseWrapper.CollectionRef("accounts");

        private static readonly CollectionRefData AccountsEventsRef =
            FirebaseWrapper.CollectionRef("accountsEvents");

        private static readonly CollectionRefData EventsRef =
            FirebaseWrapper.CollectionRef("events");

        private static readonly CollectionRefData EventsRelatedRef =
            FirebaseWrapper.CollectionRef("eventsRelated");
        
        private static readonly CollectionRefData IdsRef = FirebaseWrapper.CollectionRef("ids");
        private static readonly DocumentRefData IdsUserRef = IdsRef.Child("user");

        private static readonly CollectionRefData IdsUserMapRef =
            IdsUserRef.Child("map");

        private static readonly CollectionRefData IdsUserUsedRef =
            IdsUserRef.Child("used");

        private static readonly CollectionRefData LaunchingRef =
            FirebaseWrapper.CollectionRef("launching");

        /// <summary>
        /// One mapping document per auth uid, holding that user's numeric id.
        /// </summary>
        private static DocumentRefData IdsUserMapDocRef => IdsUserMapRef.Child(AuthUserId);

        private static readonly CollectionRefData SignInTimestampsRef =
            FirebaseWrapper.CollectionRef("signInTimestamps");
        
        private static DocumentRefData SignInTimestampRef => SignInTimestampsRef.Child(AuthUserId);
        
        private static readonly CollectionRefData TimestampsRef =
            FirebaseWrapper.CollectionRef("timestamps");
        
        private static readonly StorageRefData StorageAccountsRef = FirebaseWrapper.StorageRef("accounts");
        private static StorageRefData StorageAccountRef => StorageAccountsRef.Child(AuthUserId);
        private static StorageRefData StorageAvatarRef => StorageAccountRef.Child("avatar.png");

        private static readonly StorageRefData StorageEventsRef = FirebaseWrapper.StorageRef("e");
        private static StorageRefData StorageEventRef => StorageEventsRef.Child(SharedModel.EventId);
        private static StorageRefData StorageSharedRef => StorageEventRef.Child("sh");

        private static DocumentRefData GetAccountEventRef(string email, int eventId)
        {
            return GetAccountEventsRef(email).Child(eventId);
        }

        /// <summary>
        /// Account events are keyed by email, not by uid: accountsEvents/&lt;email&gt;/events.
        /// </summary>
        private static CollectionRefData GetAccountEventsRef(string email)
        {
            return AccountsEventsRef.Child(email).Child("events");
        }
        
        private static DocumentRefData GetActivityDataRef(int activityId, int dataId)
        {
            return GetDocumentRef(GetActivitiesDataRef(), activityId, dataId);
        }

        private static CollectionRefData GetActivitiesDataRef()
        {
            return EventRelatedRef.Child("activities");
        }

        private static DocumentRefData GetEventRef(int eventId)
        {
            return EventsRef.Child(eventId);
        }
        
        private static DocumentRefData GetSharedDataRef(int dataId)
        {
            return GetSharedDataRef().Child(dataId);
        }

        private static CollectionRefData GetSharedDataRef()
        {
            return EventRelatedRef.Child("shared");
        }

        private static CollectionRefData GetUsersDataRef()
        {
            return EventRelatedRef.Child("users");
        }
        
        private static DocumentRefData GetUserDataRef(int userId, int dataId)
        {
            return GetDocumentRef(GetUsersDataRef(), userId, dataId);
        }
        
        /// <summary>
        /// Builds colRef/&lt;containerId&gt;/data/&lt;dataId&gt;. For example, activity 3 with data
        /// 7 gives eventsRelated/&lt;EventId&gt;/activities/3/data/7.
        /// </summary>
        private static DocumentRefData GetDocumentRef(CollectionRefData colRef, int containerId, int dataId)
        {
            return colRef.Child(containerId).Child("data").Child(dataId);
        }

        /// <summary>
        /// The editor and non-macOS builds use fixed names. On macOS the name is taken from the app
        /// bundle instead.
        /// </summary>
        private static string GetFirebaseAppName()
        {
            if (Application.isEditor)
                return "isEditor_selviVio";
            
            if (!ApplicationUtil.IsOSX)
                return "selviVio";

            return GetFirebaseAppNameOSX();
        }

        private static string GetFirebaseAppNameOSX()
        {
            // Takes the first path segment ending in .app, in any letter case, and drops the
            // extension. For example, /Applications/Foo.app/Contents gives "Foo"; with no such
            // segment the default name is used.
            string[] pathParts = Application.dataPath.Split(Path.DirectorySeparatorChar);

            foreach (string part in pathParts)
            {
                if (part.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
                {
                    return Path.GetFileNameWithoutExtension(part);
                }
            }

            return "selviVio";
        }
        
        private static int LastUserId => SpecialValues.LastUserId;
        /// <summary>
        /// Fetches the locally stored record, creating it if it is missing; LastUserId reads from
        /// it and the public RequestUserId writes to it.
        /// </summary>
        private static SpecialValuesData SpecialValues => LocalModel.GetOrInit<SpecialValuesData>(DataIds.SpecialValues);

        #endregion
    }
}
