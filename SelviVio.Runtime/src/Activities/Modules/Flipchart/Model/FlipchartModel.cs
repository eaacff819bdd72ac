/*
 * Static access to a role's stored flipchart results through FirebaseService shared data, keyed by
 * 1000 plus the role id. UpdateResults stamps the record with the current run's start id before
 * saving. ClearResultsOfPreviousGame reads the record back to detect results left from a different
 * run; when it finds them, it sends an empty realtime payload and reports true.
 */
using System;
using SelviVio.Runtime.Activities.Modules.Flipchart.Entities;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Core.Services.Firebase;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Model
{
    public static class FlipchartModel
    {
        public static void GetResults(int roleId, Action<FlipchartResultsData> onCompleted)
        {
            FirebaseService.GetShared<FlipchartResultsData>(GetDataId(roleId),
                onCompleted,
                _ => onCompleted(null));
        }
        
        public static void UpdateResults(int roleId, int activityId, FlipchartResultsData data)
        {
            try
            {
                data.ActivityStartId = FlipchartActivity.GetActivityStartId(activityId);
                data.DataId = GetDataId(roleId);
                
                FirebaseService.SetShared(data, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        public static void ClearResultsOfPreviousGame(int roleId, int activityId, Action<bool> onComplete)
        {
            try
            {
                GetResults(roleId, data =>
                {
                    // Results count as stale only if they hold at least one user card and were
                    // saved under a start id other than the current one; empty or missing records
                    // need no reset.
                    if (data != null && data.IndexesOfUserCards.Count > 0 &&
                        data.ActivityStartId != FlipchartActivity.GetActivityStartId(activityId))
                    {
                        CommunicationSystem.SendSessionActivity<FlipChartRealtimeData>(new FlipChartRealtimeData{DataId = FlipChartRealtimeData.FlipChartDataId, ActivityId = activityId});
                        onComplete?.Invoke(true);
                    }
                    else
                    {
                        onComplete?.Invoke(false);
                    }
                });
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                onComplete?.Invoke(false);
            }
        }

        /// <summary>
        /// Example: role 3 maps to shared id 1003.
        /// </summary>
        private static int GetDataId(int roleId) => 1000 + roleId;
    }
}
