/*
 * Names the kinds of failure; Unknown comes first, so it is the default value, zero, of an
 * unassigned field.
 */
namespace PrinoNo.FirebaseLib.Runtime.Model.Enumerations
{
    public enum FirebaseFail
    {
        Unknown,
        ResultIsNull,
        Unavailable,
        PermissionDenied,
        InvalidEmail,
        UserNotFound,
        EmailAlreadyInUse,
        RequiresRecentLogin,
        WrongPassword,
        WeakPassword,
        UserEmailNotVerified
    }
}
