using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Preparing;

namespace Start.Scenes
{
    /// <summary>
    /// The scene where the user makes the badge: the preparing app with its screens.
    /// </summary>
    internal static class PreparingScene
    {
        public static void Build()
        {
            var placing = new Placing();
            placing.App<PreparingApp>(Placing.Concrete(typeof(BasePreparingScreen)));
            placing.Activate();
        }
    }
}
