/*
 * Checks how the content service works through an event's list of loading steps. Each test
 * registers assets and scene callbacks under keys, stores the step list under the event's steps
 * address, then calls LoadToNextScene or ResumeLoading and advances the engine loop. The probe
 * assets write into static lists when the service finishes loading them, which records the
 * progress at that moment and the load order. Scene callbacks append to _built, pairing each scene
 * with the localized title it reads while it builds. The constructor resets the service's statics
 * first, so steps left by an earlier test don't carry over.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Tests.CoreLib;
using PrinoNo.AddressablesLib.Runtime.Model.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Modules.Localization.Model.Data;
using SelviVio.Runtime.Core.Services.Content;
using SelviVio.Runtime.Core.Services.Content.Model.Data;
using SelviVio.Runtime.Core.Services.Content.Model.Enumerations;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Core
{
    public class ProgressProbe : BaseContentObject
    {
        /// <summary>
        /// This list is static and outlives a test, so each test that uses it clears it first.
        /// </summary>
        public static readonly List<float> Seen = new List<float>();

        /// <summary>
        /// The value is read at the moment the service finishes this step, before any later step
        /// has run.
        /// </summary>
        public override void HandleLoaded() => Seen.Add(ContentService.GetProgress());
    }

    public class OrderProbe : BaseContentObject
    {
        /// <summary>
        /// This list is static like ProgressProbe.Seen; it holds the probes' names in the order the
        /// service loaded them.
        /// </summary>
        public static readonly List<string> Loaded = new List<string>();

        public override void HandleLoaded() => Loaded.Add(name);
    }

    public class ContentTests : EngineTest
    {
        private const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;
        /// <summary>
        /// xUnit makes a new instance for each test, so this list starts empty every time. It holds
        /// one "scene: title" entry per scene build.
        /// </summary>
        private readonly List<string> _built = new List<string>();

        public ContentTests()
        {
            // The service keeps its step indices in statics; each test starts as a fresh program does.
            var type = typeof(ContentService);
            ((List<ContentStepData>)type.GetField("Steps", Statics).GetValue(null)).Clear();
            type.GetProperty("CurrentNonSceneStep", Statics).SetValue(null, -1);
            type.GetProperty("NeedSceneCoroutine", Statics).SetValue(null, false);
            type.GetProperty("IsNonSceneLoading", Statics).SetValue(null, false);
            NewObject("Services").AddComponent<ContentService>();
            // "event-steps" is the key that RegisterSteps stores its asset under, which is how
            // LoadToNextScene finds the list.
            SharedModel.PrepareEventWith(new StartEventData { _contentStepsAddress = "event-steps" });
        }

        private static void RegisterSteps(params ContentStepData[] steps)
        {
            var asset = ScriptableObject.CreateInstance<ContentStepsObject>();
            asset._steps.AddRange(steps);
            // Registering the asset under the event's steps address is what gives the service its
            // list of steps.
            Addressables.Register("event-steps", asset);
        }

        private static ContentStepData ContentStep(string key, BaseContentObject asset, float weight = 1f)
        {
            Addressables.Register(key, asset);
            return new ContentStepData { _stepKind = StepKind.ContentObject, _contentReference = new AssetReferenceT<BaseContentObject>(key), _progressFactor = weight };
        }

        private ContentStepData SceneStep(string name, bool registered = true)
        {
            // Passing false leaves the scene unknown. The step then fails until RegisterScene is
            // called, or the test registers its own callback.
            if (registered) RegisterScene(name);
            return new ContentStepData { _stepKind = StepKind.Scene, _sceneReference = new AssetReference(name) };
        }

        /// <summary>
        /// The title is read when the scene builds. If the localization step hasn't finished by
        /// then, the entry shows it.
        /// </summary>
        private void RegisterScene(string name) =>
            SceneManager.Register(name, () => _built.Add($"{name}: {LocalizationModule.GetLocalizationFor("c1.title")}"));

        private static T Content<T>(string field, object value) where T : BaseContentObject =>
            ScriptableObject.CreateInstance<T>().Set(field, value);

        [Fact]
        public void Steps_LoadInOrder_SceneWaits_NextCallSwapsScenes()
        {
            var statue = NewObject("Statue", null, false);
            Addressables.Register("label-a", new TextAsset("bytes"));
            RegisterSteps(
                ContentStep("localization", Content<LocalizationObject>("_textAsset", new TextAsset("c1.title\tHall of fame"))),
                new ContentStepData { _stepKind = StepKind.DownloadLabels, _labels = { "label-a" } },
                SceneStep("Hall"),
                ContentStep("props", Content<PrefabsObject>("_prefabs", new Object[] { statue })),
                SceneStep("Garden"));

            ContentService.LoadToNextScene();
            EngineLoop.RunFor(0.5f);
            var hall = SceneManager.GetActiveScene();
            Assert.Equal("Hall", hall.name);
            // The props step comes after Hall, yet its prefab is already placed by this point,
            // while Garden waits for the next call.
            Assert.Single(Object.FindObjectsOfType<Transform>(true), t => t.name == "Statue(Clone)");

            ContentService.LoadToNextScene();
            EngineLoop.RunFor(0.5f);

            Assert.Equal(new[] { "Hall: Hall of fame", "Garden: Hall of fame" }, _built);
            Assert.Equal("Garden", SceneManager.GetActiveScene().name);
            // The earlier scene is unloaded once Garden is active.
            Assert.False(hall.IsValid());
        }

        [Fact]
        public void Progress_WeightedDoneSteps_AveragedWithTime()
        {
            ProgressProbe.Seen.Clear();
            RegisterSteps(
                ContentStep("probe-1", ScriptableObject.CreateInstance<ProgressProbe>()),
                ContentStep("probe-2", ScriptableObject.CreateInstance<ProgressProbe>(), 3f),
                SceneStep("Hall"));

            ContentService.LoadToNextScene();
            EngineLoop.RunFor(0.5f);

            Assert.Equal(2, ProgressProbe.Seen.Count);
            // 0.125 is half of 1/4 and 0.5 is half of 4/4, where 1 and 3 are the probes' weights.
            Assert.Equal(0.125f, ProgressProbe.Seen[0], 3);
            Assert.Equal(0.5f, ProgressProbe.Seen[1], 3);
        }

        [Theory]
        [InlineData(StepKind.Scene)]
        [InlineData(StepKind.ContentObject)]
        [InlineData(StepKind.DownloadLabels)]
        public void FailingStep_RetriedOnce_Reported_LoadsOnResume(StepKind failing)
        {
            var localization = Content<LocalizationObject>("_textAsset", new TextAsset("c1.title\tLobby"));
            var label = new TextAsset("bytes");
            RegisterSteps(
                new ContentStepData { _stepKind = StepKind.ContentObject, _contentReference = new AssetReferenceT<BaseContentObject>("localization") },
                new ContentStepData { _stepKind = StepKind.DownloadLabels, _labels = { "label-a" } },
                SceneStep("Lobby", failing != StepKind.Scene));
            // The failing step's asset is registered only before the resume.
            if (failing != StepKind.ContentObject) Addressables.Register("localization", localization);
            if (failing != StepKind.DownloadLabels) Addressables.Register("label-a", label);
            var reported = 0;
            Action onFail = () => reported++;
            ContentService.OnLoadingFail += onFail;
            try
            {
                ContentService.LoadToNextScene();
                // No report after 1.5 s shows that the first failure is retried rather than
                // reported. The report comes once the retry fails too, within the next 3 s.
                EngineLoop.RunFor(1.5f);
                Assert.Equal(0, reported);
                EngineLoop.RunFor(3f);
                Assert.Equal(1, reported);

                Addressables.Register("localization", localization);
                Addressables.Register("label-a", label);
                if (failing == StepKind.Scene) RegisterScene("Lobby");
                ContentService.ResumeLoading();
                EngineLoop.RunFor(0.5f);
            }
            finally
            {
                // The event is static and outlives this test, so the handler is removed even when
                // an assert throws.
                ContentService.OnLoadingFail -= onFail;
            }

            // Resuming doesn't report the earlier failure again, and the scene is built only once.
            Assert.Equal(1, reported);
            Assert.Equal(new[] { "Lobby: Lobby" }, _built);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ResumeWhileStepLoads_EachStepLoadsOnce_InOrder()
        {
            OrderProbe.Loaded.Clear();
            var probe1 = ScriptableObject.CreateInstance<OrderProbe>();
            probe1.name = "probe-1";
            var probe2 = ScriptableObject.CreateInstance<OrderProbe>();
            probe2.name = "probe-2";
            RegisterSteps(ContentStep("probe-1", probe1), ContentStep("probe-2", probe2), SceneStep("Hall", false));
            SceneManager.Register("Hall", () => OrderProbe.Loaded.Add("Hall"));

            // One frame loads the steps asset and starts the first probe's load, which is still in
            // flight when loading is resumed.
            ContentService.LoadToNextScene();
            // Calling ResumeLoading while a load is in flight must not start a second load of the
            // same step. The expected list below has each name once, in step order.
            EngineLoop.Frame();
            Assert.Empty(OrderProbe.Loaded);
            ContentService.ResumeLoading();
            EngineLoop.RunFor(0.5f);

            Assert.Equal(new[] { "probe-1", "probe-2", "Hall" }, OrderProbe.Loaded);
        }
    }
}
