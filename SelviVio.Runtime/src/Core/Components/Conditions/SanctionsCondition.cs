/*
 * Condition that holds when the resolved user's sanction state for _kinds matches
 * _isUnderSanctions. It is re-evaluated on sanction changes for that user only. The info passed
 * with each event is ignored, and the state is read again from UsersModel.
 */
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.VO;
using UnityEngine;
using UnityEngine.Serialization;

namespace SelviVio.Runtime.Core.Components.Conditions
{
    public class SanctionsCondition : BaseUserCondition
    {
        [SerializeField] private bool _isUnderSanctions = default;
        /// <summary>
        /// FormerlySerializedAs makes Unity load values saved under the name _sanctions into
        /// _kinds.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_sanctions")] private SanctionKinds _kinds = default;

        protected override void AddHandlersImpl()
        {
            UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
        }

        protected override void RemoveHandlersImpl()
        {
            UsersModel.OnSanctionsChanged -= SanctionsChangedHandler;
        }

        protected override bool IsConditionRespected()
        {
            return _isUnderSanctions == UsersModel.IsUnderSanctions(UserId, _kinds);
        }

        private void SanctionsChangedHandler(int userId, SanctionsInfo _)
        {
            if (userId == UserId)
            {
                UpdateStateImpl();
            }
        }
    }
}
