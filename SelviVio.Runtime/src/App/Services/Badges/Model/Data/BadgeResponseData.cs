/*
 * Firestore reply to a badge request, built on WithBadgePrivateData; the shared Instance is
 * reused.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Users.Data;

namespace SelviVio.Runtime.App.Services.Badges.Model.Data
{
	[FirestoreData]
	public class BadgeResponseData : WithBadgePrivateData
	{
		public BadgeResponseData() { }

		public static readonly BadgeResponseData Instance = new();
	}
}
