/*
 * Shared base for sanctions popups that show reasons as toggles. RecreateReasons fills a toggle
 * list from the activity's reason ids, and CalculateReasonsMask turns the checked toggles back
 * into a bit mask. Both must get the same startReasonIndex, so toggle i always stands for reason i
 * + startReasonIndex.
 */
using SelviVio.Runtime.Activities.Modules.Sanctions.Components;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Subviews
{
    public abstract class BaseSanctionsPopupSubview : BasePopupSubview
    {
        [SerializeField] private SanctionsActivityIdProvider _activityIdProvider;

        protected int ActivityId => _activityIdProvider.ActivityId;
        /// <summary>
        /// The settings are looked up by activity id on every access, so nothing is cached between
        /// calls.
        /// </summary>
        protected SanctionsSettings Settings => ActivitiesModel.GetSettings<SanctionsSettings>(ActivityId);

        protected static long CalculateReasonsMask(List<Toggle> items, int startReasonIndex = 0)
        {
            long result = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].isOn == false) continue;

                // Example: with startReasonIndex 1 and toggles 0 and 2 on, indices 1 and 3 are
                // added to the mask.
                result = BitMaskUtil.Add(result, i + startReasonIndex);
            }
            return result;
        }

        protected void RecreateReasons(List<Toggle> items, Toggle prefab, Transform container, int startReasonIndex = 0)
        {
            items.ReleaseAndClear(prefab, container);
            var reasonIds = Settings.ReasonIds;
            for (int i = startReasonIndex; i < reasonIds.Length; i++)
            {
                var item = PoolPrefabs.Get(prefab, container, true);
                item.GetComponentInChildren<BaseTextLocalizer>().ChangeId(reasonIds[i]);
                item.SetIsOnWithoutNotify(false);
                items.Add(item);
            }
        }
    }
}
