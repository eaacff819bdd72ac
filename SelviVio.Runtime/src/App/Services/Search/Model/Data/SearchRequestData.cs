/*
 * Search query sent without a target user.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.App.Services.Search.Model.Data
{
	[FirestoreData]
	public class SearchRequestData : VolatileSharedData
	{
		/// <summary>
		/// A value above zero means a search by role; zero means the pattern is used.
		/// </summary>
		[FirestoreProperty] public int SearchRoleId {get; set;}
		/// <summary>
		/// Regex built by SearchService.SearchByText.
		/// </summary>
		[FirestoreProperty] public string SearchPattern {get; set;} = string.Empty;
	}
}
