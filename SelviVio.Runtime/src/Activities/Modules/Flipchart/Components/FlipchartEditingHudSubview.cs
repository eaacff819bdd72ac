/*
 * Holds the flipchart editing popup behind a static Instance set in Awake, where the popup also
 * starts hidden. OnFlipchartShown shows the popup at once, then asks FlipchartModel whether stored
 * results from an earlier run must be reset. Only in that callback does it initialize the popup
 * with the activity settings, the cards and the reset flag. The team role id is also the role id
 * that keys the stored results.
 */
using SelviVio.Runtime.Activities.Modules.Flipchart.Model;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Components
{
    public class FlipchartEditingHudSubview : BaseHudSubview
    {
        [SerializeField] private FlipchartEditingPopupSubview _popupSubview;

        public static FlipchartEditingHudSubview Instance { get; private set; }
        
        protected override void Awake()
        {
            base.Awake();
            
            Instance = this;
            
            _popupSubview.gameObject.SetActive(false);
        }

        public void OnFlipchartShown(int activityId, int teamRoleId, int roomId, FlipchartCard[] leftCards,
            FlipchartCard[] rightCards, string question, Sprite[] spritesBackground)
        {
            _popupSubview.gameObject.SetActive(true);

            FlipchartModel.ClearResultsOfPreviousGame(teamRoleId, activityId, needToReset =>
            {
                _popupSubview.Initialize(activityId, ActivitiesModel.GetSettings<FlipchartSettings>(activityId), teamRoleId,
                    leftCards, rightCards, question, spritesBackground, needToReset);
            });
        }

        public void OnFlipchartHide() => _popupSubview.gameObject.SetActive(false);
    }
}
