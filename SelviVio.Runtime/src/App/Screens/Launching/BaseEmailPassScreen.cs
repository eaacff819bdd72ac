/*
 * Shared email and password form for launching screens. Each enable refills the fields from the
 * static last-entered values. Subclasses call UpdateLastEmailPassword to trim the fields and store
 * them. A toggle switches the password field between masked and plain text.
 */
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.UILib.Runtime.Model.Utils;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users.Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Launching
{
	public abstract class BaseEmailPassScreen : BaseLaunchingScreen
	{
		[SerializeField]
		protected TMP_InputField _inputFieldEmail;
		[SerializeField]
		protected TMP_InputField _inputFieldPass;
		[SerializeField]
		protected Toggle _toggleShowPass;

		protected virtual void Awake()
		{
			_toggleShowPass.onValueChanged.AddListener(ShowPassHandler);
			// Sets masked mode at startup, because the listener only reacts to later toggle
			// changes.
			ShowPassHandler(false);
		}

		protected virtual void OnEnable()
		{
			_inputFieldEmail.text = LastInputEmail;
			_inputFieldPass.text = LastInputPassword;
			_toggleShowPass.isOn = false;
		}

		protected void UpdateLastEmailPassword()
		{
			InputFieldsUtil.TrimText(_inputFieldEmail);
			InputFieldsUtil.TrimText(_inputFieldPass);
			LastInputEmail = _inputFieldEmail.text;
			LastInputPassword = _inputFieldPass.text;
		}

		private void ShowPassHandler(bool value)
		{
			_inputFieldPass.contentType = value
				? TMP_InputField.ContentType.Standard
				: TMP_InputField.ContentType.Password;

			// Moves focus to the password field once an email is filled in, and to the email field
			// otherwise.
			UIUtil.SelectAfterFrames(_inputFieldEmail.text.Length > 0 ? _inputFieldPass : _inputFieldEmail, this);
		}
	}
}
