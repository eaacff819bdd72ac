/*
 * Base type for avatar screens, binding them to AvatarsApp through BaseAppScreen.
 */
using SelviVio.Runtime.App.Apps;

namespace SelviVio.Runtime.App.Screens.Avatars
{
    public abstract class BaseAvatarsScreen : BaseAppScreen<AvatarsApp>
    { }
}
