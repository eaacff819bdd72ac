/*
 * Keeps the avatar visualizer in step with the module's current visualization: while enabled it
 * listens for change events and, on each one, passes the module's visualization and assets
 * provider to the visualizer.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components
{
    public class AvatarVisualizationChanger : AvatarVisualizerConsumer
    {
        [SerializeField]
        private GameObject _gameObjectEffect;
        
        private void OnEnable()
        {
            AvatarsModule.OnVisualizationChanged += UpdateVisualizer;
            // Refreshes once on enable, in Simple mode so no effect plays, to pick up changes made
            // while the component was disabled.
            UpdateVisualizer(VisualizationChangeMode.Simple);
        }

        private void OnDisable()
        {
            AvatarsModule.OnVisualizationChanged -= UpdateVisualizer;
        }

        private void UpdateVisualizer(VisualizationChangeMode mode)
        {
            if (_gameObjectEffect != null && mode == VisualizationChangeMode.Effect)
            {
                // Turning the object off and then on re-runs its components' OnDisable and
                // OnEnable, so the effect replays even when it was already active.
                _gameObjectEffect.SetActive(false);
                _gameObjectEffect.SetActive(true);
            }
            
            AvatarVisualizer.UpdateVisualization(AvatarsModule.AvatarVisualization, AvatarsModule.AssetsProvider);
        }
    }
}
