/*
 * Synchronizes two avatar animator values, the player state and the action state, over a Photon
 * stream. The sender writes both in a fixed order, and each receiver reads them in that order and
 * applies them unless an outside condition says no.
 */
using System;
using Photon.Pun;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using SelviVio.Runtime.App.Constants;
using SelviVio.Runtime.Core.Services.PhotonPun.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;

namespace SelviVio.Runtime.App.Modules.Character.Components.Common
{
    public class AnimatorPhotonObserver : BasePhotonObserver
    {
        [SerializeField, AutoSet]
        private AvatarVisualizer _avatarVisualizer;
        
        /// <summary>
        /// Optional gate set through SetCanApplyAnimationCondition; when it is null, received
        /// values are always applied.
        /// </summary>
        private Func<bool> _funcCanApplyAnimation;

        public void SetCanApplyAnimationCondition(Func<bool> condition)
        {
            _funcCanApplyAnimation = condition;
        }

        protected override void ProcessSend(PhotonStream stream, PhotonMessageInfo info)
        {
            var state = _avatarVisualizer.GetAnimatorValue(AnimatorId.PlayerStateId);
            var actionState = _avatarVisualizer.GetAnimatorValue(AnimatorId.ActionStateId);
            
            stream.SendNext(state);
            stream.SendNext(actionState);
        }

        protected override void ProcessReceive(PhotonStream stream, PhotonMessageInfo info)
        {
            // Both values are read before the gate is checked, so the stream stays aligned with
            // the sender's two writes. The unboxing casts throw unless the sender wrote ints.
            var state = (int)stream.ReceiveNext();
            var actionState = (int)stream.ReceiveNext();

            if (_funcCanApplyAnimation == null || _funcCanApplyAnimation.Invoke() == true)
            {
                _avatarVisualizer.UpdateAnimatorValue(AnimatorId.PlayerStateId, state);
                _avatarVisualizer.UpdateAnimatorValue(AnimatorId.ActionStateId, actionState);
            }
        }

        protected override void ProcessFrame()
        {
        }
    }
}
