// Stand-in for Cloud Storage for Firebase (Firebase.Storage): objects kept in memory by bucket and path with their
// content type; upload, download and a download address under storage.invalid; a missing object fails as not found.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public sealed class MetadataChange
    {
        public string ContentType { get; set; }
    }

    public sealed class StorageMetadata
    {
        internal StorageMetadata(string contentType, long sizeBytes)
        {
            ContentType = contentType;
            SizeBytes = sizeBytes;
        }

        public string ContentType { get; }
        public long SizeBytes { get; }
    }

    /// <summary>
    /// These codes are small positive numbers, unlike the negative constants of the public
    /// StorageException.
    /// </summary>
    public sealed class StorageException : Exception
    {
        public const int ErrorUnknown = 1;
        public const int ErrorObjectNotFound = 2;
        public const int ErrorNotAuthorized = 3;
        public const int ErrorCanceled = 4;
        public const int ErrorRetryLimitExceeded = 5;

        internal StorageException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    public sealed class FirebaseStorage
    {
        private static readonly Dictionary<FirebaseApp, FirebaseStorage> Instances = new Dictionary<FirebaseApp, FirebaseStorage>();
        internal static readonly Dictionary<string, StoredObject> Objects = new Dictionary<string, StoredObject>(StringComparer.Ordinal);

        private readonly string _bucket;

        private FirebaseStorage(string bucket)
        {
            _bucket = string.IsNullOrEmpty(bucket) ? "default-bucket" : bucket;
        }

        public static FirebaseStorage GetInstance(FirebaseApp app)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            lock (FirebaseApp.Sync)
            {
                if (!Instances.TryGetValue(app, out FirebaseStorage storage))
                {
                    storage = new FirebaseStorage(app.Options.StorageBucket);
                    Instances.Add(app, storage);
                }
                return storage;
            }
        }

        public StorageReference GetReference(string path)
        {
            string[] segments = (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return new StorageReference(_bucket, string.Join("/", segments));
        }

        // The bytes behind a download address that GetDownloadUrlAsync handed out; null when there is none or offline.
        internal static byte[] Download(Uri url)
        {
            string[] segments = url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            lock (FirebaseApp.Sync)
            {
                if (url.Host != DownloadHost || FirebaseApp.Offline || segments.Length < 2) return null;
                return Objects.TryGetValue(string.Join("/", segments), out StoredObject stored) ? (byte[])stored.Bytes.Clone() : null;
            }
        }

        internal const string DownloadHost = "storage.invalid";

        internal static void ResetStore()
        {
            Instances.Clear();
            Objects.Clear();
        }
    }

    internal sealed class StoredObject
    {
        public byte[] Bytes;
        public string ContentType;
    }

    public sealed class StorageReference
    {
        private readonly string _bucket;
        private readonly string _path;

        internal StorageReference(string bucket, string path)
        {
            _bucket = bucket;
            _path = path;
        }

        private string Key => _bucket + "/" + _path;

        public async Task<StorageMetadata> PutBytesAsync(byte[] bytes, MetadataChange customMetadata = null)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));
            if (_path.Length == 0) throw new StorageException(StorageException.ErrorUnknown, "Can't upload to the root of the bucket.");
            lock (FirebaseApp.Sync)
            {
                ThrowIfOffline();
                StoredObject stored = new StoredObject { Bytes = (byte[])bytes.Clone(), ContentType = customMetadata?.ContentType ?? "application/octet-stream" };
                FirebaseStorage.Objects[Key] = stored;
                return new StorageMetadata(stored.ContentType, stored.Bytes.LongLength);
            }
        }

        public async Task<Uri> GetDownloadUrlAsync()
        {
            lock (FirebaseApp.Sync) Find();
            string path = string.Join("/", _path.Split('/').Select(Uri.EscapeDataString));
            // Unlike the tokened address that Cloud Storage returns, this one resolves nowhere and
            // can only be read back through FirebaseStorage.Download, by bucket and path.
            return new Uri("https://" + FirebaseStorage.DownloadHost + "/" + Uri.EscapeDataString(_bucket) + "/" + path);
        }

        public async Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            lock (FirebaseApp.Sync)
            {
                StoredObject stored = Find();
                if (stored.Bytes.LongLength > maxDownloadSizeBytes)
                    throw new StorageException(StorageException.ErrorUnknown, "The object is larger than " + maxDownloadSizeBytes + " bytes.");
                return (byte[])stored.Bytes.Clone();
            }
        }

        private StoredObject Find()
        {
            ThrowIfOffline();
            if (!FirebaseStorage.Objects.TryGetValue(Key, out StoredObject stored))
                throw new StorageException(StorageException.ErrorObjectNotFound, "Object '" + _path + "' does not exist.");
            return stored;
        }

        private static void ThrowIfOffline()
        {
            // Being offline fails at once here, while Cloud Storage keeps retrying until its retry
            // time runs out before it fails this way.
            if (FirebaseApp.Offline) throw new StorageException(StorageException.ErrorRetryLimitExceeded, "The retry limit was exceeded (offline).");
        }
    }
}
