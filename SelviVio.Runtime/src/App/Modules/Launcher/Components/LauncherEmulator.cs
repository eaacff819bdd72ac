/*
 * Stands in for a launcher. On Start it shows a loading popup, lets a frame pass, subscribes to
 * LauncherModule's launching data and requests it. When the data arrives it hides the popup,
 * prepares the launch event and a random draft avatar, and fills the current user from the
 * serialized _startEventData. It then either opens the avatar customizer, launching the game once
 * the customizer is exited, or launches the game directly. The game is launched by activating
 * _game, or by loading the scene at _sceneIndex additively when _game is unset.
 */
using System;
using Cysharp.Threading.Tasks;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Launcher.Components
{
    public class LauncherEmulator : MonoBehaviour
    {
        [SerializeField] private GameObject _avatars;
        [SerializeField] private GameObject _game;
        [SerializeField] private int _sceneIndex = 1;
        [SerializeField] private StartEventData _startEventData;

        private static BadgesConfig BadgesConfig => ConfigModule.GetConfig<BadgesConfig>();

        private async void Start()
        {
            Loading.Show("cmn.Loading...", 5f, LoadingPopupSubview.Mode.Full);
            // Yielding once lets the loading popup appear before the data load begins.
            await UniTask.Yield();

            // The handler is attached before LoadLaunchingData so that even an immediate raise of
            // the event is caught.
            LauncherModule.OnLaunchingData += LaunchingDataHandler;
            LauncherModule.LoadLaunchingData();
        }

        private void LaunchingDataHandler()
        {
            Loading.Hide();
            // PrepareModules runs first because PrepareUsersModel serializes the customization
            // that it applies.
            PrepareModules();
            PrepareUsersModel();
            LaunchApp();
        }

        private void PrepareModules()
        {
            LauncherModule.PrepareLaunchEvent(_startEventData);
            var randomAvatar = AvatarsModule.AvailableDraftAvatars.GetRandomFrom();
            AvatarsModule.ApplyToCustomization(randomAvatar);
        }

        private void PrepareUsersModel()
        {
            // Current UTC second as text (0–59), used only as a prefix on the badge strings; at
            // second 7 the name becomes "7 " plus _userName.
            var userId = DateTime.UtcNow.Second.ToString();
            var userBadgePartName = userId + " " + _startEventData._userName;
            var userBadgeCompanyName = userId + " " + _startEventData._userCompany;

            UsersModel.PrepareCurrent(_startEventData._userId, _startEventData._userPlayerRolesMask,
                _startEventData._userPhotoUrl);
            UsersModel.CurrentAvatar.Bytes = AvatarsModule.SerializeCustomizationByIndices();
            // One zeroed byte per configured badge item.
            UsersModel.CurrentBadge.ByteArray = new byte[BadgesConfig.ItemsBadge.Length];
            UsersModel.CurrentBadge.StringArray = new string
                [] { userBadgePartName, userBadgeCompanyName, _startEventData._userPosition };
        }

        private void LaunchApp()
        {
            // With _avatars assigned, the customizer runs first and the game starts from
            // ExitCustomizerHandler.
            if (_avatars != null)
            {
                AvatarsModule.OnExitCustomizerMode += ExitCustomizerHandler;
                AvatarsModule.EnterCustomizerMode();
                _avatars.SetActive(true);
            }
            else
            {
                LaunchGame();
            }
        }

        private void LaunchGame()
        {
            if (_game != null)
            {
                _game.SetActive(true);
            }
            else
            {
                SceneManager.LoadSceneAsync(_sceneIndex, LoadSceneMode.Additive);
            }
        }

        private void ExitCustomizerHandler()
        {
            // Unsubscribing first keeps any later exit from customizer mode from launching the
            // game again.
            AvatarsModule.OnExitCustomizerMode -= ExitCustomizerHandler;
            LaunchGame();
        }
    }
}
