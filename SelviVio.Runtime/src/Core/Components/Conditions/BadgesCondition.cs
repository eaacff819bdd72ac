/*
 * Condition that holds when the local ShowBadges setting equals _showBadges, so a false
 * _showBadges makes it hold while badges are hidden. It is re-evaluated on every ShowBadgesChanged
 * event.
 */
using SelviVio.Runtime.Core.Models.Local;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components.Conditions
{
    public class BadgesCondition : BaseCondition
    {
        [SerializeField] private bool _showBadges = true;

        protected override void AddHandlersImpl()
        {
            LocalModel.OnShowBadgesChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            LocalModel.OnShowBadgesChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected()
        {
            return LocalModel.ShowBadges == _showBadges;
        }
    }
}
