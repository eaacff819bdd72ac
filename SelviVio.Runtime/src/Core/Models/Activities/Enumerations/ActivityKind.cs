/*
 * Five activity kinds: Default is 0 and Bots is 4.
 */
namespace SelviVio.Runtime.Core.Models.Activities.Enumerations
{
    public enum ActivityKind
    {
        Default,
        Presentation,
        UrlVideo,
        Communication,
        Bots
    }
}
