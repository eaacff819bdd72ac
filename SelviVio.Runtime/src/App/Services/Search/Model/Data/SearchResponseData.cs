/*
 * Reply from a user who matched a search, carrying that user's role data and badge.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces;

namespace SelviVio.Runtime.App.Services.Search.Model.Data
{
	[FirestoreData]
	public class SearchResponseData : WithBadgePrivateData, IVolatileWithUserStored
	{
		[FirestoreProperty] public PlayerRolesData PlayerRolesData {get; set;}
		/// <summary>
		/// Both query fields are echoed back so the requester can match the reply to its latest
		/// search.
		/// </summary>
		[FirestoreProperty] public string SearchPattern {get; set;} = string.Empty;
		[FirestoreProperty] public int SearchRoleId {get; set;}
		
		/// <summary>
		/// Hands the badge and role data to code that collects user-stored data from volatile
		/// messages.
		/// </summary>
		void IVolatileWithUserStored.AddUserStoredTo(List<UserStoredData> userStored)
		{
			userStored.Add(BadgeData);
			userStored.Add(PlayerRolesData);
		}
	}
}
