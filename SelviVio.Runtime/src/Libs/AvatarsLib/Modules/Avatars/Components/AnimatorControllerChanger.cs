/*
 * Gives the avatar the serialized animator controller each time this component is enabled, and
 * asks the visualizer for its default controller again when it is disabled.
 */
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components
{
    public class AnimatorControllerChanger : AvatarVisualizerConsumer
    {
        [SerializeField]
        private RuntimeAnimatorController _animatorController;
        
        private void OnEnable()
        {
            AvatarVisualizer.UpdateAnimatorController(_animatorController);
        }
        
        private void OnDisable()
        {
            AvatarVisualizer.RestoreDefaultAnimatorController();
        }
    }
}
