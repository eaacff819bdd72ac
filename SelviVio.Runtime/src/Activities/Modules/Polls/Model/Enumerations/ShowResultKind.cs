/*
 * Poll result display choice; Default is 0, so an unset field means Default.
 */
namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations
{
    public enum ShowResultKind
    {
        Default,
        DoNotShow,
        Custom,
    }
}
