/*
 * A sittable spot that seats the local character at its sit transform when its conditions are met.
 * It hides itself whenever the current user is sitting or a bot holds the seat.
 */
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Systems.Gameplay.Components
{
    public sealed class Seat : BaseConditionsHandler
    {
        [SerializeField] private Transform _transformSitPosition;

        public bool IsBusyByBot { get; set; }

        public void ChangeState(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
        public Pose GetSitPose()
        {
            return PoseUtil.GetPose(_transformSitPosition);
        }

        protected override void Awake()
        {
            // The handler is registered in Awake and removed in OnDestroy, not on enable and
            // disable, because ChangeState deactivates this object and the seat must still hear
            // when to reappear.
            base.Awake();
            UsersModel.AddHandlerForCurrent<SitData>(SitHandler);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UsersModel.RemoveHandlerForCurrent<SitData>(SitHandler);
        }

        protected override void HandleConditionsRespected()
        {
            MyLocalCharacterEntity myLocalCharacter = CharacterModule.GetMyLocalCharacter();
            // If no local character exists, nothing happens.
            myLocalCharacter?.TakeSeat(_transformSitPosition);
        }


        private void SitHandler(SitData data)
        {
            // The seat is shown only when the user is not sitting and no bot uses it; for example,
            // IsSit false with IsBusyByBot true hides it.
            ChangeState(!data.IsSit && !IsBusyByBot);
        }

    }
}
