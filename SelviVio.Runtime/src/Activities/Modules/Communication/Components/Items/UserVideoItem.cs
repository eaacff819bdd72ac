/*
 * Shows one user's video, or switches to a fallback look, by asking CommunicationModel for that
 * user's current video. It asks on enable, on every change to the model's video set, and when the
 * user id is set. The user id comes from a provider that SetUserId can override at runtime.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.VO;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Items
{
    public class UserVideoItem : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField, AutoSet]
        private GameObjectsActivator _activatorWhenVideo;

        [SerializeField]
        private UserIdProviderData _userIdProvider = new UserIdProviderData();

        [SerializeField]
        private BaseUserVideoVisualizer _visualizer;

        public void SetUserId(int userId)
        {
            // This replaces whatever id the provider resolved before, and the view refreshes at
            // once instead of waiting for the next model event.
            _userIdProvider.SpecialUserId = userId;

            UpdateView();
        }

        private void OnEnable()
        {
            CommunicationModel.OnUserVideosChanged += UpdateView;
            UpdateView();
        }

        private void OnDisable()
        {
            CommunicationModel.OnUserVideosChanged -= UpdateView;
        }

        private void UpdateView()
        {
            bool isReceiving;
            UserVideo data;

            isReceiving = CommunicationModel.TryGetUserVideo(UserIdProviderUtil.Provide(_userIdProvider, gameObject), out data);

            // When there is no video, the visualizer is left as it was and only the activator
            // changes.
            if (isReceiving)
            {
                _visualizer.Set(data);
            }

            _activatorWhenVideo.PerformActivateDeactivate(isReceiving);
        }
    }
}
