/*
 * Profile form in the launching flow. On enable, the fields are filled from
 * FirebaseService.Account. Either next button validates the name, writes all three fields back to
 * the account, shows a loading popup and saves the account. On success the popup is hidden and the
 * subclass's GoNextScreen picks where to go.
 */
using SelviVio.Runtime.App.Apps;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Loading;
using SelviVio.Runtime.Core.Services.Loading.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace SelviVio.Runtime.App.Screens.Launching
{
	public abstract class BaseUpdateAccountScreen : BaseLaunchingScreen
	{
		[SerializeField]
		private Button _buttonNext;
		[SerializeField]
		private Button _buttonNextNavigator;
		[SerializeField]
		private TMP_InputField _inputFieldName;
		[SerializeField]
		private TMP_InputField _inputFieldPosition;
		[SerializeField]
		private TMP_InputField _inputFieldCompany;

		/// <summary>
		/// Runs only after the account save succeeds; subclasses choose the following screen.
		/// </summary>
		protected abstract void GoNextScreen();

		protected virtual void Awake()
		{
			_buttonNext.onClick.AddListener(HandleNext);
			_buttonNextNavigator.onClick.AddListener(HandleNext);
		}

		protected virtual void OnEnable()
		{
			_inputFieldName.text = FirebaseService.Account.Name;
			_inputFieldCompany.text = FirebaseService.Account.Company;
			_inputFieldPosition.text = FirebaseService.Account.Position;
		}

		private void HandleNext()
		{
			// Only the name is checked here, so position and company can be empty and still be
			// saved.
			if (InputFieldsUtil.ValidateName(_inputFieldName))
			{
				FirebaseService.Account.Name = _inputFieldName.text;
				FirebaseService.Account.Position = _inputFieldPosition.text;
				FirebaseService.Account.Company = _inputFieldCompany.text;
				Loading.ShowMinimal(3f);
				// On failure LaunchingApp.HandleFail runs instead of HandleSuccess, so
				// GoNextScreen is not reached.
				FirebaseService.SetAccount(HandleSuccess, LaunchingApp.HandleFail);
			}
		}

		private void HandleSuccess()
		{
			Loading.Hide();
			GoNextScreen();
		}
	}
}
