/*
 * Write-only contract: implementers receive badge data as byte and string arrays.
 */
namespace SelviVio.Runtime.Core.Models.Users.Interfaces {

    public interface IBadgeArrays {
        byte[] ByteArray { set; }
        string[] StringArray { set; }
    }
}
