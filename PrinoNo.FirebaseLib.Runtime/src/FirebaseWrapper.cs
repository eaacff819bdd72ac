/*
 * Wraps Firebase Auth, Firestore and Storage behind a static facade whose public methods forward
 * to a private IImpl instance, which is always a DefaultImpl. Each DefaultImpl operation builds a
 * Task from the Firebase SDK and hands it to ProcessTask. ProcessTask continues on the main thread
 * and turns cancellation, exceptions and null results into FirebaseFail codes for the onFail
 * callback. All Firebase handles are static fields assigned by Init, so Init must run before any
 * other call. Firestore and Storage references are cached per wrapper object in dictionaries that
 * are only ever added to. WebImpl holds JSON helpers whose contract resolver serializes only
 * properties marked with FirestorePropertyAttribute.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Firebase;
using Firebase.Auth;
using Firebase.Extensions;
using Firebase.Firestore;
using Firebase.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.FirebaseLib.Runtime.Model.Data;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using FirebaseException = Firebase.FirebaseException;

#endregion

namespace PrinoNo.FirebaseLib.Runtime
{
	public static class FirebaseWrapper
	{
		public static string AuthEmail => Impl.AuthEmail;
		public static string AuthUserId => Impl.AuthUserId;
		public static bool ExistAuthUser => Impl.ExistAuthUser;
		/// <summary>
		/// Starts with an empty handler, so the event always has a subscriber; DefaultImpl raises
		/// it whenever the auth StateChanged event fires.
		/// </summary>
		public static event Action OnAuthState = () => { };

		/// <summary>
		/// Every collection reference is derived from the one shared RootDocument, so callers never
		/// build paths from scratch.
		/// </summary>
		public static CollectionRefData CollectionRef(string name)
		{
			return RootDocument.Child(name);
		}

		public static StorageRefData StorageRef(string name)
		{
			return RootStorage.Child(name);
		}

		/// <summary>
		/// Must be called once before any other member, because it assigns the static Firebase
		/// handles that every other DefaultImpl method reads.
		/// </summary>
		public static void Init(string appName, AppOptionsData optionsData)
		{
			Impl.Init(appName, optionsData);
		}

		public static void CreateUser(string email, string password, Action onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.CreateUser(email, password, onSuccess, onFail);
		}

		public static void DeleteUser(Action onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.DeleteUser(onSuccess, onFail);
		}

		public static void SendEmailVerification(Action onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.SendEmailVerification(onSuccess, onFail);
		}

		public static void SendPasswordReset(string email, Action onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.SendPasswordReset(email, onSuccess, onFail);
		}

		public static void SignIn(string email, string password, Action onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.SignIn(email, password, onSuccess, onFail);
		}

		public static void SignOut()
		{
			Impl.SignOut();
		}

		/// <summary>
		/// For a reference type T, a missing document arrives as FirebaseFail.ResultIsNull rather
		/// than as a success with null.
		/// </summary>
		public static void Get<T>(DocumentRefData docRef, Action<T> onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.Get(docRef, onSuccess, onFail);
		}

		public static void Get<T>(CollectionRefData colRef, Action<IEnumerable<T>> onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.Get(colRef, onSuccess, onFail);
		}

		public static void GetServerTime(CollectionRefData colRef, Action<DateTimeOffset> onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.GetServerTime(colRef, onSuccess, onFail);
		}

		public static void Set<T>(DocumentRefData docRef, T data, Action onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.Set(docRef, data, onSuccess, onFail);
		}

		public static void SetServerTime(DocumentRefData docRef, Action onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.SetServerTime(docRef, onSuccess, onFail);
		}

		public static void Delete(DocumentRefData docRef, Action onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.Delete(docRef, onSuccess, onFail);
		}

		public static void PutFile(StorageRefData storageRef, byte[] bytes, MetadataData meta, Action<string> onSuccess, Action<FirebaseFail> onFail = null)
		{
			Impl.PutFile(storageRef, bytes, meta, onSuccess, onFail);
		}

		/// <summary>
		/// The only place that chooses the implementation; it always returns a DefaultImpl.
		/// </summary>
		private static IImpl CreateImpl()
		{
			return new DefaultImpl();
		}

		private static readonly DocumentRefData RootDocument = new DocumentRefData();
		private static readonly StorageRefData RootStorage = new StorageRefData();
		/// <summary>
		/// Static initializers run in text order, so both root references exist before the
		/// implementation is created.
		/// </summary>
		private static readonly IImpl Impl = CreateImpl();

		private class DefaultImpl : IImpl
		{
			/// <summary>
			/// Gives an empty string when Init has not run or no user is signed in; otherwise the
			/// address is lowercased.
			/// </summary>
			string IImpl.AuthEmail => (_firebaseAuth?.CurrentUser?.Email ?? string.Empty).ToLower();
			string IImpl.AuthUserId => _firebaseAuth?.CurrentUser?.UserId ?? string.Empty;
			bool IImpl.ExistAuthUser => _firebaseAuth?.CurrentUser != null;

			void IImpl.CreateUser(string email, string password, Action onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskCreateUser(email, password), onSuccess, onFail);
			}

			void IImpl.DeleteUser(Action onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskDeleteUser(), onSuccess, onFail);
			}

			void IImpl.SendEmailVerification(Action onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskSendEmailVerification(), onSuccess, onFail);
			}

			void IImpl.SendPasswordReset(string email, Action onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskSendPasswordReset(email), onSuccess, onFail);
			}

			void IImpl.SignIn(string email, string password, Action onSuccess, Action<FirebaseFail> onFail)
			{
				// A user whose e-mail is not verified stays signed in but is reported as a fail.
				ProcessTask(TaskSignIn(email, password), () =>
				{
					// Runs inside the ProcessTask continuation, so this check happens on the main
					// thread after sign-in has succeeded and CurrentUser is set.
					if (_firebaseAuth.CurrentUser.IsEmailVerified)
						onSuccess.SafeInvoke();
					else
						onFail.SafeInvoke(FirebaseFail.UserEmailNotVerified);
				}, onFail);
			}

			void IImpl.SignOut()
			{
				// Signs out synchronously with no callbacks; the resulting state change reaches
				// callers only through OnAuthState.
				_firebaseAuth.SignOut();
			}

			private static async Task TaskCreateUser(string email, string password)
			{
				await _firebaseAuth.CreateUserWithEmailAndPasswordAsync(email, password);
			}

			/// <summary>
			/// Acts on the signed-in user, so a user must be signed in; a stale login surfaces as
			/// FirebaseFail.RequiresRecentLogin through HandleException.
			/// </summary>
			private static async Task TaskDeleteUser()
			{
				await _firebaseAuth.CurrentUser.DeleteAsync();
			}

			private static async Task TaskSendEmailVerification()
			{
				await _firebaseAuth.CurrentUser.SendEmailVerificationAsync();
			}

			private static async Task TaskSendPasswordReset(string email)
			{
				await _firebaseAuth.SendPasswordResetEmailAsync(email);
			}

			private static async Task TaskSignIn(string email, string password)
			{
				await _firebaseAuth.SignInWithEmailAndPasswordAsync(email, password);
			}

			/// <summary>
			/// Subscribed to FirebaseAuth.StateChanged in Init and forwards each change to the
			/// public OnAuthState event.
			/// </summary>
			private static void AuthStateHandler(object sender, EventArgs e)
			{
				OnAuthState.SafeInvoke();
			}

			/// <summary>
			/// These four handles are assigned only in Init and read by every operation below.
			/// </summary>
			private static FirebaseApp _firebaseApp;
			private static FirebaseAuth _firebaseAuth;
			private static FirebaseFirestore _firebaseFirestore;
			private static FirebaseStorage _firebaseStorage;

			void IImpl.Init(string appName, AppOptionsData optionsData)
			{
				AppOptions appOptions = Convert(optionsData);
				// The default app is created with the same options before the named app, whose
				// instance is the one the services below are taken from.
				FirebaseApp.Create(appOptions, FirebaseApp.DefaultName);
				_firebaseApp = FirebaseApp.Create(appOptions, appName);
				_firebaseAuth = FirebaseAuth.GetAuth(_firebaseApp);
				_firebaseFirestore = FirebaseFirestore.GetInstance(_firebaseApp);
				_firebaseStorage = FirebaseStorage.GetInstance(_firebaseApp);
				_firebaseAuth.StateChanged += AuthStateHandler;
				// With local persistence off and reads requesting Source.Server, document data
				// comes from the server rather than from an offline cache.
				_firebaseFirestore.Settings.PersistenceEnabled = false;
			}

			/// <summary>
			/// An empty DatabaseURL becomes null; any other value is parsed as a Uri, which throws
			/// if the text is not a valid absolute URI.
			/// </summary>
			private static AppOptions Convert(AppOptionsData optionsData)
			{
				return new AppOptions
				{
					ApiKey = optionsData.ApiKey,
					AppId = optionsData.AppId,
					DatabaseUrl = optionsData.DatabaseURL.Length > 0 ? new Uri(optionsData.DatabaseURL) : null,
					MessageSenderId = optionsData.MessageSenderId,
					ProjectId = optionsData.ProjectId,
					StorageBucket = optionsData.StorageBucket
				};
			}

			/// <summary>
			/// The callbacks run on the main thread through ContinueWithOnMainThread. Cancellation
			/// is reported as Unavailable, a fault goes to HandleException, and a completed result
			/// goes to HandleResult. Being async void, it returns to the caller before the task
			/// finishes.
			/// </summary>
			private static async void ProcessTask<T>(Task<T> task, Action<T> onSuccess, Action<FirebaseFail> onFail)
			{
				await task.ContinueWithOnMainThread(t =>
				{
					if (t.IsCanceled)
					{
						onFail.SafeInvoke(FirebaseFail.Unavailable);
					}
					else if (t.Exception == null)
					{
						HandleResult(t.Result, onSuccess, onFail);
					}
					else
					{
						HandleException(t.Exception, onFail);
					}
				});
			}

			/// <summary>
			/// Same flow as the generic overload, but a completed task has no result to check and
			/// goes straight to onSuccess.
			/// </summary>
			private static async void ProcessTask(Task task, Action onSuccess, Action<FirebaseFail> onFail)
			{
				await task.ContinueWithOnMainThread(t =>
				{
					if (t.IsCanceled)
					{
						onFail.SafeInvoke(FirebaseFail.Unavailable);
					}
					else if (t.Exception == null)
					{
						onSuccess.SafeInvoke();
					}
					else
					{
						HandleException(t.Exception, onFail);
					}
				});
			}

			/// <summary>
			/// Only a null result fails. For example, TaskGetDocument returns default for a missing
			/// document: a class T gives null and ResultIsNull, while a struct T gives its default
			/// value to onSuccess.
			/// </summary>
			private static void HandleResult<T>(T result, Action<T> onSuccess, Action<FirebaseFail> onFail)
			{
				if (result != null)
				{
					onSuccess.SafeInvoke(result);
				}
				else
				{
					onFail.SafeInvoke(FirebaseFail.ResultIsNull);
				}
			}

			private static void HandleException(AggregateException e, Action<FirebaseFail> onFail)
			{
				// Nested exceptions are unwrapped by the GetBaseException extension before
				// matching, so the SDK's own exception type is what gets classified.
				Exception baseException = e.GetBaseException(10);

				// Patterns are tried from top to bottom, and the first match wins. Every
				// FirebaseException that is not a FirestoreException has its ErrorCode read as an
				// AuthError. For example, a WrongPassword code maps to FirebaseFail.WrongPassword,
				// and AuthError.Failure maps to Unavailable.
				FirebaseFail fail = baseException switch
				{
					FirestoreException firestoreException => firestoreException.ErrorCode switch
					{
						FirestoreError.Unavailable => FirebaseFail.Unavailable,
						FirestoreError.PermissionDenied => FirebaseFail.PermissionDenied,
						_ => FirebaseFail.Unknown
					},
					FirebaseException firebaseException => ((AuthError)firebaseException.ErrorCode) switch
					{
						AuthError.Failure => FirebaseFail.Unavailable,
						AuthError.InvalidEmail or AuthError.MissingEmail => FirebaseFail.InvalidEmail,
						AuthError.UserNotFound => FirebaseFail.UserNotFound,
						AuthError.EmailAlreadyInUse => FirebaseFail.EmailAlreadyInUse,
						AuthError.RequiresRecentLogin => FirebaseFail.RequiresRecentLogin,
						AuthError.WrongPassword => FirebaseFail.WrongPassword,
						AuthError.WeakPassword => FirebaseFail.WeakPassword,
						_ => FirebaseFail.Unknown
					},
					StorageException storageException => storageException.ErrorCode switch
					{
						StorageException.ErrorCanceled => FirebaseFail.Unavailable,
						StorageException.ErrorRetryLimitExceeded => FirebaseFail.Unavailable,
						StorageException.ErrorNotAuthorized => FirebaseFail.PermissionDenied,
						_ => FirebaseFail.Unknown
					},
					_ => FirebaseFail.Unknown
				};

				LogException(baseException);
				onFail.SafeInvoke(fail);
			}

			private static void LogException(Exception baseException)
			{
			}

			void IImpl.Get<T>(DocumentRefData docRef, Action<T> onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskGetDocument<T>(docRef), onSuccess, onFail);
			}

			void IImpl.Get<T>(CollectionRefData colRef, Action<IEnumerable<T>> onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskGetDocuments<T>(colRef), onSuccess, onFail);
			}

			void IImpl.GetServerTime(CollectionRefData colRef, Action<DateTimeOffset> onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskGetServerTime(colRef), onSuccess, onFail);
			}

			void IImpl.Set<T>(DocumentRefData docRef, T data, Action onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskSetDocument(docRef, data), onSuccess, onFail);
			}

			void IImpl.SetServerTime(DocumentRefData docRef, Action onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskSetTime(docRef), onSuccess, onFail);
			}

			void IImpl.Delete(DocumentRefData docRef, Action onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskDeleteDocument(docRef), onSuccess, onFail);
			}

			/// <summary>
			/// Builds a new dictionary on each access. It holds the single field Time with the
			/// server-timestamp sentinel, which Firestore replaces with the server's clock when it
			/// writes.
			/// </summary>
			private static Dictionary<string, object> TimeData => new Dictionary<string, object>
			{
				{Time, FieldValue.ServerTimestamp}
			};

			private static CollectionReference Convert(CollectionRefData colRef)
			{
				return _firebaseFirestore.Collection(colRef.Path);
			}

			private static DocumentReference Convert(DocumentRefData docRef)
			{
				return _firebaseFirestore.Document(docRef.Path);
			}

			private static async Task<T> TaskGetDocument<T>(DocumentRefData docRef)
			{
				// Source.Server makes the read go to the server instead of to any cached copy.
				DocumentSnapshot snapshot = await GetDocumentReference(docRef).GetSnapshotAsync(Source.Server);
				return !snapshot.Exists ? default : snapshot.ConvertTo<T>();
			}

			private static async Task<IEnumerable<T>> TaskGetDocuments<T>(CollectionRefData colRef)
			{
				QuerySnapshot snapshot = await GetCollectionReference(colRef).GetSnapshotAsync(Source.Server);
				// A null or empty snapshot yields an empty array, which counts as a success.
				// Select is deferred, so each ConvertTo runs only when the caller enumerates, and
				// conversion errors are thrown there rather than reaching onFail.
				return snapshot == null || snapshot.Count <= 0 ? Array.Empty<T>() : snapshot.Select(document => document.ConvertTo<T>());
			}

			/// <summary>
			/// Measures server time by writing a new auto-ID document with a server timestamp into
			/// colRef, reading it back, and then deleting it. The caller therefore needs write,
			/// read and delete access to that collection.
			/// </summary>
			private static async Task<DateTimeOffset> TaskGetServerTime(CollectionRefData colRef)
			{
				CollectionReference collection = GetCollectionReference(colRef);
				DocumentReference document = collection.Document();
				await document.SetAsync(TimeData);
				DocumentSnapshot snapshot = await document.GetSnapshotAsync();
				DateTimeOffset offset = snapshot.GetValue<DateTimeOffset>(Time);
				await document.DeleteAsync();
				return offset;
			}

			private static async Task TaskSetDocument<T>(DocumentRefData docRef, T data)
			{
				await GetDocumentReference(docRef).SetAsync(data);
			}

			/// <summary>
			/// SetAsync without merge options replaces the whole document, so after this call the
			/// document holds only the Time field.
			/// </summary>
			private static async Task TaskSetTime(DocumentRefData docRef)
			{
				await GetDocumentReference(docRef).SetAsync(TimeData);
			}

			private static async Task TaskDeleteDocument(DocumentRefData docRef)
			{
				await GetDocumentReference(docRef).DeleteAsync();
			}

			/// <summary>
			/// The first lookup for a key converts its Path; later lookups return the cached
			/// reference. Cache hits depend on the Equals and GetHashCode of the wrapper type.
			/// </summary>
			private static CollectionReference GetCollectionReference(CollectionRefData colRef)
			{
				return CollectionsUtil.GetOrAdd(colRef, DictionaryCollections, FuncCollection);
			}

			private static DocumentReference GetDocumentReference(DocumentRefData docRef)
			{
				return CollectionsUtil.GetOrAdd(docRef, DictionaryDocuments, FuncDocument);
			}

			private static readonly Dictionary<CollectionRefData, CollectionReference> DictionaryCollections = new Dictionary<CollectionRefData, CollectionReference>();
			private static readonly Dictionary<DocumentRefData, DocumentReference> DictionaryDocuments = new Dictionary<DocumentRefData, DocumentReference>();
			/// <summary>
			/// The Convert overload is chosen by the delegate type, and the conversion happens once
			/// here instead of on every lookup.
			/// </summary>
			private static readonly Func<CollectionRefData, CollectionReference> FuncCollection = Convert;
			private static readonly Func<DocumentRefData, DocumentReference> FuncDocument = Convert;

			void IImpl.PutFile(StorageRefData storageRef, byte[] bytes, MetadataData meta, Action<string> onSuccess, Action<FirebaseFail> onFail)
			{
				ProcessTask(TaskPutFile(storageRef, bytes, meta), onSuccess, onFail);
			}

			/// <summary>
			/// Only ContentType is carried over into the Storage metadata change.
			/// </summary>
			private static MetadataChange Convert(MetadataData meta)
			{
				return new MetadataChange
				{
					ContentType = meta.ContentType
				};
			}

			private static StorageReference Convert(StorageRefData storageRef)
			{
				return _firebaseStorage.GetReference(storageRef.Path);
			}

			/// <summary>
			/// Uploads the bytes and then fetches the download URL. The absolute URI string of that
			/// URL is the value ProcessTask passes to onSuccess.
			/// </summary>
			private static async Task<string> TaskPutFile(StorageRefData storageRef, byte[] bytes, MetadataData meta)
			{
				StorageReference reference = GetStorageReference(storageRef);
				MetadataChange change = GetMetadataChange(meta);
				await reference.PutBytesAsync(bytes, change);
				Uri downloadUrl = await reference.GetDownloadUrlAsync();
				return downloadUrl.AbsoluteUri;
			}

			/// <summary>
			/// Metadata changes are cached per MetadataData key in the same way as references, so
			/// equal metadata objects reuse one MetadataChange.
			/// </summary>
			private static MetadataChange GetMetadataChange(MetadataData meta)
			{
				return CollectionsUtil.GetOrAdd(meta, DictionaryMetadata, FuncMetadata);
			}

			private static StorageReference GetStorageReference(StorageRefData storageRef)
			{
				return CollectionsUtil.GetOrAdd(storageRef, DictionaryStorages, FuncStorage);
			}

			private static readonly Dictionary<MetadataData, MetadataChange> DictionaryMetadata = new Dictionary<MetadataData, MetadataChange>();
			private static readonly Dictionary<StorageRefData, StorageReference> DictionaryStorages = new Dictionary<StorageRefData, StorageReference>();
			private static readonly Func<MetadataData, MetadataChange> FuncMetadata = Convert;
			private static readonly Func<StorageRefData, StorageReference> FuncStorage = Convert;

			private const string Time = nameof(Time);
		}

		/// <summary>
		/// Holds Newtonsoft.Json helpers that serialize data with the Firestore-style contract
		/// defined below.
		/// </summary>
		private class WebImpl
		{
			private static T FromJson<T>(string json)
			{
				return JsonConvert.DeserializeObject<T>(json, JsonSettings);
			}

			private static string ToJson<T>(T data)
			{
				return JsonConvert.SerializeObject(data, Formatting.None, JsonSettings);
			}

			private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
			{
				ContractResolver = new FirestoreContractResolver()
			};

			private class FirestoreContractResolver : DefaultContractResolver
			{
				/// <summary>
				/// Only public instance properties that carry FirestorePropertyAttribute are
				/// serialized; fields and unmarked properties are skipped.
				/// </summary>
				protected override List<MemberInfo> GetSerializableMembers(Type objectType)
				{
					return objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					                 .Where(info => Attribute.IsDefined(info, TypeFirestoreProperty))
					                 .Cast<MemberInfo>()
					                 .ToList();
				}

				protected override JsonContract CreateContract(Type objectType)
				{
					JsonContract contract = base.CreateContract(objectType);
					// Gives every byte[] member the BlobConverter, whatever property it appears
					// in.
					if (objectType == TypeByteArray)
					{
						contract.Converter = new BlobConverter();
					}
					return contract;
				}

				protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
				{
					FirestorePropertyAttribute attr = member.GetCustomAttribute<FirestorePropertyAttribute>();
					JsonProperty property = base.CreateProperty(member, memberSerialization);
					// The attribute lookup cannot return null here, because GetSerializableMembers
					// only admits properties that carry it. Its Name wins, and the property name
					// is the fallback.
					property.PropertyName = attr.Name ?? member.Name;
					return property;
				}

				protected class BlobConverter : JsonConverter<byte[]>
				{
					public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer)
					{
						// Writes the marker followed by Base64, so the bytes {1, 2, 3} become the
						// marker followed by AQID.
						writer.WriteValue(BlobMarker + Convert.ToBase64String(value));
					}

					public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer)
					{
						if (reader.TokenType == JsonToken.String)
						{
							string base64 = serializer.Deserialize<string>(reader);
							// The prefix is removed by its length alone and the rest is decoded.
							// For example, the marker followed by AQID yields {1, 2, 3}.
							if (base64.Length > BlobMarker.Length)
							{
								base64 = base64.Substring(BlobMarker.Length, base64.Length - BlobMarker.Length);
								return Convert.FromBase64String(base64);
							}
						}
						// A non-string token, or a string no longer than the marker, gives the
						// existing value if there is one and otherwise an empty array.
						return !hasExistingValue ? Array.Empty<byte>() : existingValue;
					}

					private const string BlobMarker = "@@@_NM_Blob_@@@:";
				}

				private static readonly Type TypeByteArray = typeof(byte[]);
				private static readonly Type TypeFirestoreProperty = typeof(FirestorePropertyAttribute);
			}
		}

		#region Interfaces

		/// <summary>
		/// Mirrors the public API one-to-one, so each public member of FirebaseWrapper has a
		/// matching member here for DefaultImpl to implement.
		/// </summary>
		private interface IImpl
		{
			string AuthEmail { get; }
			string AuthUserId { get; }
			bool ExistAuthUser { get; }

			void Init(string appName, AppOptionsData optionsData);
			void CreateUser(string email, string password, Action onSuccess, Action<FirebaseFail> onFail);
			void DeleteUser(Action onSuccess, Action<FirebaseFail> onFail);
			void SendEmailVerification(Action onSuccess, Action<FirebaseFail> onFail);
			void SendPasswordReset(string email, Action onSuccess, Action<FirebaseFail> onFail);
			void SignIn(string email, string password, Action onSuccess, Action<FirebaseFail> onFail);
			void SignOut();

			void Get<T>(DocumentRefData docRef, Action<T> onSuccess, Action<FirebaseFail> onFail);
			void Get<T>(CollectionRefData colRef, Action<IEnumerable<T>> onSuccess, Action<FirebaseFail> onFail);
			void GetServerTime(CollectionRefData colRef, Action<DateTimeOffset> onSuccess, Action<FirebaseFail> onFail);
			void Set<T>(DocumentRefData docRef, T data, Action onSuccess, Action<FirebaseFail> onFail);
			void SetServerTime(DocumentRefData docRef, Action onSuccess, Action<FirebaseFail> onFail);
			void Delete(DocumentRefData docRef, Action onSuccess, Action<FirebaseFail> onFail);
		
			void PutFile(StorageRefData storageRef, byte[] bytes, MetadataData meta, Action<string> onSuccess, Action<FirebaseFail> onFail);
		}

		#endregion
	}
}
