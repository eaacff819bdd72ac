/*
 * Paints a user's avatar according to their universal session data. The Long field must match the
 * start id of this component's activity, and the Int field gives the paint level. A matching
 * positive level sets up painting on the avatar's skinned mesh renderers the first time, then
 * switches to that level. Any other value restores the original look. The state is applied on
 * enable, updated on each session event for the same user and undone on disable.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Utils;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Components.Performers
{
    public class PaintingPerformer : AvatarVisualizerConsumer
    {
        [SerializeField] private UserIdProviderMode _userIdProviderMode = UserIdProviderMode.UseProviderInParent;
        [SerializeField] private Texture2D _textureDetail;
        [SerializeField] private List<Texture2D> _texturesDetailMask;
        [SerializeField] private ActivityIdProvider _activityIdProvider;

        private IUserIdProvider _userIdProvider;
        private bool _wasPaintingBegun;

        private SkinnedMeshRenderer[] _renderers;

        private PaintingData _paintingData;

        private long ActivityStartId => ActivityTimeUtil.GetActivityStartId(_activityIdProvider.ActivityId);
        /// <summary>
        /// With UseCurrentUserId the local user is painted. Otherwise the id comes from an
        /// IUserIdProvider that Awake finds in a parent, inactive ones included.
        /// </summary>
        private int UserId => _userIdProviderMode == UserIdProviderMode.UseCurrentUserId ? UsersModel.CurrentUserId : _userIdProvider.UserId;

        protected override void Awake()
        {
            base.Awake();
            if (_userIdProviderMode == UserIdProviderMode.UseProviderInParent)
                _userIdProvider = GetComponentInParent<IUserIdProvider>(true);
        }

        private void OnEnable()
        {
            UsersModel.DataEvents.AddHandler<UniversalSessionUserData>(UniversalSessionUserHandler);
            // The stored state is applied at once, so the avatar is right without waiting for the
            // next event.
            UpdatePainting(UsersModel.GetUniversalSession(UserId));
        }

        private void OnDisable()
        {
            UsersModel.DataEvents.RemoveHandler<UniversalSessionUserData>(UniversalSessionUserHandler);
            RestoreOrigin();
        }

        private void UniversalSessionUserHandler(UniversalSessionUserData data)
        {
            if (data.UserId == UserId)
                UpdatePainting(data);
        }

        /// <summary>
        /// The first hit of this run begins the painting; each hit shows its level, the first hit the first mask.
        /// </summary>
        private void UpdatePainting(UniversalSessionUserData data)
        {
            // Data from an earlier run of the activity, or a level of 0 or less, counts as not
            // painted.
            if (data.Data.Long != ActivityStartId || data.Data.Int <= 0)
            {
                RestoreOrigin();
                return;
            }

            if (!_wasPaintingBegun)
            {
                _renderers = AvatarVisualizer.GetComponentsInChildren<SkinnedMeshRenderer>();
                _paintingData = PaintingUtil.InitFor(_renderers, _textureDetail, _texturesDetailMask);
                _wasPaintingBegun = true;
            }

            // Levels are 1-based: Int 3 selects index 2.
            PaintingUtil.SwitchTo(data.Data.Int - 1, _paintingData);
        }

        private void RestoreOrigin()
        {
            if (!_wasPaintingBegun)
                return;
            PaintingUtil.RestoreOrigin(_paintingData);
            // Clearing the flag makes the next painting collect the renderers and build the
            // painting data again.
            _wasPaintingBegun = false;
        }
    }
}
