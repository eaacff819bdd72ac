/*
 * Settings panel for video calls that extends the base with three option blocks: call, video and
 * voice. SetDataFromUI copies each block from the UI into Data. SetUIFromData fills the blocks
 * after base.SetUIFromData(data) has run, and it reads them from the Data property, not from the
 * argument.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Settings
{
	public class VideoCallSettingsSubview : BaseCommunicationSettingsSubview<VideoCallSettings>
	{
		[SerializeField] private CallOptionsUI _callOptionsUI;
		[SerializeField] private VideoOptionsUI _videoOptionsUI;
		[SerializeField] private VoiceOptionsUI _voiceOptionsUI;


		protected override void SetDataFromUI()
		{
			base.SetDataFromUI();

			SetDataFromUI(Data.Call, _callOptionsUI);
			SetDataFromUI(Data.Video, _videoOptionsUI);
			SetDataFromUI(Data.Voice, _voiceOptionsUI);
		}

		protected override void SetUIFromData(VideoCallSettings data)
		{
			base.SetUIFromData(data);

			SetUIFromData(_callOptionsUI, Data.Call);
			SetUIFromData(_videoOptionsUI, Data.Video);
			SetUIFromData(_voiceOptionsUI, Data.Voice);
		}
	}
}
