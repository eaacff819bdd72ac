/*
 * Admin panel that edits the shared event settings and sends them to the server. The send listener
 * is attached once in Awake, while every OnEnable refills the dropdown, input fields and toggle
 * from SharedModel.EventSettings. On send, SetDataFromUI copies the controls into that same data
 * object and SetUIFromData writes the stored values back into the controls. The object is then
 * sent, with popup callbacks for success and failure.
 */
using System.Globalization;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Systems.Communication;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.EventSettings
{
    public class EventSettingsSubview : BaseAdminSubview
    {
        [SerializeField] private Button _buttonSend;

        [SerializeField] private TMP_Dropdown _dropdownVoiceCommunication;

        [SerializeField] private TMP_InputField _inputDelayHandleRoom;
        [SerializeField] private TMP_InputField _inputEventVersion;
        [SerializeField] private TMP_InputField _inputKeepConnectionInterval;
        [SerializeField] private TMP_InputField _inputMaxPlayers;
        [SerializeField] private TMP_InputField _inputMinSearchLength;
        [SerializeField] private TMP_InputField _inputPhotonObserverInterval;
        [SerializeField] private TMP_InputField _inputRequestServerInterval;
        [SerializeField] private TMP_InputField _inputUserPingInterval;

        [SerializeField] private Toggle _toggleUseNearbyRooms;

        private static EventSettingsData EventSettings => SharedModel.EventSettings;

        /// <summary>
        /// The send listener is added in Awake rather than OnEnable, so it is attached once however
        /// often the panel is enabled.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _buttonSend.onClick.AddListener(SendClickHandler);

            _inputEventVersion.text = SharedModel.StartEventData._eventVersion.ToString();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            SetUIFromData(EventSettings);
        }

        /// <summary>
        /// Writing the data back right after reading it makes the controls show exactly what will
        /// be sent, in the same formatting used on enable.
        /// </summary>
        private void SendClickHandler()
        {
            SetDataFromUI(EventSettings);
            SetUIFromData(EventSettings);

            Loading.ShowMinimal(3f);
            CommunicationSystem.SendServerShared(EventSettings, PopupsUtil.ProcessSuccess, PopupsUtil.ProcessFail);
        }

        private void SetDataFromUI(EventSettingsData data)
        {
            // The vendor is stored as a byte of the enum value picked by its dropdown position.
            data.VoiceCommunication = (byte)GetVoiceCommunicationVendor();

            // Each field is parsed by InputFieldsUtil, with the field's current data value passed
            // in as the second argument.
            data.DelayHandleRoom = InputFieldsUtil.Parse(_inputDelayHandleRoom, data.DelayHandleRoom);
            data.EventVersion = InputFieldsUtil.Parse(_inputEventVersion, data.EventVersion);
            data.KeepConnectionInterval = InputFieldsUtil.Parse(_inputKeepConnectionInterval, data.KeepConnectionInterval);
            data.MaxPlayers = InputFieldsUtil.Parse(_inputMaxPlayers, data.MaxPlayers);
            data.MinSearchLength = InputFieldsUtil.Parse(_inputMinSearchLength, data.MinSearchLength);
            data.PhotonObserverInterval = InputFieldsUtil.Parse(_inputPhotonObserverInterval, data.PhotonObserverInterval);
            data.RequestServerInterval = InputFieldsUtil.Parse(_inputRequestServerInterval, data.RequestServerInterval);
            data.UserPingInterval = InputFieldsUtil.Parse(_inputUserPingInterval, data.UserPingInterval);

            data.UseNearbyRooms = _toggleUseNearbyRooms.isOn;
        }

        private void SetUIFromData(EventSettingsData data)
        {
            _dropdownVoiceCommunication.InitWith((VoiceCommunicationVendor)data.VoiceCommunication);

            // Fields formatted with the invariant culture show a dot decimal separator whatever
            // the device locale. The others are written with plain ToString.
            _inputDelayHandleRoom.text = data.DelayHandleRoom.ToString(CultureInfo.InvariantCulture);
            _inputEventVersion.text = data.EventVersion.ToString();
            _inputKeepConnectionInterval.text = data.KeepConnectionInterval.ToString(CultureInfo.InvariantCulture);
            _inputMaxPlayers.text = data.MaxPlayers.ToString();
            _inputMinSearchLength.text = data.MinSearchLength.ToString();
            _inputPhotonObserverInterval.text = data.PhotonObserverInterval.ToString(CultureInfo.InvariantCulture);
            _inputRequestServerInterval.text = data.RequestServerInterval.ToString(CultureInfo.InvariantCulture);
            _inputUserPingInterval.text = data.UserPingInterval.ToString(CultureInfo.InvariantCulture);

            _toggleUseNearbyRooms.isOn = data.UseNearbyRooms;
        }

        /// <summary>
        /// Maps the dropdown index to the enum value at that position in EnumUtil.GetValues; for
        /// example, index 1 gives the second value returned. The dropdown options must therefore be
        /// in that order, and the index must be within its length.
        /// </summary>
        private VoiceCommunicationVendor GetVoiceCommunicationVendor()
        {
            var index = _dropdownVoiceCommunication.value;

            return EnumUtil.GetValues<VoiceCommunicationVendor>()[index];
        }
    }
}
