/*
 * Firestore-mapped settings for the snowball activity, adding nothing to the scoreboard base.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Model.Data
{
[FirestoreData]
public class SnowballsSettings : BaseScoreboardSettings
{
}
}
