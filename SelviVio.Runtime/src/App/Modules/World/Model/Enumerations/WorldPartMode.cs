/*
 * Three world part modes; KeepAsIs is 0 and so the default.
 */
namespace SelviVio.Runtime.App.Modules.World.Model.Enumerations
{
    public enum WorldPartMode
    {
        KeepAsIs,
        LoadRelease,
        LoadOnly
    }
}
