/*
 * Empty abstract base that ties every game screen to the app screen base typed on GameApp.
 */
using SelviVio.Runtime.App.Apps;

namespace SelviVio.Runtime.App.Screens.Game
{
    public abstract class BaseGameScreen : BaseAppScreen<GameApp>
    {
    }
}
