using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Components.Performers
{
    /// <summary>
    /// Holds the state for painting avatar renderers of one user within one activity run.
    /// </summary>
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

        /// <summary>
        /// Identifies the current run of the activity, derived from its activity id.
        /// </summary>
        private long ActivityStartId => ActivityTimeUtil.GetActivityStartId(_activityIdProvider.ActivityId);
        private int UserId => _userIdProvider.UserId;
    }
}
