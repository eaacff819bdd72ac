/*
 * Reply sent back to the issuer of a role command, carrying the target's updated role data.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces;

namespace SelviVio.Runtime.App.Services.PlayerRoles.Model.Data
{
	[FirestoreData]
	public class PlayerRoleResponseData : VolatilePrivateData, IVolatileWithUserStored
	{
		/// <summary>
		/// One shared instance, refilled by the handler before each send.
		/// </summary>
		public static readonly PlayerRoleResponseData Instance = new PlayerRoleResponseData();
		
		[FirestoreProperty] public PlayerRolesData PlayerRolesData {get; set;}
		
		/// <summary>
		/// Exposes the carried role data to code that collects user-stored data from volatile
		/// messages.
		/// </summary>
		void IVolatileWithUserStored.AddUserStoredTo(List<UserStoredData> userStored)
		{
			userStored.Add(PlayerRolesData);
		}
	}
}
