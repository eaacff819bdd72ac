/*
 * Opens the admin parent subview in two ways: when AdminModule raises OnWantShowAdmin, or when a
 * user with the admin role presses O in HUD input mode. The event subscription exists only while
 * this screen is enabled.
 */
using SelviVio.Runtime.App.Modules.Admin;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Admin
{
    public class AdminScreen : BaseGameScreen
    {
        [SerializeField] private AdminParentSubview _adminParentSubview;

        private void OnEnable()
        {
            AdminModule.OnWantShowAdmin += _adminParentSubview.Show;
        }

        private void OnDisable()
        {
            AdminModule.OnWantShowAdmin -= _adminParentSubview.Show;
        }

        private void Update()
        {
            // Keys are polled only in HUD mode, so pressing O while another input mode is active
            // opens nothing.
            if (InputModule.IsHudUIMode)
            {
                ProcessKeysInput();
            }
        }

        private void ProcessKeysInput()
        {
            if (Input.GetKeyDown(KeyCode.O) && UsersModel.HasCurrentAdminRole)
            {
                _adminParentSubview.Show();
            }
        }
    }
}
