/*
 * Incoming-call prompt that shows who is calling and whether it is a voice or video call, then
 * answers through CallModel. Show(data) stores the call data and fills the texts before the popup
 * appears. The Yes and No buttons, or the Y and N keys, dispatch accept or reject and then hide.
 * Button listeners are attached only while the popup is enabled.
 */
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Call
{
	public class CallRequestSubview : BaseCallSubview
	{
		[SerializeField] private Button _buttonYes;
		[SerializeField] private Button _buttonNo;
		[SerializeField] private GameObject _gameObjectToggleVideo;
		[SerializeField] private BaseLoadingHelper _loadingHelper;
		[SerializeField] private BaseTextLocalizer _textContent;
		[SerializeField] private TMP_Text _textInfo;
		[SerializeField] private TMP_Text _textName;

		private CallPrivateData _data;


		#region API

		public void Show(CallPrivateData data)
		{
			_data = data;
			UpdateView();
			Show();
		}

		#endregion

		#region UNITY EVENTS

		protected override void OnEnable()
		{
			base.OnEnable();

			_buttonYes.onClick.AddListener(HandleYes);
			_buttonNo.onClick.AddListener(HandleNo);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_buttonYes.onClick.RemoveListener(HandleYes);
			_buttonNo.onClick.RemoveListener(HandleNo);
		}

		#endregion


		#region INPUT

		protected override void ProcessKeysInput()
		{
			base.ProcessKeysInput();

			// Y is checked first, so if both keys go down in the same frame the call is accepted.
			if (Input.GetKeyDown(KeyCode.Y))
				HandleYes();
			else if (Input.GetKeyDown(KeyCode.N))
				HandleNo();
		}

		#endregion

		#region VIEW

		private void UpdateView()
		{
			// A video call shows the video toggle and the video prompt text, and any other mode is
			// treated as voice.
			bool isVideo = _data.CallData.Mode == CommunicationMode.Video;
			string textId = isVideo ? "act.cmu.WantsVideoCall" : "act.cmu.WantsVoiceCall";
			_gameObjectToggleVideo.SetActive(isVideo);
			_textContent.ChangeId(textId);

			BadgeUtil.Set(_data.SenderUserId, _textName, _textInfo, false, _loadingHelper);
		}

		#endregion

		#region HANDLERS

		private void HandleYes()
		{
			// The response is dispatched before Hide. The automatic timeout from BaseCallSubview
			// calls Hide directly, so this class sends neither answer in that case.
			CallModel.DispatchWantResponseAccept(_data);
			Hide();
		}

		private void HandleNo()
		{
			CallModel.DispatchWantResponseReject(_data);
			Hide();
		}

		#endregion
	}
}
