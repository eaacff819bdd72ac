/*
 * Settings panel for voice zones that moves the voice and zone option blocks between the UI and
 * Data after the base step. When filling the UI, the blocks read the Data property, not the
 * argument.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Settings
{
	public class VoiceZoneSettingsSubview : BaseCommunicationSettingsSubview<VoiceZoneSettings>
	{
		[SerializeField] private VoiceOptionsUI _voiceOptionsUI;
		[SerializeField] private ZoneOptionsUI _zoneOptionsUI;


		protected override void SetDataFromUI()
		{
			base.SetDataFromUI();

			SetDataFromUI(Data.Voice, _voiceOptionsUI);
			SetDataFromUI(Data.Zone, _zoneOptionsUI);
		}

		protected override void SetUIFromData(VoiceZoneSettings data)
		{
			base.SetUIFromData(data);

			SetUIFromData(_voiceOptionsUI, Data.Voice);
			SetUIFromData(_zoneOptionsUI, Data.Zone);
		}
	}
}
