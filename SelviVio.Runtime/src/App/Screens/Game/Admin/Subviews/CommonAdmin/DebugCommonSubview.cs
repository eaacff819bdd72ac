/*
 * Debug panel whose toggles switch runtime modules and debug views on and off. OnEnable reads the
 * current state of each target into its toggle, then subscribes handlers so later toggle changes
 * act directly on the scene or on DebugModule. OnDisable removes the same handlers. The billboard
 * and culling modules are found by type, including inactive objects, rather than held by
 * reference.
 */
using SelviVio.Runtime.App.Apps;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards;
using PrinoNo.RenderingLib.Runtime.Modules.Culling;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.CommonAdmin
{
    public class DebugCommonSubview : BaseSubview
    {
        [SerializeField] private Toggle _toggleBillboardsModule;
        [SerializeField] private Toggle _toggleCullingModule;
        [SerializeField] private Toggle _toggleFps;
        [SerializeField] private Toggle _toggleUI;
        [SerializeField] private Toggle _toggleSpecialDebug;

        /// <summary>
        /// Returns false when no object of type T exists in the scene, so a missing module shows as
        /// switched off.
        /// </summary>
        private static bool GetState<T>() where T : Behaviour
        {
            return FindObjectOfType<T>(true)?.enabled ?? false;
        }

        private static void SetState<T>(bool value) where T : Behaviour
        {
            FindObjectOfType<T>(true).enabled = value;
        }

        /// <summary>
        /// Turning UI off hides the game screens first and only then shows AdminScreen, so that
        /// screen is the one left shown by this call. Turning it on just shows the game screens.
        /// </summary>
        private static void SetUIState(bool value)
        {
            if (value)
            {
                GameApp.ShowGameScreens();

                return;
            }

            GameApp.HideGameScreens();
            BaseApp.GetScreensManager<GameApp>().Show<AdminScreen>();
        }

        private void OnEnable()
        {
            // Toggles are filled before any listener is added, so these assignments do not fire
            // the handlers.
            _toggleBillboardsModule.isOn = GetState<BillboardsModule>();
            _toggleCullingModule.isOn = GetState<CullingModule>();
            _toggleFps.isOn = DebugModule.ShowDebugViews;
            _toggleSpecialDebug.isOn = DebugModule.UseSpecialDebug;
            _toggleUI.gameObject.SetActive(!Application.isMobilePlatform);
            
            _toggleBillboardsModule.onValueChanged.AddListener(SetState<BillboardsModule>);
            _toggleCullingModule.onValueChanged.AddListener(SetState<CullingModule>);
            _toggleFps.onValueChanged.AddListener(DebugModule.UpdateDebugViewsState);
            _toggleSpecialDebug.onValueChanged.AddListener(DebugModule.SetSpecialDebug);
            _toggleUI.onValueChanged.AddListener(SetUIState);
        }

        private void OnDisable()
        {
            _toggleBillboardsModule.onValueChanged.RemoveListener(SetState<BillboardsModule>);
            _toggleCullingModule.onValueChanged.RemoveListener(SetState<CullingModule>);
            _toggleFps.onValueChanged.RemoveListener(DebugModule.UpdateDebugViewsState);
            _toggleSpecialDebug.onValueChanged.RemoveListener(DebugModule.SetSpecialDebug);
            _toggleUI.onValueChanged.RemoveListener(SetUIState);
        }
    }
}
