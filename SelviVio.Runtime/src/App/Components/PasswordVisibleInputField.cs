/*
 * Wraps a TMP input field with a button that toggles between a masked password state and a
 * plain-text state, swapping the button sprite to match. Start applies the initial state,
 * Invisible as the enum default, before hooking the button, and both SetState and clicks route
 * through UpdateByState.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Components
{
	public class PasswordVisibleInputField : MonoBehaviour
	{
		[SerializeField]
		private TMP_InputField _inputField;
		[SerializeField]
		private Button _buttonChangeState;
		[SerializeField]
		private Image _imageChangeStateButton;
		[SerializeField]
		private Sprite _spriteVisibleState;
		[SerializeField]
		private Sprite _spriteInvisibleState;

		private State _currentState;

		public string Value
		{
			get => _inputField.text;
			set => _inputField.text = value;
		}

		private void Start()
		{
			UpdateByState();

			_buttonChangeState.onClick.AddListener(OnButtonChangeStateClicked);
		}

		public void SetState(State state)
		{
			// Setting the current state again does nothing.
			if (state == _currentState)
				return;

			_currentState = state;
			
			UpdateByState();
		}
		
		private void OnButtonChangeStateClicked()
		{
			_currentState = _currentState == State.Visible ? State.Invisible : State.Visible;
			
			UpdateByState();
		}

		private void UpdateByState()
		{
			// The text is saved, cleared and written back after the settings change, so the same
			// value is re-applied under the new content type.
			var temp = _inputField.text;
			
			_inputField.text = string.Empty;

			switch (_currentState)
			{
				case State.Invisible:
					_inputField.readOnly = false;
					_inputField.shouldHideMobileInput = false;
					_inputField.contentType = TMP_InputField.ContentType.Password;
					
					_imageChangeStateButton.sprite = _spriteInvisibleState;
					
					break;
				case State.Visible:
					// In the visible state the field is read-only and hides mobile input, so plain
					// text shows but cannot be edited.
					_inputField.readOnly = true;
					_inputField.shouldHideMobileInput = true;
					_inputField.contentType = TMP_InputField.ContentType.Standard;
					
					_imageChangeStateButton.sprite = _spriteVisibleState;
					
					break;
			}

			_inputField.text = temp;
		}
		
		public enum State
		{
			Invisible,
			Visible
		}
	}
}
