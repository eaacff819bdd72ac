/*
 * Base for a screen GameObject that shows or hides itself. Go<T> asks its screens manager to hide
 * this screen and show the screen of type T.
 */
using PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Screens
{
    public abstract class BaseScreen : MonoBehaviour
    {
        protected abstract IScreensManager ScreensManager { get; }

        public virtual void Show() => GameObjectUtil.EnsureState(gameObject, true);
        public virtual void Hide() => GameObjectUtil.EnsureState(gameObject, false);
        
        protected virtual void Go<T>() where T : BaseScreen => ScreensManager.ChangeTo<T>(this);
    }
}
