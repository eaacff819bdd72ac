/*
 * Firestore-mapped shared record of a role's flipchart results, stored under id 1000 plus the role
 * id. FlipchartModel stamps ActivityStartId when saving and compares it with the current run to
 * decide whether the stored results belong to an earlier game. The default background index is -1.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data
{
    [FirestoreData]
    public class FlipchartResultsData : ServerSharedData
    {
        [FirestorePropertyAttribute] public List<int> IndexesOfUserCards { get; set; } = new List<int>();
        [FirestorePropertyAttribute] public List<float> CardsPositionsX { get; set; } = new List<float>();
        [FirestorePropertyAttribute] public List<float> CardsPositionsY { get; set; } = new List<float>();
        [FirestorePropertyAttribute] public List<bool> CardsResults { get; set; } = new List<bool>();
        [FirestorePropertyAttribute] public int BackgroundSpriteIndex { get; set; } = -1;
        [FirestorePropertyAttribute] public long ActivityStartId { get; set; }
    }
}
