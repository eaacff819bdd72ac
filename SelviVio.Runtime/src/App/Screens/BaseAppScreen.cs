/*
 * Base for screens that belong to app type T. Navigation goes through the screens manager
 * registered for T. The first Show adds a PaletteActivator component to the screen's object, and
 * later calls reuse it before the base Show runs.
 */
using SelviVio.Runtime.App.Apps;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Screens;
using ScreensManager = PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager;
using PrinoNo.UILib.Runtime.Components.Items;

namespace SelviVio.Runtime.App.Screens
{
	public abstract class BaseAppScreen<T> : BaseScreen where T : BaseApp
	{
		private PaletteActivator _paletteActivator;
		protected override ScreensManager.IScreensManager ScreensManager => BaseApp.GetScreensManager<T>();

		public override void Show()
		{
			if (_paletteActivator == null)
			{
				_paletteActivator = gameObject.AddComponent<PaletteActivator>();
			}
			base.Show();
		}
	}
}
