/*
 * Firestore-mapped settings for the WhoAmI activity, with no fields beyond the scoreboard base.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model.DataHolders;
using SelviVio.Runtime.Core.Models.Activities.Data;


namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Model.Data.Settings
{
[FirestoreData]
public class WhoAmISettings : BaseScoreboardSettings
{
}
}
