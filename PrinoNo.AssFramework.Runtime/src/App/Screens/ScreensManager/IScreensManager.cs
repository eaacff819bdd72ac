/*
 * Contract for initialising, showing, hiding and switching BaseScreen instances, either by type
 * parameter or by passing screen objects.
 */
namespace PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager
{
	public interface IScreensManager
	{
		void Init();
		void HideAll();
		void Show<T>() where T : BaseScreen;
		void Hide<T>() where T : BaseScreen;
		void Change(BaseScreen from, BaseScreen to);
		void ChangeTo<T>(BaseScreen from) where T : BaseScreen;
	}
}
