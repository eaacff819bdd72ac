/*
 * Finds other users by role or by name. SearchByRole and SearchByText send a query and remember
 * what was asked. Each receiving client answers only if it matches, either by holding the role or
 * by its name matching the pattern. SearchResponseHandler raises OnSearchSuccess with the sender's
 * id only when the reply echoes the latest query. Init must register both handlers before
 * searching.
 */
using System;
using System.Text.RegularExpressions;
using Firebase.Firestore;
using SelviVio.Runtime.App.Services.Search.Model.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Systems.Communication;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Services.Search
{
	public class SearchService : BaseService<SearchService>
	{
#region Events
		/// <summary>
		/// Raised once per matching reply, with the replying user's id.
		/// </summary>
		public static event Action<int> OnSearchSuccess = _ => { };
#endregion

#region Fields
		/// <summary>
		/// The most recent role and pattern, kept so that replies to older queries can be told
		/// apart.
		/// </summary>
		private static int _lastSearchRoleId;
		private static string _lastSearchPattern = string.Empty;
#endregion

#region Initializing
		public static void Init()
		{
			CommunicationSystem.Data.AddHandler<SearchRequestData>(SearchRequestHandler);
			CommunicationSystem.Data.AddHandler<SearchResponseData>(SearchResponseHandler);
		}

		public static void SearchByRole(int searchRoleId)
		{
			_lastSearchRoleId = searchRoleId;
			
			SearchRequestData searchRequestData = new SearchRequestData
			{
				SearchRoleId = searchRoleId
			};
			
			CommunicationSystem.Data.Send(searchRequestData);
		}
		
		public static void SearchByText(string searchText)
		{
			// The text is trimmed and escaped, so symbols are taken literally. For "ann" the
			// pattern is \b(ann\S*)\b, which matches a name word starting with "ann", such as
			// "Annabel".
			_lastSearchPattern = $"\\b({Regex.Escape(searchText.Trim())}\\S*)\\b";
			
			// SearchRoleId is left at 0, which marks this as a text search for receivers.
			SearchRequestData searchRequestData = new SearchRequestData
			{
				SearchPattern = _lastSearchPattern
			};
			
			CommunicationSystem.Data.Send(searchRequestData);
		}
#endregion

#region Events handling
		private static void SearchRequestHandler(SearchRequestData data)
		{
			if (IsCurrentUserSuitable(data))
			{
				SearchResponseData responseData = new SearchResponseData
				{
					PlayerRolesData = UsersModel.CurrentPlayerRoles,
					SearchPattern = data.SearchPattern,
					SearchRoleId = data.SearchRoleId
				};

				CommunicationSystem.Data.Send(data.SenderUserId, responseData);
			}
		}
		
		private static void SearchResponseHandler(SearchResponseData data)
		{
			// Text replies must carry role id 0 and a pattern equal to the last one sent; role
			// replies need a positive id equal to the last role asked.
			bool matchSearchPattern = data.SearchRoleId == 0 && data.SearchPattern == _lastSearchPattern;
			bool matchSearchRoleId = data.SearchRoleId > 0 && data.SearchRoleId == _lastSearchRoleId;
			
			if (matchSearchRoleId || matchSearchPattern)
			{
				OnSearchSuccess.SafeInvoke(data.SenderUserId);
			}
		}
#endregion
		
#region Helpers
		private static bool IsCurrentUserSuitable(SearchRequestData data)
		{
			// A positive role id means a role search; the pattern is not checked.
			if (data.SearchRoleId > 0)
			{
				return UsersModel.HasCurrentRole(data.SearchRoleId);
			}
			
			try
			{
				// Case-insensitive match against this client's name, with a 100 ms limit on how
				// long the regex may run.
				return Regex.IsMatch(UsersModel.CurrentName, data.SearchPattern, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(100));
			}
			catch (RegexMatchTimeoutException)
			{
				// A match that runs too long counts as no match, so no reply is sent.
				return false;
			}
		}
#endregion
	}
}
