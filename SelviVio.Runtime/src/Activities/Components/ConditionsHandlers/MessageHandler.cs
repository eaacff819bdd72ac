/*
 * Shows the shared Message popup, imported statically from BasicPopups, with a content id and a
 * button localization id whenever the inherited handler reports the conditions as respected.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;

namespace SelviVio.Runtime.Activities.Components.ConditionsHandlers
{
    public sealed class MessageHandler : BaseConditionsHandler
    {
        [SerializeField]
        private string _buttonLocalizationId = default!;
        [SerializeField]
        private string _contentLocalizationId = default!;

        protected override void HandleConditionsRespected()
        {
            Message.Show(_contentLocalizationId, _buttonLocalizationId);
        }
    }
}
