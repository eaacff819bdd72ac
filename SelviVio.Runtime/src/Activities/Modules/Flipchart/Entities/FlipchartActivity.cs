/*
 * A flipchart activity that exposes its serialized question, card containers and background
 * sprites. It records each run's start id in a static map keyed by activity id, so code without an
 * instance reference, such as FlipchartModel, can read it.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Entities
{
    public class FlipchartActivity : ActivityWithSettings<FlipchartSettings>
    {
        /// <summary>
        /// Static, so it is shared by all instances; a later run of the same activity id overwrites
        /// the entry.
        /// </summary>
        private static readonly Dictionary<int, long> ActivityStartIdByActivityId = new Dictionary<int, long>();
        
        [SerializeField] private string _question;
        [SerializeField] private Transform _leftCards;
        [SerializeField] private Transform _rightCards;
        [SerializeField] private Sprite[] _spritesBackgrounds;
        
        public static long GetActivityStartId(int activityId) => activityId.GetOrDefault(ActivityStartIdByActivityId);
        
        public string GetQuestion() => _question;
        public Transform GetLeftCards() => _leftCards;
        public Transform GetRightCards() => _rightCards;
        public Sprite[] GetSpritesBackgrounds() => _spritesBackgrounds;

        protected override List<int> ActivitySessionDataIds { get; } =
            new List<int>{0,
                FlipChartRealtimeData.FlipChartDataId};

        protected override void StartActivityRunning()
        {
            // Stored before the base call, so the start id is already in place for any code the
            // base start reaches.
            ActivityStartIdByActivityId[_activityId] = ActivityStartId;
            base.StartActivityRunning();
        }
    }
}
