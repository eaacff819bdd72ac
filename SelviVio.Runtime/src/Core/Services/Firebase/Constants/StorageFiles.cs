/*
 * File names for storage; the Format* strings take one argument, so string.Format(FormatPngId, 7)
 * gives "7.png".
 */
namespace SelviVio.Runtime.Core.Services.Firebase.Constants {

    public static class StorageFiles {
        public const string Avatar = "avatar.png";

        public const string FormatJpgId = "{0}.jpg";

        public const string FormatPngId = "{0}.png";
    }
}
