using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Enumerations;

namespace SelviVio.Runtime.Core.Services.Loading.Components
{
    /// <summary>
    /// Shows a picture loaded by URL through the LoadingService, with a loading indicator while the
    /// picture loads. Loading does not hide the previous picture; callers hide it first when needed.
    /// </summary>
    public abstract class BaseLoadingHelper : MonoBehaviour
    {
        [SerializeField]
        private GameObjectsActivator _activatorLoading;

        public string Url { get; private set; }

        public abstract void SetVisibility(bool isVisible);

        protected abstract void SetTexture(Texture texture);

        /// <summary>
        /// A failed or empty URL leaves the visibility as it was.
        /// </summary>
        public void Load(string url, TextureFeatures features = TextureFeatures.None)
        {
            ResetLoading();

            Url = url;
            _activatorLoading.PerformActivateDeactivate(true);

            LoadingService.Load(url, features, WrapModes.Default);
            LoadingService.StartWaiting(url, LoadingHandler);
        }

        /// <summary>
        /// Forgets the URL, so a picture still loading is not shown and the next Load of the same URL
        /// is not skipped.
        /// </summary>
        public void ResetLoading()
        {
            LoadingService.StopWaiting(LoadingHandler);

            Url = null;
            _activatorLoading.PerformActivateDeactivate(false);
        }

        protected virtual void OnDestroy()
        {
            LoadingService.StopWaiting(LoadingHandler);
        }

        private void LoadingHandler()
        {
            var loaded = LoadingService.GetLoaded(Url);

            LoadingService.StopWaiting(LoadingHandler);
            _activatorLoading.PerformActivateDeactivate(false);

            if (loaded != null)
            {
                SetTexture(loaded);
                SetVisibility(true);
            }
        }
    }
}
