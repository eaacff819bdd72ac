/*
 * Defines one loading step and the asset that holds the ordered list of them. A step is a scene, a
 * content object or a set of labels to download, and it carries a weight for the progress bar.
 * ContentService loads ContentStepsObject first, and its HandleLoaded hands the list over.
 * ContentService then walks scene and non-scene steps separately using the two predicates.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Services.Content.Model.Enumerations;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using PrinoNo.AddressablesLib.Runtime.Model.Data;

namespace SelviVio.Runtime.Core.Services.Content.Model.Data
{
    [Serializable]
    public class ContentStepData
    {
        /// <summary>
        /// Chooses which field ContentService reads: _contentReference, _labels or _sceneReference.
        /// </summary>
        [SerializeField] public StepKind _stepKind;
        [SerializeField] public AssetReferenceT<BaseContentObject> _contentReference;
        [SerializeField] public AssetReference _sceneReference;

        /// <summary>
        /// Weight of this step in ContentService's weighted progress mean; 0 leaves it out.
        /// </summary>
        [SerializeField] public float _progressFactor = 1f;

        [SerializeField] public List<string> _labels = new List<string>();

        [SerializeField] public LoadSceneMode _loadSceneMode = LoadSceneMode.Additive;

        /// <summary>
        /// When true, ContentService unloads this scene on the next LoadToNextScene after it
        /// loaded.
        /// </summary>
        [SerializeField] public bool _toUnloadScene = true;

        /// <summary>
        /// Runtime-only handle, set when the scene load starts and later used for unloading.
        /// </summary>
        public AsyncOperationHandle<SceneInstance> SceneHandle { get; set; }

        public static readonly Predicate<ContentStepData> PredicateIsSceneKind =
            s => s._stepKind == StepKind.Scene;

        public static readonly Predicate<ContentStepData> PredicateIsNonSceneKind =
            s => s._stepKind != StepKind.Scene;
    }

    [CreateAssetMenu(fileName = "_ContentSteps.asset", menuName = "selviVio/ContentSteps")]
    public class ContentStepsObject : BaseContentObject
    {
        [SerializeField] public List<ContentStepData> _steps = new List<ContentStepData>();

        public override void HandleLoaded() => 
            ContentService.HandleLoaded(this);
    }
}
