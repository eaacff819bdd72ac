/*
 * Popup that fills its name, date and description localizers from one event's localization data
 * and then shows itself; the close button hides it.
 */
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching.Events.Subviews
{
    public class AboutEventSubview : BaseSubview
    {
        [SerializeField] private Button _buttonClose;
        [SerializeField] private BaseTextLocalizer _textName;
        [SerializeField] private BaseTextLocalizer _textDate;
        [SerializeField] private BaseTextLocalizer _textAbout;

        /// <summary>
        /// Takes an EventData so it can subscribe directly to EventItem.OnWantAbout.
        /// </summary>
        public void Show(EventData eventData)
        {
            BaseTextLocalizer.AddLocalizationAndChangeId(_textName, eventData.NameLocalizations);
            BaseTextLocalizer.AddLocalizationAndChangeId(_textDate, eventData.DateLocalizations);
            BaseTextLocalizer.AddLocalizationAndChangeId(_textAbout, eventData.AboutLocalizations);
            Show();
        }

        protected override void Awake()
        {
            // Base setup runs before the close listener is added.
            base.Awake();

            _buttonClose.onClick.AddListener(Hide);
        }
    }
}
