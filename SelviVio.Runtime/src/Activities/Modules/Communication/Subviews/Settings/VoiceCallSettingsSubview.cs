/*
 * Settings panel for voice calls that moves the call and voice option blocks between the UI and
 * Data after the base step. When filling the UI, the blocks read the Data property, not the
 * argument.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Settings
{
	public class VoiceCallSettingsSubview : BaseCommunicationSettingsSubview<VoiceCallSettings>
	{
		[SerializeField] private CallOptionsUI _callOptionsUI;
		[SerializeField] private VoiceOptionsUI _voiceOptionsUI;


		protected override void SetDataFromUI()
		{
			base.SetDataFromUI();

			SetDataFromUI(Data.Call, _callOptionsUI);
			SetDataFromUI(Data.Voice, _voiceOptionsUI);
		}

		protected override void SetUIFromData(VoiceCallSettings data)
		{
			base.SetUIFromData(data);

			SetUIFromData(_callOptionsUI, Data.Call);
			SetUIFromData(_voiceOptionsUI, Data.Voice);
		}
	}
}
