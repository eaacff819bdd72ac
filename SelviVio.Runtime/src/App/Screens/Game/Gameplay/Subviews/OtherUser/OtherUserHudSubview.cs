/*
 * While enabled, opens the other-user panel when UsersModel raises OnWantInteractWith and hides it
 * when an interaction is selected. The panel starts hidden on every enable.
 */
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.OtherUser
{
    public class OtherUserHudSubview : BaseHudSubview
    {
        [SerializeField] private OtherUserTopSubview _otherUserTopSubview;
        
        protected override void OnEnable()
        {
            base.OnEnable();

            _otherUserTopSubview.Hide();
            
            UsersModel.OnInteractionSelected += _otherUserTopSubview.Hide;
            UsersModel.OnWantInteractWith += _otherUserTopSubview.Show;
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            
            // These mirror the subscriptions in OnEnable, so handlers do not pile up when the HUD
            // is disabled and enabled again.
            UsersModel.OnInteractionSelected -= _otherUserTopSubview.Hide;
            UsersModel.OnWantInteractWith -= _otherUserTopSubview.Show;
        }
    }
}
