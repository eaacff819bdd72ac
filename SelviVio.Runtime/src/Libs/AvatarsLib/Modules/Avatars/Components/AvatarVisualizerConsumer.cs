/*
 * Base for components that use the AvatarVisualizer found on their own GameObject or a parent,
 * looked up once in Awake for subclasses.
 */
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components
{
    public abstract class AvatarVisualizerConsumer : AutoSetOnValidateMonoBehaviour
    {
        protected AvatarVisualizer AvatarVisualizer { get; private set; }
        protected virtual void Awake()
        {
            AvatarVisualizer = GetComponentInParent<AvatarVisualizer>();
        }
    }
}
