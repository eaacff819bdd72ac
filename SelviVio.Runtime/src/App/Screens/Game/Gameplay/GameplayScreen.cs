/*
 * Binds gameplay to this screen: Awake starts it and OnDestroy stops it, while the head spin mode
 * is active only while the screen is enabled.
 */
using SelviVio.Runtime.App.Systems.Gameplay;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay
{
    public class GameplayScreen : BaseGameScreen
    {
        private void Awake()
        {
            GameplaySystem.StartGameplay();
        }

        private void OnEnable()
        {
            // The game object is the key that the pop in OnDisable uses to remove this same entry.
            InputModule.PushToSpinModes(SpinMode.Head, gameObject);
        }

        private void OnDisable()
        {
            InputModule.PopFromSpinModes(gameObject);
        }

        private void OnDestroy()
        {
            GameplaySystem.StopGameplay();
        }
    }
}
