/*
 * Turns a condition result into a confirm popup. When the conditions hold, it shows the popup at
 * _confirmPopupIndex in BasicPopups.Confirms with text _localizationId, and only that popup's
 * confirm callback drives the GameObjectsActivator with _toActivate. When they stop holding and
 * _useReversingAlso is set, it hides the same popup and applies the opposite of _toActivate.
 */
using SelviVio.Runtime.App.Subviews.Popups;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;

namespace SelviVio.Runtime.Activities.Components.ConditionsHandlers
{
    public sealed class ConfirmActivatorHandler : BaseConditionsHandler
    {
        [SerializeField]
        private int _confirmPopupIndex;
        [SerializeField]
        private string _localizationId = string.Empty;
        [SerializeField]
        private bool _toActivate = true;
        [SerializeField]
        [AutoSet]
        private PrinoNo.CoreLib.Runtime.Components.Activators.GameObjectsActivator _gameObjectsActivator = default!;
        [SerializeField]
        private bool _useReversingAlso = true;

        protected override void HandleState()
        {
            if (_conditions.AreRespected)
            {
                ShowConfirm();
            }
            else if (_useReversingAlso)
            {
                // Hiding first keeps a still-open confirm from later applying _toActivate after
                // the reverse has already been applied.
                HideConfirm();
                PerformReversing();
            }
        }

        private void ShowConfirm()
        {
            var confirm = BasicPopups.Confirms[_confirmPopupIndex];
            confirm.Show(_localizationId, PerformAction);
        }

        private void HideConfirm()
        {
            var confirm = BasicPopups.Confirms[_confirmPopupIndex];
            confirm.Hide();
        }

        private void PerformAction()
        {
            _gameObjectsActivator.PerformActivateDeactivate(_toActivate);
        }

        private void PerformReversing()
        {
            _gameObjectsActivator.PerformActivateDeactivate(!_toActivate);
        }
    }
}
