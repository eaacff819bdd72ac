/*
 * A yes/no popup that shows a localized message and runs a callback on confirmation. Yes runs the
 * callback and closes the popup; No only closes it. The Y and N keys do the same while the input
 * module is in HUD or middle UI mode. With _useAsHud set, the popup uses HUD UI mode and never
 * changes spin mode.
 */
using System;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using InputModule = SelviVio.Runtime.Libs.InputLib.Modules.Input.InputModule;

namespace SelviVio.Runtime.App.Subviews.Popups.Confirm
{
	public class ConfirmPopupSubview : BasePopupSubview
	{
#region Inspector
		[SerializeField] private Button _buttonYes;
		[SerializeField] private Button _buttonNo;
		[SerializeField] private BaseTextLocalizer _textContent;
		[SerializeField] private bool _useAsHud;
#endregion
		
#region Fields
		/// <summary>
		/// Replaced on every Show; run only through the Yes path.
		/// </summary>
		private Action _onConfirmed;
#endregion

#region Accessing
		protected override UIMode UIMode
		{
			get
			{
				if (_useAsHud)
				{
					return UIMode.Hud;
				}
				
				return base.UIMode;
			}
		}

		protected override bool ToChangeSpinMode
		{
			get
			{
				// Used as a HUD, the popup never changes spin mode; otherwise the base class
				// decides.
				return _useAsHud == false && base.ToChangeSpinMode;
			}
		}
#endregion

#region Public methods
		/// <summary>
		/// The callback and text are set before showing, so a fast confirm uses the current ones.
		/// </summary>
		public void Show(string localizationId, Action onConfirmed, params object[] objectsForFormat)
		{
			_onConfirmed = onConfirmed;
			
			_textContent.ChangeId(localizationId, objectsForFormat);
			Show();
		} 
#endregion

#region Main logic
		protected override void Awake()
		{
			base.Awake();
			
			_buttonYes.onClick.AddListener(ConfirmAndHide);
			_buttonNo.onClick.AddListener(Hide);
		}

		protected override void Update()
		{
			base.Update();
			
			// Keys are read only in HUD or middle UI mode.
			if (InputModule.IsHudOrMiddleUIMode)
			{
				ProcessKeys();
			}
		}
#endregion
		
#region External methods
		private void ConfirmAndHide()
		{
			_onConfirmed.SafeInvoke();
			Hide();
		}

		private void ProcessKeys()
		{
			// Y takes priority; the return stops N from being handled in the same frame.
			if (Input.GetKeyDown(KeyCode.Y))
			{
				ConfirmAndHide();
				return;
			}

			if (Input.GetKeyDown(KeyCode.N))
			{
				Hide();
			}
		}
#endregion
	}
}
