/*
 * Settings panel for video zones with video, voice and zone option blocks. After the base step,
 * each block is copied from the UI into Data, or from Data back into the UI. The reverse direction
 * runs after base.SetUIFromData(data) and reads the Data property rather than the parameter.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Settings
{
	public class VideoZoneSettingsSubview : BaseCommunicationSettingsSubview<VideoZoneSettings>
	{
		[SerializeField] private VideoOptionsUI _videoOptionsUI;
		[SerializeField] private VoiceOptionsUI _voiceOptionsUI;
		[SerializeField] private ZoneOptionsUI _zoneOptionsUI;


		protected override void SetDataFromUI()
		{
			base.SetDataFromUI();

			SetDataFromUI(Data.Video, _videoOptionsUI);
			SetDataFromUI(Data.Voice, _voiceOptionsUI);
			SetDataFromUI(Data.Zone, _zoneOptionsUI);
		}

		protected override void SetUIFromData(VideoZoneSettings data)
		{
			base.SetUIFromData(data);

			SetUIFromData(_videoOptionsUI, Data.Video);
			SetUIFromData(_voiceOptionsUI, Data.Voice);
			SetUIFromData(_zoneOptionsUI, Data.Zone);
		}
	}
}
