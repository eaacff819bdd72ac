/*
 * Loads content as an ordered list of steps read from a steps asset, moving two cursors through
 * it. A non-scene cursor loads content objects and downloads labels through Addressables, one step
 * at a time. A coroutine loads the next scene step once that cursor has passed it. LoadToNextScene
 * chooses the next scene target and starts both, and ResumeLoading restarts whichever one is idle.
 * Each failure returns through HandleLoadingFail, which retries, raises OnLoadingFail or clears
 * the cache, depending on the failure count. All state is static, and the singleton instance is
 * used only to run the scene coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Content.Model.Data;
using SelviVio.Runtime.Core.Services.Content.Model.Enumerations;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using PrinoNo.AddressablesLib.Runtime.Model.Data;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.NativeLib.Runtime;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards;

namespace SelviVio.Runtime.Core.Services.Content
{
    public class ContentService : BaseMonoService<ContentService>
    {
        /// <summary>
        /// Stays empty until the first steps asset load succeeds; ResumeNonSceneSteps uses that
        /// emptiness to decide to load the steps asset first.
        /// </summary>
        private static readonly List<ContentStepData> Steps = new List<ContentStepData>();

        /// <summary>
        /// Index of the scene step that loaded last, or -1 before any has loaded. The next scene
        /// search begins after it and progress counting begins at it, and it still points at the
        /// previous scene while the next one loads.
        /// </summary>
        private static int LastSuccessSceneStep { get; set; }
        /// <summary>
        /// The non-scene cursor holds -1 before the steps are known, then a non-scene index, then
        /// Steps.Count once none remain. Starting at -1 makes the first search begin at index 0.
        /// </summary>
        private static int CurrentNonSceneStep { get; set; } = -1;

        /// <summary>
        /// Seconds over which the time half of GetProgress climbs from 0 to 1.
        /// </summary>
        private const float ReferenceLoadTime = 600f;
        private static SpecialValuesData SpecialValues => LocalModel.GetOrInit<SpecialValuesData>(DataIds.SpecialValues);

        private static float LoadingStartTime { get; set; }

        /// <summary>
        /// Tells the next ResumeLoading to start a scene coroutine. It is cleared as soon as one
        /// starts and set again when a scene load fails.
        /// </summary>
        private static bool NeedSceneCoroutine { get; set; }

        /// <summary>
        /// True while a non-scene load (the steps asset, a content step or a label step) is in
        /// flight; that load goes on to the next step by itself, so a resume starts nothing then.
        /// </summary>
        private static bool IsNonSceneLoading { get; set; }

        /// <summary>
        /// Both constants are the same one-second pause, in seconds for the coroutine wait and in
        /// milliseconds for UniTask.Delay.
        /// </summary>
        private const float FailDelay = 1f;
        private const int FailDelayMs = 1000;

        /// <summary>
        /// With this at 2, NumFailsToCleanCache is 2 * 4 + 1 = 9.
        /// </summary>
        private const int NumFailsToShowMessage = 2;
        private const int NumFailsToCleanCache = NumFailsToShowMessage * 4 + 1;

        /// <summary>
        /// Index of the scene step to load next, or -1 when no scene step follows
        /// LastSuccessSceneStep.
        /// </summary>
        private static int TargetSceneStep { get; set; }
        /// <summary>
        /// Counts failures since the last LoadToNextScene and drives the choices in HandleNumFails.
        /// </summary>
        private static int NumFails { get; set; }
        
        /// <summary>
        /// Each load swaps in a reader for its own handle, so GetProgress can read the load in
        /// flight.
        /// </summary>
        private static Func<float> FuncNonSceneProgress { get; set; } = () => 0f;
        private static Func<float> FuncSceneProgress { get; set; } = () => 0f;

        /// <summary>
        /// Raised on every second counted failure. In that case nothing here resumes loading, so it
        /// waits for a ResumeLoading call.
        /// </summary>
        public static event Action OnLoadingFail = () => { };

        private static string ContentStepsAddress => SharedModel.StartEventData._contentStepsAddress;

        public static void Init()
        {
            ClearCacheIfNewVersion();
        }

        /// <summary>
        /// Resets the failure count and the progress clock, moves TargetSceneStep to the scene step
        /// after the last loaded one, unloads that last scene if its step asks for it, and resumes
        /// both loaders. On the first call Steps is empty, so the target becomes 0 and the steps
        /// asset is loaded first.
        /// </summary>
        public static void LoadToNextScene()
        {
            ResetLoadToNextValues();
            IncrementScenesSteps();
            UnloadPreviousSceneIfNeed();
            ResumeLoading();
        }

        public static void ResumeLoading()
        {
            StartSceneCoroutineIfNeed();
            ResumeNonSceneSteps();
        }

        /// <summary>
        /// Called from ContentStepsObject.HandleLoaded when the steps asset arrives. It replaces
        /// the steps, finds the first scene target and moves the cursor from -1 to the first
        /// non-scene step; Load then calls LoadCurrentNonScene to start that step.
        /// </summary>
        public static void HandleLoaded(ContentStepsObject obj)
        {
            Steps.Clear();
            Steps.AddRange(obj._steps);

            IncrementScenesSteps();
            IncrementNonSceneStep();
        }

        /// <summary>
        /// Averages step progress and elapsed-time progress, so each half adds at most 0.5.
        /// Example: steps at 0.875 and 120 s since LoadToNextScene give time 120 / 600 = 0.2 and a
        /// result of (0.875 + 0.2) * 0.5 = 0.5375.
        /// </summary>
        public static float GetProgress()
        {
            var stepsProgress = CalculateStepsProgress();
            var timeProgress = Mathf.Clamp01((Time.time - LoadingStartTime) / ReferenceLoadTime);

            return (stepsProgress + timeProgress) * 0.5f;
        }

        #region __________PRIVATE__________

        /// <summary>
        /// The version is saved before the cache is cleared, so the clear happens once per app
        /// version rather than on every start.
        /// </summary>
        private static void ClearCacheIfNewVersion()
        {
            if (SpecialValues.LastContentVersion != Values.AppVersion)
            {
                SpecialValues.LastContentVersion = Values.AppVersion;
                LocalModel.Save(SpecialValues);
                NativeWrapper.ClearCache();
            }
        }

        private static void ResetLoadToNextValues()
        {
            NumFails = 0;
            LoadingStartTime = Time.time;
            NeedSceneCoroutine = true;
        }

        /// <summary>
        /// With steps, this searches for the next Scene step starting after the last loaded scene;
        /// FindIndex gives -1 when none is left. Without steps, it sets "nothing loaded" and a
        /// provisional target of 0, which HandleLoaded replaces once the steps arrive.
        /// </summary>
        private static void IncrementScenesSteps()
        {
            if (Steps.Count > 0)
            {
                TargetSceneStep = Steps.FindIndex(LastSuccessSceneStep + 1, ContentStepData.PredicateIsSceneKind);
            }
            else
            {
                LastSuccessSceneStep = -1;
                TargetSceneStep = 0;
            }
        }
        
        /// <summary>
        /// Steps.Count is the end marker: it stops LoadCurrentNonScene and satisfies the scene wait
        /// for any target. Example: for [Content, Labels, Scene, Content] the cursor moves -1, 0,
        /// 1, 3, 4.
        /// </summary>
        private static void IncrementNonSceneStep()
        {
            if (CurrentNonSceneStep + 1 < Steps.Count)
            {
                CurrentNonSceneStep = Steps.FindIndex(CurrentNonSceneStep + 1, ContentStepData.PredicateIsNonSceneKind);
                
                CurrentNonSceneStep = CurrentNonSceneStep < 0
                                      ? Steps.Count
                                      : CurrentNonSceneStep;
            }
            else
            {
                CurrentNonSceneStep = Steps.Count;
            }
        }

        /// <summary>
        /// Unloads through the handle stored by SceneRoutine. LastSuccessSceneStep is left
        /// unchanged, since the next search and progress both start from it.
        /// </summary>
        private static void UnloadPreviousSceneIfNeed()
        {
            if (LastSuccessSceneStep >= 0)
            {
                var stepData = Steps[LastSuccessSceneStep];

                if (stepData._toUnloadScene)
                {
                    Addressables.UnloadSceneAsync(stepData.SceneHandle);
                }
            }
        }

        private static void StartSceneCoroutineIfNeed()
        {
            if (NeedSceneCoroutine)
            {
                // Cleared before the coroutine starts, so repeated resumes start just one routine.
                NeedSceneCoroutine = false;

                MonoSingleton<ContentService>.Instance.StartCoroutine(SceneRoutine());
            }
        }

        private static void ResumeNonSceneSteps()
        {
            // A second load of the step in flight would advance the index twice and skip a step.
            if (IsNonSceneLoading)
            {
                return;
            }

            // With no steps yet, this loads the steps asset, whose HandleLoaded fills Steps and
            // sets the cursor before LoadCurrentNonScene runs. A failed steps load leaves Steps
            // empty, so the retry loads the asset again.
            if (Steps.Count <= 0)
            {
                Load<ContentStepsObject>(ContentStepsAddress, LoadCurrentNonScene, HandleLoadingFail);
            }
            else
            {
                LoadCurrentNonScene();
            }
        }

        private static void LoadCurrentNonScene()
        {
            // Once the cursor reaches Steps.Count, nothing is started and the non-scene chain
            // ends. Each success calls LoadNextNonScene, so steps load one at a time in list
            // order.
            if (Steps.HasElementAt(CurrentNonSceneStep))
            {
                var stepData = Steps[CurrentNonSceneStep];

                switch (stepData._stepKind)
                {
                    case StepKind.ContentObject:
                        Load<BaseContentObject>(stepData._contentReference.RuntimeKey, LoadNextNonScene, HandleLoadingFail);
                        break;
                    case StepKind.DownloadLabels:
                        DownloadLabels(stepData._labels, LoadNextNonScene, HandleLoadingFail);
                        break;
                    // IncrementNonSceneStep skips Scene steps, so the cursor does not land here;
                    // scenes are loaded by SceneRoutine.
                    case StepKind.Scene:
                        break;
                }
                
                if (DebugModule.UseSpecialDebug || Application.isEditor)
                {
                    Debug.Log($"LoadCurrentNonScene :: <color=green>{CurrentNonSceneStep}: {stepData._stepKind}</color>, {DateTime.Now.ToLongTimeString()}, {Time.frameCount}");
                }
            }
        }

        private static void LoadNextNonScene()
        {
            IncrementNonSceneStep();
            LoadCurrentNonScene();
        }

        /// <summary>
        /// A failure counts toward NumFails only while it holds up the pending scene, meaning the
        /// scene coroutine is not running or the cursor has not passed TargetSceneStep. A later
        /// non-scene step that fails while the scene goes ahead is retried at once without
        /// counting.
        /// </summary>
        private static void HandleLoadingFail()
        {
            if (NeedSceneCoroutine || CurrentNonSceneStep < TargetSceneStep)
            {
                HandleNumFails();
            }
            else
            {
                ResumeLoading();
            }
        }

        /// <summary>
        /// With 2 and 9: failures 1, 3, 5 and 7 retry; 2, 4, 6 and 8 raise OnLoadingFail and stop;
        /// 9 clears the cache and retries. 18 clears again, because the cache test comes first.
        /// </summary>
        private static void HandleNumFails()
        {
            NumFails++;

            if (NumFails % NumFailsToCleanCache == 0)
            {
                NativeWrapper.ClearCache();
                ResumeLoading();
            }
            else if (NumFails % NumFailsToShowMessage == 0)
            {
                OnLoadingFail.Invoke();
            }
            else
            {
                ResumeLoading();
            }
        }

        /// <summary>
        /// The flag stays set through the failure delay, so a resume within that second starts no
        /// duplicate load.
        /// </summary>
        private static async void Load<TObject>(object key, Action onSuccess, Action onFail) where TObject : BaseContentObject
        {
            IsNonSceneLoading = true;

            var handle = Addressables.LoadAssetAsync<TObject>(key);

            var task = handle.ToUniTask();

            FuncNonSceneProgress = () => handle.PercentComplete;

            try
            {
                await task;
            }
            catch (Exception)
            {
                // A failed load throws here; its status is read below, so the failure still
                // reaches onFail.
            }

            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                // Cleared first, since onSuccess may start the next load.
                IsNonSceneLoading = false;

                // For ContentStepsObject this fills Steps and moves the cursor, which is why the
                // steps asset load passes LoadCurrentNonScene as onSuccess.
                handle.Result.HandleLoaded();

                onSuccess();
            }
            else
            {
                await UniTask.Delay(FailDelayMs);
                IsNonSceneLoading = false;
                onFail();
            }
        }

        /// <summary>
        /// Loads each label in turn through LoadAssetsAsync, with no per-asset callback. An empty
        /// label list succeeds at once, and a failure ends the loop, so the retry starts again from
        /// the first label.
        /// </summary>
        private static async void DownloadLabels(IEnumerable labels, Action onSuccess, Action onFail)
        {
            IsNonSceneLoading = true;

            foreach (var label in labels)
            {
                var handle = Addressables.LoadAssetsAsync<Object>(label, null);

                var task = handle.ToUniTask();

                // Reports download percent rather than load percent, and reports 1 once the handle
                // is no longer valid.
                FuncNonSceneProgress = () => handle.IsValid() == false
                                             ? 1f
                                             : handle.GetDownloadStatus().Percent;

                try
                {
                    await task;
                }
                catch (Exception)
                {
                    // A failed download throws here. As in Load, the failure is reported after a
                    // delay; the step index is not advanced, so the retry downloads this step again.
                    Addressables.Release(handle);
                    await UniTask.Delay(FailDelayMs);
                    IsNonSceneLoading = false;
                    onFail();
                    return;
                }

                // The label's assets are released right away; this step only needs their data
                // downloaded into the cache.
                Addressables.Release(handle);
            }

            IsNonSceneLoading = false;
            onSuccess();
        }

        /// <summary>
        /// Takes a mean weighted by _progressFactor over steps from LastSuccessSceneStep up to, but
        /// not including, TargetSceneStep. Example: scene at 0 with weight 1, Content with weight 2
        /// at 1, Labels with weight 1 at 2 under the cursor at 0.5, and target 3 give (1 + 2 + 0.5)
        /// / 4 = 0.875. Returns 0 when the range is empty or every weight is 0.
        /// </summary>
        private static float CalculateStepsProgress()
        {
            var progress = 0f;
            var stepsWeight = 0f;

            for (var i = LastSuccessSceneStep; i < TargetSceneStep; i++)
            {
                if (Steps.HasElementAt(i))
                {
                    var stepData = Steps[i];

                    var stepWeight = stepData._progressFactor;
                    var stepProgress = CalculateStepProgress(stepData._stepKind, i) * stepWeight;

                    progress += stepProgress;
                    stepsWeight += stepWeight;
                }
            }

            return stepsWeight > 0
                ? progress / stepsWeight
                : 0f;
        }

        /// <summary>
        /// Scene steps other than the target count as done. Non-scene steps count as done before
        /// the cursor and not started after it, and the step at the cursor reads the live handle.
        /// </summary>
        private static float CalculateStepProgress(StepKind kind, int index)
        {
            return kind switch
            {
                StepKind.Scene => TargetSceneStep != index ? 1f : FuncSceneProgress(),
                _ => index < CurrentNonSceneStep ? 1f : index > CurrentNonSceneStep ? 0f : FuncNonSceneProgress(),
            };
        }

        /// <summary>
        /// Waits until the cursor has passed the target, so every non-scene step before that scene
        /// has loaded; later non-scene steps keep loading while the scene loads.
        /// </summary>
        private static IEnumerator SceneRoutine()
        {
            FuncSceneProgress = () => 0f;

            yield return new WaitUntil(() => TargetSceneStep >= 0 && CurrentNonSceneStep > TargetSceneStep);

            var stepData = Steps[TargetSceneStep];
            var sceneKey = stepData._sceneReference.RuntimeKey;

            var handle = Addressables.LoadSceneAsync(sceneKey, stepData._loadSceneMode, true, 100);

            FuncSceneProgress = () => handle.PercentComplete;

            // Stored so UnloadPreviousSceneIfNeed can unload this scene at the next
            // LoadToNextScene.
            stepData.SceneHandle = handle;

            yield return new WaitWhile(() => handle.Status == AsyncOperationStatus.None);

            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                // The next LoadToNextScene searches onward from this index.
                LastSuccessSceneStep = TargetSceneStep;

                SceneManager.SetActiveScene(handle.Result.Scene);
            }
            else
            {
                yield return CoroutinesUtil.GetWaitForSeconds(FailDelay);

                // Set before HandleLoadingFail, so the failure counts and the next ResumeLoading
                // starts a new routine.
                NeedSceneCoroutine = true;

                HandleLoadingFail();
            }
        }

        #endregion
    }
}
