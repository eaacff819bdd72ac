/*
 * Static read-only metadata instances that set the content type to a PNG or JPEG image; each is
 * created once and shared.
 */
using PrinoNo.FirebaseLib.Runtime.Model.Data;

namespace SelviVio.Runtime.Core.Services.Firebase.Constants
{
    public static class StorageMetadata
    {
        public static readonly MetadataData ImagePng = new MetadataData
        {
            ContentType = "image/png",
        };
        public static readonly MetadataData ImageJpg = new MetadataData
        {
            ContentType = "image/jpg",
        };
    }
}
