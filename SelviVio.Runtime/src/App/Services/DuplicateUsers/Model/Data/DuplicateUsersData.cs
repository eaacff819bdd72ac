/*
 * Duplicate-session message. RandomValue tells sessions apart, ServerTime lets receivers ignore
 * old messages, and Instance holds this session's last sent values.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.App.Services.DuplicateUsers.Model.Data
{
	[FirestoreData]
	public class DuplicateUsersData : VolatilePrivateData
	{
		[FirestoreProperty]
		public int RandomValue { get; set; }

		[FirestoreProperty]
		public double ServerTime { get; set; }

		public DuplicateUsersData() { }

		public static readonly DuplicateUsersData Instance = new();
	}
}
