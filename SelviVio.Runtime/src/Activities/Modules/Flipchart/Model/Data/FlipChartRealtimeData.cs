/*
 * Firestore-mapped realtime session payload for a flipchart, sent with DataId FlipChartDataId.
 * FlipchartModel's reset message sets only DataId and ActivityId, so it carries exactly these
 * defaults: empty arrays, BackgroundSpriteIndex -1 and IsFinished false.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data
{
    [FirestoreData]
    public class FlipChartRealtimeData : SessionActivityData
    {
        public const int FlipChartDataId = 1;
        
        [FirestorePropertyAttribute] public long ActivityStartId { get; set; }

        [FirestorePropertyAttribute] public int[] CardZonePosition { get; set; } = new int[0];
        [FirestorePropertyAttribute] public float[] CardsPositionsX { get; set; } = new float[0];
        [FirestorePropertyAttribute] public float[] CardsPositionsY { get; set; } = new float[0];
        [FirestorePropertyAttribute] public int[] IndexesOfEditingCards { get; set; } = new int[0];
        [FirestorePropertyAttribute] public int BackgroundSpriteIndex { get; set; } = -1;
        [FirestorePropertyAttribute] public bool IsFinished { get; set; }
    }
}
