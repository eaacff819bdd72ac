/*
 * Drives a quit and display panel that, while enabled, wires three buttons: one quits after a
 * confirmation, and two switch between fullscreen and windowed. Each frame it may also read the
 * keyboard. On desktop and outside a call, Escape opens a three-option dialog whose chosen index
 * goes to HandleSelectedOption, and the fullscreen shortcut feeds that same method index 0. Every
 * switch first updates which buttons show and then asks WindowModule to change mode.
 */
using SelviVio.Runtime.App.Apps;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using System;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Window;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Subviews
{
    public class QuitSubview : BaseSubview
    {
        /// <summary>
        /// Option order matters because HandleSelectedOption maps index 0 to the mode toggle and 1
        /// to quitting, while any other index, such as Cancel at 2, does nothing.
        /// </summary>
        private static readonly string[] ToFullscreenIds = new string[] { "cmn.ToFullscreen", "cmn.Exit", "Cancel" };
        private static readonly string[] ToWindowedIds = new string[] { "cmn.ToWindowed", "cmn.Exit", "Cancel" };

        [SerializeField] private Button _buttonQuit;
        [SerializeField] private Button _buttonSwitchToFullscreen;
        [SerializeField] private Button _buttonSwitchToWindowed;
        /// <summary>
        /// When set, keys are read even when InputModule is not in HUD UI mode.
        /// </summary>
        [SerializeField] private bool _toProcessKeysAlways;

        private static void QuitIfConfirmed()
        {
            // Quitting runs only from the confirmation callback, whereas the Escape dialog's exit
            // option calls ParentApp.ProcessQuiting with no confirmation.
            Confirm.Show("cmn.SureExit", ParentApp.ProcessQuiting);
        }

        private void OnEnable()
        {
            // Visibility is rebuilt from the real window state each time the panel is shown.
            UpdateView(WindowModule.IsFullscreen);
            // Listeners are added here and removed in OnDisable, so enabling the panel again never
            // stacks duplicate callbacks.
            AddHandlers();
        }
        private void OnDisable()
        {
            RemoveHandlers();
        }
        private void Update()
        {
            if (InputModule.IsHudUIMode || _toProcessKeysAlways)
            {
                ProcessKeysInput();
            }
        }

        private void UpdateView(bool isFullscreen)
        {
            // At most one switch button is visible, and both hide when switching is not allowed.
            bool toShowSwitchToFullscreen = WindowModule.CanSwitchFullscreen && !isFullscreen;
            bool toShowSwitchToWindowed = WindowModule.CanSwitchFullscreen && isFullscreen;
            // Web builds get no quit button.
            _buttonQuit.gameObject.SetActive(!ApplicationUtil.IsWeb);
            _buttonSwitchToFullscreen.gameObject.SetActive(toShowSwitchToFullscreen);
            _buttonSwitchToWindowed.gameObject.SetActive(toShowSwitchToWindowed);
        }
        private void AddHandlers()
        {
            _buttonQuit.onClick.AddListener(QuitIfConfirmed);
            _buttonSwitchToFullscreen.onClick.AddListener(SwitchToFullscreen);
            _buttonSwitchToWindowed.onClick.AddListener(SwitchToWindowed);
        }
        private void RemoveHandlers()
        {
            _buttonQuit.onClick.RemoveListener(QuitIfConfirmed);
            _buttonSwitchToFullscreen.onClick.RemoveListener(SwitchToFullscreen);
            _buttonSwitchToWindowed.onClick.RemoveListener(SwitchToWindowed);
        }
        private void ProcessKeysInput()
        {
            if (ApplicationUtil.IsDesktop)
            {
                if (!CommunicationModel.CallZoneState.IsInCall)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        string title = string.Empty;
                        // The first option always names the opposite of the current mode, so in
                        // fullscreen the dialog offers ToWindowedIds.
                        string[] options = WindowModule.IsFullscreen ? ToWindowedIds : ToFullscreenIds;
                        Dialog.Show(title, options, HandleSelectedOption);
                    }
                    else if (InputUtil.IsKeysShortcutDown(KeyCodes.SwitchFullScreenKeys))
                    {
                        // Index 0 toggles whichever mode is current, the same as the dialog's
                        // first option.
                        HandleSelectedOption(0);
                    }
                }
            }
        }

        private void HandleSelectedOption(int index)
        {
            Action action = index switch
            {
                0 when WindowModule.IsFullscreen => SwitchToWindowed,
                0 when !WindowModule.IsFullscreen => SwitchToFullscreen,
                1 => ParentApp.ProcessQuiting,
                _ => null,
            };
            action?.Invoke();
        }
        private void SwitchToWindowed()
        {
            // The view is set to the target mode before the module call, so the buttons do not
            // depend on when WindowModule.IsFullscreen changes.
            UpdateView(false);
            WindowModule.SwitchToWindowed();
        }
        private void SwitchToFullscreen()
        {
            UpdateView(true);
            WindowModule.SwitchToFullscreen();
        }
    }
}
