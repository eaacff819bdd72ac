/*
 * Shared MonoBehaviour for local character entities. It holds the user id set by InitWith, derives
 * the avatar's look and LOD limits from UsersModel and AvatarsModule, and exposes the pose of the
 * character transform. It also tracks an optional PhotonView binding and raises
 * OnBindingStateChanged on every bind or unbind. Seating and UpdateAnimation record state in
 * protected properties and push it to the animator through _avatarVisualizer, and subclasses can
 * extend teleporting, binding and animation.
 */
using System;
using SelviVio.Runtime.App.Constants;
using SelviVio.Runtime.App.Modules.Character.Components.Common;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Core.Services.PhotonPun.Model.Interfaces;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using Photon.Pun;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Character.Entities
{
    public abstract class BaseLocalCharacterEntity : AutoSetOnValidateMonoBehaviour, IUserIdProvider, IPhotonViewProvider
    {
        [SerializeField, AutoSet] protected AvatarVisualizer _avatarVisualizer;
        [SerializeField, AutoSet] protected CharacterPhotonObserver _characterPhotonObserver;
        [SerializeField, AutoSet] protected Transform _transformCharacter;

        /// <summary>
        /// One instance is reused across UpdateAvatarView calls: AvatarsModule.SetVisualization
        /// refills it from the avatar bytes each time.
        /// </summary>
        private AvatarVisualizationData AvatarVisualization { get; } = new AvatarVisualizationData();

        public Vector3 Forward => _transformCharacter.forward;

        public PhotonView PhotonView { get; private set; }

        public Vector3 Position => _transformCharacter.position;

        public Pose Pose => _transformCharacter.GetPose();

        public int UserId { get; private set; }

        protected CharacterActionState CurrentActionState { get; private set; }

        protected CharacterState CurrentState { get; private set; }

        protected bool SitTaken { get; private set; }

        public event Action OnBindingStateChanged = () => { };

        public void ApplyFreeSeat()
        {
            SitTaken = false;
            _avatarVisualizer.UpdateBillboardState(0);
        }

        public void ApplyTakeSeat(Pose sitPose)
        {
            _transformCharacter.SetPose(sitPose);
            SitTaken = true;
            _avatarVisualizer.UpdateBillboardState(1);
            UpdateAnimation(CharacterState.SittingA, CharacterActionState.None);
        }

        public virtual void ApplyTeleport(Pose pose)
        {
            _transformCharacter.SetPose(pose);
        }

        public virtual void BindWith(PhotonView photonView)
        {
            PhotonView = photonView;
            // The observer's receiving state is reset each time a new view is bound, before
            // listeners are told.
            _characterPhotonObserver.ResetReceivingStarted();
            OnBindingStateChanged.SafeInvoke();
        }

        public void InitWith(int userId)
        {
            // UserId is stored first because UpdateAvatarView's data lookup and UpdateLodMinMax
            // both depend on it.
            UserId = userId;
            UpdateAvatarView(UsersModel.GetAvatar(UserId));
            UpdateLodMinMax(UserId == UsersModel.CurrentUserId);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            return _transformCharacter.InverseTransformPoint(world);
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            return _transformCharacter.TransformPoint(local);
        }

        public void Unbind()
        {
            PhotonView = null;
            OnBindingStateChanged.SafeInvoke();
        }

        public void UpdateAvatarView(AvatarUserData data)
        {
            AvatarsModule.SetVisualization(AvatarVisualization, data.Bytes);
            _avatarVisualizer.UpdateVisualization(AvatarVisualization, AvatarsModule.AssetsProvider);
        }

        public void UpdateLodMinMax(bool isMine)
        {
            // In customizer mode both limits are Invisible for every character, own or other.
            if (AvatarsModule.IsCustomizerMode)
            {
                _avatarVisualizer.UpdateLodMinMax(AvatarLodState.Invisible, AvatarLodState.Invisible);
                return;
            }

            // A sanction applies if this user is under Invisible or InvisibleAll, or if the
            // current user is under InvisibleAll.
            var activateSanction = UsersModel.IsUnderSanctions(UserId, SanctionKinds.Invisible) ||
                                   UsersModel.IsUnderSanctions(UserId, SanctionKinds.InvisibleAll) ||
                                   UsersModel.IsUnderSanctions(UsersModel.CurrentUserId, SanctionKinds.InvisibleAll);
            // Traced cases: own character gets Lod0/Lod0; another user without sanctions gets
            // Lod0/Invisible; another user with a sanction gets Invisible/Invisible.
            var minLodState = isMine || !activateSanction ? AvatarLodState.Lod0 : AvatarLodState.Invisible;
            var maxLodState = isMine ? AvatarLodState.Lod0 : AvatarLodState.Invisible;
            _avatarVisualizer.UpdateLodMinMax(minLodState, maxLodState);
        }

        protected virtual void UpdateAnimation(CharacterState state, CharacterActionState actionState)
        {
            // State is recorded before the animator parameters are written, each enum cast to its
            // int value.
            CurrentState = state;
            CurrentActionState = actionState;
            _avatarVisualizer.UpdateAnimatorValue(AnimatorId.PlayerStateId, (int)state);
            _avatarVisualizer.UpdateAnimatorValue(AnimatorId.ActionStateId, (int)actionState);
        }
    }
}
