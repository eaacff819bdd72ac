/*
 * Settings panel for voice broadcasts that moves the broadcast and voice option blocks between the
 * UI and Data after the base step. When filling the UI, both blocks read the Data property, not
 * the data argument.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Settings
{
	public class VoiceBroadcastSettingsSubview : BaseCommunicationSettingsSubview<VoiceBroadcastSettings>
	{
		[SerializeField] private BroadcastOptionsUI _broadcastOptionsUI;
		[SerializeField] private VoiceOptionsUI _voiceOptionsUI;


		protected override void SetDataFromUI()
		{
			base.SetDataFromUI();

			SetDataFromUI(Data.Broadcast, _broadcastOptionsUI);
			SetDataFromUI(Data.Voice, _voiceOptionsUI);
		}

		protected override void SetUIFromData(VoiceBroadcastSettings data)
		{
			base.SetUIFromData(data);

			SetUIFromData(_broadcastOptionsUI, Data.Broadcast);
			SetUIFromData(_voiceOptionsUI, Data.Voice);
		}
	}
}
