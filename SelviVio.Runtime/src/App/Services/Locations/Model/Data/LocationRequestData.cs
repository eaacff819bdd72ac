/*
 * Empty Firestore message requesting another user's location; the shared Instance is reused for
 * each send.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.App.Services.Locations.Model.Data
{
	[FirestoreData]
	public class LocationRequestData : VolatilePrivateData
	{
		public LocationRequestData() { }

		public static readonly LocationRequestData Instance = new();
	}
}
