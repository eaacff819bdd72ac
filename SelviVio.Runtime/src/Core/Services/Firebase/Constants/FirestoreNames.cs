/*
 * String constants naming Firestore path segments, in two groups: names such as accounts, events
 * and activities, then shorter segments such as data, ids, map and timestamps. Because they are
 * const, each value is copied into calling code at compile time, so a changed value reaches only
 * callers that are rebuilt.
 */
namespace SelviVio.Runtime.Core.Services.Firebase.Constants {

    public static class FirestoreNames {

        // ---

        public const string Accounts = "accounts";

        public const string AccountsEvents = "accountsEvents";

        public const string Activities = "activities";

        public const string Events = "events";

        public const string EventsRelated = "eventsRelated";

        // ---

        public const string Data = "data";

        public const string Ids = "ids";

        public const string Launching = "launching";

        public const string Map = "map";

        public const string Shared = "shared";

        public const string SignInTimestamps = "signInTimestamps";

        public const string Timestamps = "timestamps";

        public const string Used = "used";

        public const string User = "user";

        public const string Users = "users";
    }
}
