using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components;
using PrinoNo.AssFramework.Runtime.App.Screens;
using PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager;
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Subviews.Popups;
using SelviVio.Runtime.App.Subviews.Popups.Confirm;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.PhotonPun;
using SelviVio.Runtime.Core.Services.PhotonVoice;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using Photon.Voice.Unity;
using UnityEngine.EventSystems;

namespace Start
{
    /// <summary>
    /// The first scene as it holds its objects: the parent app with its screens manager, the shared popups and the
    /// localization module, and the inactive launching app with every launching screen.
    /// </summary>
    public static class FirstScene
    {
        private const string LaunchingScreensNamespace = "SelviVio.Runtime.App.Screens.Launching";

        public static ParentApp Build()
        {
            // The scene's texts are localized TextMeshPro labels.
            SceneBuilder.Substitutes[typeof(BaseTextLocalizer)] = typeof(TextProLocalizer);

            SceneBuilder.Add<EventSystem>(null, "EventSystem");
            LaunchingApp launchingApp = BuildLaunchingApp();

            return SceneBuilder.Add<ParentApp>(null, "ParentApp", true, app =>
            {
                SceneBuilder.Set(app, "_launchingApp", launchingApp);
                Transform canvas = AddCanvas(app.transform);
                SceneBuilder.Add<DefaultScreensManager>(canvas, "Screens");
                BuildPopups(canvas);
                BuildDebugViews(canvas);
                BuildServices(app.transform);
            });
        }

        public static IEnumerable<Type> LaunchingScreenTypes()
        {
            List<Type> screens = typeof(LaunchingApp).Assembly.GetTypes()
                .Where(t => t.Namespace != null && t.Namespace.StartsWith(LaunchingScreensNamespace, StringComparison.Ordinal)
                            && typeof(BaseScreen).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();
            // A screen that others derive from is their base, not a screen of the scene.
            return screens.Where(t => !screens.Any(other => other.BaseType == t)).OrderBy(t => t.Name);
        }

        private static LaunchingApp BuildLaunchingApp()
        {
            return SceneBuilder.Add<LaunchingApp>(null, "LaunchingApp", false, app =>
            {
                Transform screensRoot = SceneBuilder.Add<DefaultScreensManager>(AddCanvas(app.transform), "Screens").transform;
                foreach (Type screen in LaunchingScreenTypes()) SceneBuilder.Add(screen, screensRoot, screen.Name, false);
                Scenes.UserParts.Launching(screensRoot);
                // A screen's subviews are shown on demand.
                foreach (BaseSubview subview in screensRoot.GetComponentsInChildren<BaseSubview>(true)) subview.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// The services and modules whose objects the scene sets up: the localization tables, the voice recorder,
        /// the network prefabs.
        /// </summary>
        private static void BuildServices(Transform parent)
        {
            Transform services = SceneBuilder.Add<Transform>(parent, "Services");
            SceneBuilder.Add<LocalizationModule>(services, "LocalizationModule", true, module =>
                SceneBuilder.Set(module, "_textAssetsLocalizations", new List<TextAsset> { new TextAsset(ShippedData.ReadText("localization.tsv")) { name = "localization" } }));
            SceneBuilder.Add<PhotonVoiceService>(services, "PhotonVoiceService", true, voice =>
                SceneBuilder.Set(voice, "_gameObjectVoicePure", SceneBuilder.Add<Recorder>(voice.transform, "VoicePure").gameObject));
            SceneBuilder.Add<PhotonPunService>(services, "PhotonPunService", true, LaterScenes.SetCharacterPrefabs);
            // The cameras follow their anchors in every scene.
            SceneBuilder.Add<CamerasModule>(services, "CamerasModule");
        }

        private static void BuildPopups(Transform canvas)
        {
            BasicPopups popups = SceneBuilder.Add<BasicPopups>(canvas, "Popups", false, p =>
                SceneBuilder.Set(p, "_confirmPopups", new[] { SceneBuilder.Add<ConfirmPopupSubview>(p.transform, "confirmPopup", false) }));
            // Popups are hidden until shown.
            foreach (BasePopupSubview popup in popups.GetComponentsInChildren<BasePopupSubview>(true)) popup.gameObject.SetActive(false);
            popups.gameObject.SetActive(true);
        }

        /// <summary>
        /// The debug views, hidden until the debug shortcut or the admin's debug page shows them: the frame rate and the
        /// last log lines (the line template in their container).
        /// </summary>
        private static void BuildDebugViews(Transform canvas)
        {
            SceneBuilder.Add<DebugView>(canvas, "DebugViews", true, view =>
            {
                FpsHelper fps = SceneBuilder.Add<FpsHelper>(view.transform, "Fps", false);
                LogHelper log = SceneBuilder.Add<LogHelper>(view.transform, "Log", false, helper =>
                {
                    Transform container = SceneBuilder.Add<RectTransform>(helper.transform, "container");
                    SceneBuilder.Set(helper, "_container", container);
                    SceneBuilder.Set(helper, "_itemPrefab", SceneBuilder.Add<TextMeshProUGUI>(container, "line"));
                });
                SceneBuilder.Set(view, "_gameObjectsViews", new List<GameObject> { fps.gameObject, log.gameObject });
            });
        }

        private static Transform AddCanvas(Transform parent)
        {
            Canvas canvas = SceneBuilder.Add<Canvas>(parent, "Canvas");
            return canvas.transform as RectTransform ?? canvas.gameObject.AddComponent<RectTransform>();
        }
    }

    /// <summary>
    /// The data files that ship with the main code (SelviVio.Runtime/data), copied beside the program.
    /// </summary>
    public static class ShippedData
    {
        public static string ReadText(string fileName)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", fileName));
        }
    }
}
