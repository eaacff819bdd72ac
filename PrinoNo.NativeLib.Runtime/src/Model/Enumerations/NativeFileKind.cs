/*
 * Picks the media kind, image or video, for choosing and saving files.
 */
namespace PrinoNo.NativeLib.Runtime.Model.Enumerations
{
    public enum NativeFileKind
    {
        Image,
        Video,
    }
}
