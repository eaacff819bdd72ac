/*
 * Empty Firestore message asking a user for their badge; the shared Instance is reused for each
 * send.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.App.Services.Badges.Model.Data
{
	[FirestoreData]
	public class BadgeRequestData : VolatilePrivateData
	{
		public BadgeRequestData() { }

		public static readonly BadgeRequestData Instance = new();
	}
}
