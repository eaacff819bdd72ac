/*
 * Shows one texture entry by numeric id. Set stores the id and url, turns on a loading indicator
 * and starts waiting on LoadingService for that url. Once the texture is available, it is
 * displayed and the waiting stops. The remove button passes this item back to the callback given
 * to Set.
 */
using System;
using SelviVio.Runtime.Core.Services.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
    public sealed class TextureItem : AutoSetOnValidateMonoBehaviour
    {
        public int Id { get; private set; }

        public string Url { get; private set; }

        [SerializeField]
        [AutoSet]
        private GameObjectsActivator _activatorLoading;

        [SerializeField]
        private Button _buttonRemove;

        [SerializeField]
        private RawImageFitter _rawImageFitter;

        [SerializeField]
        private TMP_Text _text;

        /// <summary>
        /// A no-op default, so pressing remove before Set has been called does nothing.
        /// </summary>
        private Action<TextureItem> _onRemove = _ => { };

        public void Set(int id, string url, Action<TextureItem> onRemove)
        {
            Id = id;
            Url = url;
            _onRemove = onRemove;
            _text.text = id.ToString();
            _activatorLoading.PerformActivateDeactivate(true);
            LoadingService.StartWaiting(url, LoadingHandler);
        }

        private void OnEnable()
        {
            _buttonRemove.onClick.AddListener(RemoveHandler);
        }

        private void OnDisable()
        {
            _buttonRemove.onClick.RemoveListener(RemoveHandler);
            _rawImageFitter.SetTexture(null);
            // Disabling stops the wait and clears the image, so an item that is enabled again
            // needs another call to Set to load.
            LoadingService.StopWaiting(LoadingHandler);
        }

        private void LoadingHandler()
        {
            var loaded = LoadingService.GetLoaded(Url);
            // The handler can run before this url is ready. A null result means keep waiting, with
            // the loading indicator still shown.
            if (loaded != null)
            {
                _activatorLoading.PerformActivateDeactivate(false);
                _rawImageFitter.SetTexture(loaded);
                LoadingService.StopWaiting(LoadingHandler);
            }
        }

        private void RemoveHandler()
        {
            _onRemove.Invoke(this);
        }
    }
}
