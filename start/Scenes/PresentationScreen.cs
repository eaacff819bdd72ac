using System.Linq;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using PrinoNo.UILib.Runtime.Components.Helpers;
using SelviVio.Runtime.Activities.Modules.Presentations.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Presentations.Components.Visualizers;
using SelviVio.Runtime.Activities.Modules.Presentations.Entities;
using SelviVio.Runtime.Core.Services.Loading.Components;
using UnityEngine;

namespace Start.Scenes
{
    /// <summary>
    /// The presentation's screen in the world: at the far edge of the stage (the first tracked location), facing the
    /// seats, shown while the presentation's slides are loaded; it draws the slide that the host pages to, an image in
    /// the picture of its loading helper.
    /// </summary>
    internal static class PresentationScreen
    {
        public static void Build(Placing placing)
        {
            var activity = placing.Find<PresentationActivity>();
            if (activity == null) return;
            int activityId = Placing.Get<int>(activity, "_activityId");
            var stage = GameScene.World.locationZones.First(z => z.tracked);

            SceneBuilder.Add<ActivatorConditionsHandler>(activity.transform, "presentationScreen", true, handler =>
            {
                handler.transform.SetPositionAndRotation(stage.center + new Vector3(0f, 4f, -stage.size.z / 2f), Quaternion.Euler(0f, 180f, 0f));
                SceneBuilder.Set(handler.gameObject.AddComponent<PresentationLoadedCondition>(), "_activityId", activityId);
                var screen = SceneBuilder.Add<PresentationVisualizer>(Placing.Canvas(handler.transform), "presentationVisualizer", false, visualizer =>
                {
                    SceneBuilder.Set(visualizer, "_activityId", activityId);
                    SceneBuilder.Set(visualizer, "_slideVisualizer", SceneBuilder.Add<SlideVisualizer>(visualizer.transform, "slideVisualizer", true, slide =>
                    {
                        var helper = SceneBuilder.Add<LoadingHelperUI>(slide.transform, "loadingHelper");
                        SceneBuilder.Set(slide, "_loadingHelper", helper);
                        SceneBuilder.Set(slide, "_rawImageFitter", Placing.Get<RawImageFitter>(helper, "_rawImageFitter"));
                    }));
                });
                ActivityParts.Activates(handler, screen.gameObject);
            });
        }
    }
}
