/*
 * Concrete screens manager that uses the base behavior unchanged.
 */
namespace PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager
{
    public class DefaultScreensManager : BaseScreensManager { }
}
