/*
 * Firestore reply carrying the sender's current area index and room id; the shared Instance is
 * filled and reused for sending.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.App.Services.Locations.Model.Data
{
	[FirestoreData]
	public class LocationResponseData : VolatilePrivateData
	{
		[FirestoreProperty]
		public int CurrentAreaIndex { get; set; }

		[FirestoreProperty]
		public int CurrentRoomId { get; set; }

		public LocationResponseData() { }

		public static readonly LocationResponseData Instance = new();
	}
}
