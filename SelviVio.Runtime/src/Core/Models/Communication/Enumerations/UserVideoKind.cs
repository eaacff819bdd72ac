/*
 * Byte enum of user video kinds: Basic 0 and Screen 1.
 */
namespace SelviVio.Runtime.Core.Models.Communication.Enumerations
{
    public enum UserVideoKind : byte
    {
        Basic,
        Screen
    }
}
