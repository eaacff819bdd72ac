/*
 * Holds a single settable content type string, which is null until set.
 */
namespace PrinoNo.FirebaseLib.Runtime.Model.Data
{
    public class MetadataData
    {
        public string ContentType { get; set; }
    }
}
