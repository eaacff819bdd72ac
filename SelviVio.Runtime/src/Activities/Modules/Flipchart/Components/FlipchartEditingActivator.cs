/*
 * On enable, finds the parent FlipchartActivity and gathers the cards under its left and right
 * containers. It hands them to the editing HUD singleton along with the activity's question,
 * background sprites, role id and room id; on disable it tells the HUD to hide the popup. The
 * HUD's Awake has to have run first, since Instance is read directly.
 */
using SelviVio.Runtime.Activities.Modules.Flipchart.Entities;
using SelviVio.Runtime.Core.Components.Conditions;
using SelviVio.Runtime.Core.Modules.Navigation.Components;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Components
{
    public class FlipchartEditingActivator : MonoBehaviour
    {
        [SerializeField] private PlayerRoleCondition _playerRoleCondition;
        [SerializeField] private RoomCondition _roomCondition;

        private void OnEnable()
        {
            FlipchartActivity activity = GetComponentInParent<FlipchartActivity>();
            Transform leftCards = activity.GetLeftCards();
            Transform rightCards = activity.GetRightCards();
            
            FlipchartEditingHudSubview.Instance.OnFlipchartShown(activity.GetActivityId(), _playerRoleCondition.PlayerRoleId, _roomCondition.RoomId,
                leftCards.GetComponentsInChildren<FlipchartCard>(), rightCards.GetComponentsInChildren<FlipchartCard>(), activity.GetQuestion(),
                activity.GetSpritesBackgrounds());
        }

        private void OnDisable()
        {
            FlipchartEditingHudSubview.Instance.OnFlipchartHide();
        }
    }
}
