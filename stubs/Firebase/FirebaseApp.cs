// Stand-in for the Firebase app core (Firebase): named apps with their options and the SDK's base exception;
// stand-in only: an Offline switch and a Reset() of the in-memory services (auth, Firestore, storage) behind them.
using System;
using System.Collections.Generic;
using Firebase.Auth;
using Firebase.Firestore;
using Firebase.Storage;

namespace Firebase
{
    public sealed class AppOptions
    {
        public string ApiKey { get; set; }
        public string AppId { get; set; }
        public Uri DatabaseUrl { get; set; }
        public string MessageSenderId { get; set; }
        public string ProjectId { get; set; }
        public string StorageBucket { get; set; }
    }

    public sealed class FirebaseApp
    {
        public const string DefaultName = "__default_app__";

        internal static readonly object Sync = new object();
        private static readonly Dictionary<string, FirebaseApp> Apps = new Dictionary<string, FirebaseApp>();

        internal string Name { get; }
        internal AppOptions Options { get; }

        private FirebaseApp(AppOptions options, string name)
        {
            Options = options ?? new AppOptions();
            Name = name;
        }

        // Stand-in only: while true every auth, Firestore and storage call fails as it would without a network.
        public static bool Offline { get; set; }

        public static FirebaseApp Create(AppOptions options, string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("An app needs a name.", nameof(name));
            lock (Sync)
            {
                if (Apps.ContainsKey(name)) throw new ArgumentException("An app named '" + name + "' already exists.", nameof(name));
                FirebaseApp app = new FirebaseApp(options, name);
                Apps.Add(name, app);
                return app;
            }
        }

        // Stand-in only: forgets the apps, the accounts, the documents and the stored files.
        public static void Reset()
        {
            lock (Sync)
            {
                Apps.Clear();
                Offline = false;
                FirebaseAuth.ResetStore();
                FirebaseFirestore.ResetStore();
                FirebaseStorage.ResetStore();
            }
        }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
