/*
 * Runs the top bar of the broadcast screen. It switches between a default container and a floating
 * screen-share window as CommunicationModel reports broadcast changes. OnEnable resets the view to
 * the default container, hides both share subviews and subscribes to model and button events, and
 * OnDisable removes the same subscriptions. Closing the floating window brings the default
 * container back.
 */
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Window;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Broadcast
{
	public class BroadcastTopSubview : BaseTopSubview
	{
		[SerializeField] private Button _buttonFloatingWindow;
		[SerializeField] private GameObject _containerDefault;
		[SerializeField] private FloatingScreenShareSubview _floatingScreenShareSubview;
		[SerializeField] private SelectScreenShareSubview _selectScreenShareSubview;


		#region UNITY EVENTS

		protected override void OnEnable()
		{
			base.OnEnable();

			AddHandlers();
			ShowContainerDefault();
			UpdateFloatingButtonState();

			_floatingScreenShareSubview.Hide();
			_selectScreenShareSubview.Hide();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			RemoveHandlers();
		}

		#endregion

		#region HANDLERS

		private void AddHandlers()
		{
			// The button reopens the floating share window by hand, and UpdateFloatingButtonState
			// keeps it visible only while a screen is broadcast.
			_buttonFloatingWindow.onClick.AddListener(_floatingScreenShareSubview.Show);

			_floatingScreenShareSubview.OnHide += ShowContainerDefault;
			CommunicationModel.OnBroadcastScreenChanged += BroadcastScreenHandler;
			CommunicationModel.OnWantBroadcastScreen += _selectScreenShareSubview.Show;
		}

		private void RemoveHandlers()
		{
			_buttonFloatingWindow.onClick.RemoveListener(_floatingScreenShareSubview.Show);

			_floatingScreenShareSubview.OnHide -= ShowContainerDefault;
			CommunicationModel.OnBroadcastScreenChanged -= BroadcastScreenHandler;
			CommunicationModel.OnWantBroadcastScreen -= _selectScreenShareSubview.Show;
		}

		private void ShowContainerDefault()
		{
			_containerDefault.SetActive(true);
		}

		private void UpdateFloatingButtonState()
		{
			_buttonFloatingWindow.gameObject.SetActive(CommunicationModel.BroadcastScreen);
		}

		private void BroadcastScreenHandler()
		{
			UpdateFloatingButtonState();
			// While a screen is broadcast the default container is hidden, and it returns when
			// broadcasting stops.
			_containerDefault.SetActive(!CommunicationModel.BroadcastScreen);

			// Showing needs both an active broadcast and WindowModule.CanSwitchFloating. In every
			// other case the floating window is hidden, including when broadcasting stops.
			if (CommunicationModel.BroadcastScreen && WindowModule.CanSwitchFloating)
				_floatingScreenShareSubview.Show();
			else
				_floatingScreenShareSubview.Hide();
		}

		#endregion
	}
}
