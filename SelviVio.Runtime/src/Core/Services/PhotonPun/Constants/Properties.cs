/*
 * Short key prefixes "sr" and "ss" for server and session properties.
 */
namespace SelviVio.Runtime.Core.Services.PhotonPun.Constants {

    public static class Properties {
        public const string ServerPrefix = "sr";

        public const string SessionPrefix = "ss";
    }
}
