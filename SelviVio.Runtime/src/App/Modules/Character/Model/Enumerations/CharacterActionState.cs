/*
 * None is 0 and so the default; Custom0 is 1.
 */
namespace SelviVio.Runtime.App.Modules.Character.Model.Enumerations
{
    public enum CharacterActionState
    {
        None,
        Custom0
    }
}
