/*
 * Sends weather settings when Send is pressed. It stamps the shared WeatherData with the server
 * time from FirebaseService and parses speed and start hour from the input fields. It then shows a
 * loading indicator and sends the data to the server with popup handlers for the result.
 */
using System.Globalization;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.App.Modules.World.Model.Data;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Systems.Communication;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.Weather
{
	public class WeatherSubview : BaseAdminSubview
    {
        [SerializeField]
        private Button _buttonSend;
        [SerializeField]
        private TMP_InputField _inputFieldSpeed;
        [SerializeField]
        private TMP_InputField _inputFieldStartHour;

        protected override void Awake()
        {
            base.Awake();
            // Added in Awake and never removed, so the button stays wired while the panel is
            // disabled.
            _buttonSend.onClick.AddListener(SendClickHandler);
        }

        private void SendClickHandler()
        {
            var data = SharedModel.GetOrInitServer<WeatherData>(WeatherData.Id);
            data.ServerTime = FirebaseService.GetServerTime();
            // The invariant culture reads "1.5" with a dot on any device locale. Text that is not
            // a number makes float.Parse throw, and nothing is sent.
            data.Speed = float.Parse(_inputFieldSpeed.text, CultureInfo.InvariantCulture);
			data.StartHour = float.Parse(_inputFieldStartHour.text, CultureInfo.InvariantCulture);
			Loading.ShowMinimal(3);
			CommunicationSystem.SendServerShared(data, PopupsUtil.ProcessSuccess, PopupsUtil.ProcessFail);
        }
	}
}
