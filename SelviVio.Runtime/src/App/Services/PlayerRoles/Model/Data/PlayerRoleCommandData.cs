/*
 * Command carrying the complete new role mask, not a delta, for the user named by UserId.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.App.Services.PlayerRoles.Model.Data
{
	[FirestoreData]
	public class PlayerRoleCommandData : VolatilePrivateData
	{
		[FirestoreProperty] public long PlayerRolesMask {get; set;}
		[FirestoreProperty] public int UserId {get; set;}
	}
}
