/*
 * Two modes for where an id comes from; UseCurrentUserId is the default (0).
 */
namespace SelviVio.Runtime.Core.Models.Users.Enumerations {

    public enum UserIdProviderMode {
        UseCurrentUserId,
        UseProviderInParent
    }
}
