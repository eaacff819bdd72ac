/*
 * A search box that sends a name search only after typing pauses. Each edit that reaches the
 * minimum length moves the deadline forward and shows a progress tip. Update fires the search once
 * the deadline passes and the text is still long enough. Success events from SearchService are
 * passed on to this subview's own listeners while it is enabled.
 */
using System;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;


namespace SelviVio.Runtime.App.Services.Search.Subviews
{
	public class SearchSubview : BaseSubview
	{
#region Events
		public event Action<int> OnSearchSuccess = _ => { };
		public event Action<string> OnSearchValueChanged = _ => { };
#endregion
		
#region Inspector
		[SerializeField] private GameObject _gameObjectProgressTip;
		[SerializeField] private TMP_InputField _inputFieldSearch;
		/// <summary>
		/// Pause in seconds after the last qualifying edit before the search is sent.
		/// </summary>
		[SerializeField] private float _timeoutBeforeSearch = 1f;
#endregion
		
#region Fields
		/// <summary>
		/// float.MaxValue means no search is pending.
		/// </summary>
		private float _timeToRequestUsers = float.MaxValue;
#endregion
		
#region Accessing
		private static EventSettingsData EventSettings => SharedModel.EventSettings;
		private static int MinSearchLength => EventSettings.MinSearchLength;
#endregion
		
#region Public methods
		public void ResetSearch()
		{
			_inputFieldSearch.text = string.Empty;
			_inputFieldSearch.caretPosition = 0;
		}

		/// <summary>
		/// Role ids of zero or below are ignored.
		/// </summary>
		public void RequestByRole(int roleId)
		{
			if (roleId > 0)
			{
				// Only the tip is hidden; a pending text deadline is left as it is.
				HideProgressTip();
				SearchService.SearchByRole(roleId);
			}
		}
#endregion

#region Main logic
		private void OnEnable()
		{
			_inputFieldSearch.onValueChanged.AddListener(InputFieldHandler);
			SearchService.OnSearchSuccess += SearchSuccessHandler;
		}

		private void OnDisable()
		{
			_inputFieldSearch.onValueChanged.RemoveListener(InputFieldHandler);
			SearchService.OnSearchSuccess -= SearchSuccessHandler;
		}

		private void Update()
		{
			RequestUsersIfNeed();
		}
#endregion

#region External events handling
		private void SearchSuccessHandler(int value)
		{
			OnSearchSuccess.Invoke(value);
		}

		private void InputFieldHandler(string value)
		{
			// Listeners are told about every change, including short or empty text.
			OnSearchValueChanged.Invoke(value);
			
			// Null text gives a null length, and the comparison is then false, so the tip is
			// hidden.
			if (value?.Length >= MinSearchLength)
			{
				// For example, with a 1 second pause, edits at 5.0 and 5.4 move the deadline to
				// 6.4.
				_timeToRequestUsers = Time.time + _timeoutBeforeSearch;
				ShowProgressTip();
			}
			else
			{
				HideProgressTip();
			}
		}
#endregion

#region Helpers
		private void RequestUsersIfNeed()
		{
			// The length is checked again, so text shortened after the last edit sends nothing.
			if (Time.time > _timeToRequestUsers && _inputFieldSearch.text?.Length >= MinSearchLength)
			{
				// The deadline is reset first, so each pause sends exactly one request.
				_timeToRequestUsers = float.MaxValue;
				HideProgressTip();
				SearchService.SearchByText(_inputFieldSearch.text);
			}
		}

		private void ShowProgressTip()
		{
			_gameObjectProgressTip.SetActive(true);
			// Moved to the last sibling so it draws above the other children.
			_gameObjectProgressTip.transform.SetAsLastSibling();
		}

		private void HideProgressTip()
		{
			_gameObjectProgressTip.SetActive(false);
		}
#endregion
	}
}
