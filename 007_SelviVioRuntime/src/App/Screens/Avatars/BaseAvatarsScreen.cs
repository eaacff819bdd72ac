using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.Core.Screens;

namespace SelviVio.Runtime.App.Screens.Avatars
{
    /// <summary>
    /// Common base that ties every avatar screen to AvatarsApp.
    /// </summary>
    public abstract class BaseAvatarsScreen : BaseAppScreen<AvatarsApp>
    { }
}
