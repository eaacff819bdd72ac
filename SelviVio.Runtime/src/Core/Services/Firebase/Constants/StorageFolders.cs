/*
 * Storage folder names; Events and Shared use short forms "e" and "sh".
 */
namespace SelviVio.Runtime.Core.Services.Firebase.Constants {

    public static class StorageFolders {

        // ---

        public const string Accounts = "accounts";

        public const string Events = "e";

        public const string Shared = "sh";
    }
}
