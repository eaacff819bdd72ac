// Stand-in for Cloud Firestore (Firebase.Firestore): one in-memory database of documents by path
// (collection/doc/collection/doc...); set, get, delete, collection reads ordered by document id;
// server timestamps from the clock; [FirestoreData] classes mapped by FirestoreMapper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Firestore
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class FirestoreDataAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FirestorePropertyAttribute : Attribute
    {
        public FirestorePropertyAttribute()
        {
        }

        public FirestorePropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// These two numbers are not Cloud Firestore's, whose FirestoreError values follow the gRPC
    /// status codes, where Unavailable is 14 and PermissionDenied is 7.
    /// </summary>
    public enum FirestoreError
    {
        Unavailable = 1,
        PermissionDenied
    }

    public sealed class FirestoreException : Exception
    {
        public FirestoreException(FirestoreError errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public FirestoreError ErrorCode { get; }
    }

    public enum Source
    {
        Default,
        Server
    }

    public sealed class FieldValue
    {
        private FieldValue()
        {
        }

        public static FieldValue ServerTimestamp { get; } = new FieldValue();
    }

    public sealed class FirebaseFirestoreSettings
    {
        /// <summary>
        /// Nothing reads this flag, so reads and writes behave the same whether persistence is on
        /// or off.
        /// </summary>
        public bool PersistenceEnabled { get; set; } = true;
    }

    public sealed class FirebaseFirestore
    {
        private static readonly Dictionary<FirebaseApp, FirebaseFirestore> Instances = new Dictionary<FirebaseApp, FirebaseFirestore>();
        // Stored values are null, bool, long, double, string, byte[], DateTimeOffset (UTC), List<object> and
        // Dictionary<string, object>; a stored document is never changed in place, only replaced.
        internal static readonly Dictionary<string, Dictionary<string, object>> Documents = new Dictionary<string, Dictionary<string, object>>(StringComparer.Ordinal);

        public FirebaseFirestoreSettings Settings { get; } = new FirebaseFirestoreSettings();

        public static FirebaseFirestore GetInstance(FirebaseApp app)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            lock (FirebaseApp.Sync)
            {
                if (!Instances.TryGetValue(app, out FirebaseFirestore firestore))
                {
                    firestore = new FirebaseFirestore();
                    Instances.Add(app, firestore);
                }
                return firestore;
            }
        }

        public CollectionReference Collection(string path)
        {
            return new CollectionReference(CheckPath(path, false));
        }

        public DocumentReference Document(string path)
        {
            return new DocumentReference(CheckPath(path, true));
        }

        internal static void ResetStore()
        {
            Instances.Clear();
            Documents.Clear();
        }

        internal static void ThrowIfOffline()
        {
            if (FirebaseApp.Offline) throw new FirestoreException(FirestoreError.Unavailable, "The service is unavailable (offline).");
        }

        private static string CheckPath(string path, bool document)
        {
            string[] segments = (path ?? string.Empty).Trim('/').Split('/');
            if (segments.Any(string.IsNullOrEmpty) || (segments.Length % 2 == 0) != document)
                throw new ArgumentException("'" + path + "' is not a " + (document ? "document" : "collection") + " path.", nameof(path));
            return string.Join("/", segments);
        }
    }

    public sealed class CollectionReference
    {
        private readonly string _path;

        internal CollectionReference(string path)
        {
            _path = path;
        }

        public DocumentReference Document()
        {
            // The id is 20 hexadecimal characters cut from a GUID, whereas Cloud Firestore's
            // automatic ids mix letters and digits.
            return new DocumentReference(_path + "/" + Guid.NewGuid().ToString("N").Substring(0, 20));
        }

        /// <summary>
        /// The source argument is ignored and every read fails while offline, unlike Cloud
        /// Firestore, whose default source falls back to its local cache.
        /// </summary>
        public async Task<QuerySnapshot> GetSnapshotAsync(Source source = Source.Default)
        {
            lock (FirebaseApp.Sync)
            {
                FirebaseFirestore.ThrowIfOffline();
                List<DocumentSnapshot> documents = FirebaseFirestore.Documents
                    .Where(pair => pair.Key.LastIndexOf('/') == _path.Length && pair.Key.StartsWith(_path + "/", StringComparison.Ordinal))
                    .OrderBy(pair => pair.Key, StringComparer.Ordinal)
                    .Select(pair => new DocumentSnapshot(pair.Value))
                    .ToList();
                return new QuerySnapshot(documents);
            }
        }
    }

    public sealed class DocumentReference
    {
        private readonly string _path;

        internal DocumentReference(string path)
        {
            _path = path;
        }

        /// <summary>
        /// A write made while offline fails at once here, whereas Cloud Firestore applies it
        /// locally and sends it once the connection returns.
        /// </summary>
        public async Task SetAsync(object documentData)
        {
            Dictionary<string, object> data = FirestoreMapper.ToDocument(documentData, DateTimeOffset.UtcNow);
            lock (FirebaseApp.Sync)
            {
                FirebaseFirestore.ThrowIfOffline();
                FirebaseFirestore.Documents[_path] = data;
            }
        }

        public async Task<DocumentSnapshot> GetSnapshotAsync(Source source = Source.Default)
        {
            lock (FirebaseApp.Sync)
            {
                FirebaseFirestore.ThrowIfOffline();
                FirebaseFirestore.Documents.TryGetValue(_path, out Dictionary<string, object> data);
                return new DocumentSnapshot(data);
            }
        }

        public async Task DeleteAsync()
        {
            lock (FirebaseApp.Sync)
            {
                FirebaseFirestore.ThrowIfOffline();
                FirebaseFirestore.Documents.Remove(_path);
            }
        }
    }

    public sealed class DocumentSnapshot
    {
        private readonly Dictionary<string, object> _data;

        internal DocumentSnapshot(Dictionary<string, object> data)
        {
            _data = data;
        }

        public bool Exists => _data != null;

        public T ConvertTo<T>()
        {
            return _data == null ? default : (T)FirestoreMapper.FromStored(_data, typeof(T));
        }

        public T GetValue<T>(string path)
        {
            object value = _data;
            foreach (string field in path.Split('.'))
            {
                if (!(value is Dictionary<string, object> map) || !map.TryGetValue(field, out value))
                    throw new InvalidOperationException("The document has no field '" + path + "'.");
            }
            return (T)FirestoreMapper.FromStored(value, typeof(T));
        }
    }

    public sealed class QuerySnapshot : IEnumerable<DocumentSnapshot>
    {
        private readonly List<DocumentSnapshot> _documents;

        internal QuerySnapshot(List<DocumentSnapshot> documents)
        {
            _documents = documents;
        }

        public int Count => _documents.Count;

        public IEnumerator<DocumentSnapshot> GetEnumerator()
        {
            return _documents.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
