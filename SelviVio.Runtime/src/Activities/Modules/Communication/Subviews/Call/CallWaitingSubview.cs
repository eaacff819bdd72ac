/*
 * Outgoing-call popup that waits for the other user's answer. It remembers the mode and user
 * passed to Show, and it hides when CallModel reports a response matching both or when the base
 * timeout runs out.
 */
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Call
{
	public class CallWaitingSubview : BaseCallSubview
	{
		private CommunicationMode _mode;
		private int _otherUserId;


		#region API

		public void Show(CommunicationMode mode, int otherUserId)
		{
			_mode = mode;
			_otherUserId = otherUserId;

			Show();
		}

		#endregion

		#region UNITY EVENTS

		protected override void OnEnable()
		{
			base.OnEnable();

			CallModel.OnCallResponse += CallResponseHandler;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			CallModel.OnCallResponse -= CallResponseHandler;
		}

		#endregion


		#region HANDLERS

		private void CallResponseHandler(CommunicationMode mode, int otherUserId)
		{
			// A response for another mode or another user is ignored, and the popup stays up.
			if (mode != _mode)
				return;

			if (otherUserId != _otherUserId)
				return;

			Hide();
		}

		#endregion
	}
}
