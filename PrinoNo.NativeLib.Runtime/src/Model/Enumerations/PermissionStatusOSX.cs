using PrinoNo.CoreLib.Runtime.Enumerations;

namespace PrinoNo.NativeLib.Runtime.Model.Enumerations
{
    /// <seealso cref="PermissionStatus"/>
    /// <seealso href="https://developer.apple.com/documentation/avfoundation/avauthorizationstatus">
    /// Apple Documentation for AVAuthorizationStatus</seealso>
    public enum PermissionStatusOSX
    {
        /// <summary>
        /// Access state as macOS reports it, listed in the order of the platform values.
        /// </summary>
        NotDetermined,
        Restricted,
        Denied,
        Authorized
    }
}
