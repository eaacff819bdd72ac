using System.Collections.Generic;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Avatars;
using SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Components;
using SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The scene where the user makes the avatar, kept loaded during the game for later visits: the avatars app with
    /// its screens, the avatars module, the main camera, and the customizer stage (the avatar being made and the camera points around
    /// it), shown only in customizer mode.
    /// </summary>
    internal static class AvatarsScene
    {
        public static void Build()
        {
            var placing = new Placing();
            placing.Place<AvatarsModule>(placing.Root("Modules"));
            Camera(placing, placing.Root("Cameras"), CameraKind.Main);

            var stageRoot = placing.Root("Customizer");
            var stage = Placing.Node("Stage", stageRoot);
            stage.gameObject.SetActive(false);
            var avatar = placing.Place<AvatarVisualizer>(stage, true, "Avatar");
            placing.Place<AvatarVisualizationChanger>(avatar.transform);
            placing.Place<AvatarsCameraChanger>(stage, true, "CameraPoints");
            placing.Place<ActivatorConditionsHandler>(stageRoot, true, "CustomizerMode", handler =>
            {
                handler.gameObject.AddComponent<CustomizerModeCondition>();
                var activator = handler.GetComponent<GameObjectsActivator>();
                SceneBuilder.Set(activator, "_gameObjectsToActivate", new List<GameObject> { stage.gameObject });
                SceneBuilder.Set(activator, "_gameObjectsToDeactivate", new List<GameObject>());
            });

            placing.App<AvatarsApp>(Placing.Concrete(typeof(BaseAvatarsScreen)));
            foreach (var subview in placing.All<BaseCustomizationSubview>())
            {
                SceneBuilder.Set(subview, "_transformAvatarVisualizer", avatar.transform);
                // The previews of a list share the toggle group of the list: one preview is selected at a time.
                var preview = Placing.Get<PreviewItem>(subview, "_previewItemPrefab");
                Placing.Get<Toggle>(preview, "_toggle").group = Placing.Get<ScrollRect>(subview, "_scrollRect").gameObject.AddComponent<ToggleGroup>();
                // The rotation slider holds degrees.
                var rotation = Placing.Get<Slider>(subview, "_rotationSlider");
                rotation.minValue = -180f;
                rotation.maxValue = 180f;
            }
            placing.Activate();
        }

        public static void Camera(Placing placing, Transform parent, CameraKind kind)
        {
            placing.Place<CameraHolder>(parent, true, kind + "Camera", holder => holder._data._cameraKind = kind);
        }
    }
}
