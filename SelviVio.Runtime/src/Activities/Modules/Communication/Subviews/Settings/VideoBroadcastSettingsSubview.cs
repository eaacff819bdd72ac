/*
 * Settings subview for a video broadcast. It adds the broadcast, video and voice option groups on
 * top of the common group handled by the base class, and moves each of them between the
 * VideoBroadcastSettings data and its Inspector-assigned controls.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Settings
{
    public class VideoBroadcastSettingsSubview : BaseCommunicationSettingsSubview<VideoBroadcastSettings>
    {
        [SerializeField]
        private BroadcastOptionsUI _broadcastOptionsUI;

        [SerializeField]
        private VideoOptionsUI _videoOptionsUI;

        [SerializeField]
        private VoiceOptionsUI _voiceOptionsUI;

        /// <summary>
        /// The base call runs first so the common group is written too. The three groups then write
        /// into separate parts of Data and do not overlap.
        /// </summary>
        protected override void SetDataFromUI()
        {
            base.SetDataFromUI();
            SetDataFromUI(Data.Broadcast, _broadcastOptionsUI);
            SetDataFromUI(Data.Video, _videoOptionsUI);
            SetDataFromUI(Data.Voice, _voiceOptionsUI);
        }

        /// <summary>
        /// Fills the common fields through the base class first, then the broadcast, video and
        /// voice fields from Data.
        /// </summary>
        protected override void SetUIFromData(VideoBroadcastSettings data)
        {
            base.SetUIFromData(data);
            SetUIFromData(_broadcastOptionsUI, Data.Broadcast);
            SetUIFromData(_videoOptionsUI, Data.Video);
            SetUIFromData(_voiceOptionsUI, Data.Voice);
        }
    }
}
