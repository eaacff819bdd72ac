/*
 * Opens a configured URL once the dispatch conditions handler reports that its conditions are met,
 * while the activity is running. Starting the activity subscribes to the handler and activates its
 * GameObject; finishing unsubscribes and deactivates it, so no URL opens outside the running
 * period. With the popup enabled, non-web builds set to BrowserKind.Both get a three-button
 * browser choice, and all other cases get a confirm popup. The chosen or configured kind then
 * picks the in-app browser or the system one.
 */
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Marketing.Model.Data;
using SelviVio.Runtime.Activities.Modules.Marketing.Model.Enumerations;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Marketing.Entities
{
    public class UrlActivity : ActivityWithSettings<UrlSettings>
    {
        [SerializeField] private DispatchConditionsHandler _dispatchConditionsHandler;
        private static readonly string[] ButtonsIds = { "act.InInternalBrowser", "act.InExternalBrowser", "Cancel" };
        
        /// <summary>
        /// Falls back to the generic open-site text when no popup text id is set.
        /// </summary>
        private string MessageId => !string.IsNullOrEmpty(Settings.PopupTextId) ? Settings.PopupTextId : "act.OpenSite";

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            _dispatchConditionsHandler.OnConditionsRespected += ConditionsHandler;
            _dispatchConditionsHandler.gameObject.SetActive(true);
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();
            _dispatchConditionsHandler.OnConditionsRespected -= ConditionsHandler;
            _dispatchConditionsHandler.gameObject.SetActive(false);
        }

        private void ConditionsHandler()
        {
            if (Settings.ToShowPopup)
            {
                // The browser choice is offered only off the web, because web builds cannot use
                // the in-app browser anyway.
                if (Settings.BrowserKind == BrowserKind.Both && !ApplicationUtil.IsWeb)
                {
                    Dialog.Show(MessageId, ButtonsIds, SelectedHandler);
                }
                else
                {
                    Confirm.Show(MessageId, OpenUrl);
                }
            }
            else
            {
                OpenUrl();
            }
        }

        private void SelectedHandler(int index)
        {
            // Button indices double as BrowserKind values up to External; Cancel, the third button,
            // shares Both's value and opens nothing.
            if (index < (int)BrowserKind.Both)
            {
                OpenUrlIn((BrowserKind)index);
            }
        }

        private void OpenUrl()
        {
            OpenUrlIn(Settings.BrowserKind);
        }

        private void OpenUrlIn(BrowserKind kind)
        {
            // The in-app browser is used only off the web. Web builds, and every other kind
            // including Both, go to Application.OpenURL.
            if (kind == BrowserKind.Internal && !ApplicationUtil.IsWeb)
            {
                NativeBrowsing.Show(Settings.Url);
            }
            else
            {
                Application.OpenURL(Settings.Url);
            }
        }
    }
}
