/*
 * One row in the events list. InitWith stores the event data, caches its name localizations and
 * picture URL, applies the localized name, starts the picture load and activates the row. The
 * about button and both go buttons only raise OnWantAbout or OnWantGo with the stored data,
 * leaving the reaction to whoever subscribed.
 */
using System;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using SelviVio.Runtime.Core.Services.Loading.Components;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.Events.Components
{
    public class EventItem : MonoBehaviour
    {
        [SerializeField] private LoadingHelperUI _loadingHelper;
        [SerializeField] private BaseTextLocalizer _textName;
        [SerializeField] private Button _buttonAbout;
        [SerializeField] private Button _buttonGo;
        [SerializeField] private Button _buttonGoBig;
        private EventData _eventData;

        private string _localizationNames;
        private string _pictureUrl;

        /// <summary>
        /// Reads the stored data, so it is meaningful only after InitWith has run.
        /// </summary>
        public bool IsPrivate => _eventData.IsPrivate;
        /// <summary>
        /// Both events start with a no-op handler, so invoking them is harmless when nothing has
        /// subscribed.
        /// </summary>
        public event Action<EventData> OnWantAbout = _ => { };
        public event Action<EventData> OnWantGo = _ => { };

        public void InitWith(EventData eventData)
        {
            _eventData = eventData;
            _localizationNames = eventData.NameLocalizations;
            _pictureUrl = eventData.PictureUrl;
            UpdateEventView();
        }

        private void Awake()
        {
            _buttonAbout.onClick.AddListener(AboutClickHandler);
            _buttonGo.onClick.AddListener(HandleGo);
            // The small and the big go button share one handler, so either raises the same event.
            _buttonGoBig.onClick.AddListener(HandleGo);
        }

        private void AboutClickHandler()
        {
            OnWantAbout?.Invoke(_eventData);
        }

        private void HandleGo()
        {
            OnWantGo?.Invoke(_eventData);
        }

        private void UpdateEventView()
        {
            BaseTextLocalizer.AddLocalizationAndChangeId(_textName, _localizationNames);
            UpdatePhoto();
            // Activating here means a row becomes visible only once it has data, even if the
            // prefab is saved inactive.
            gameObject.SetActive(true);
        }

        private void UpdatePhoto()
        {
            _loadingHelper.Load(_pictureUrl);
        }
    }
}
