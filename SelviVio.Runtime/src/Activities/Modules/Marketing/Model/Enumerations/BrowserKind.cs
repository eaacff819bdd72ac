/*
 * Three browser choices: Internal 0, External 1 and Both 2.
 */
namespace SelviVio.Runtime.Activities.Modules.Marketing.Model.Enumerations
{
    public enum BrowserKind
    {
        Internal,
        External,
        Both
    }
}
