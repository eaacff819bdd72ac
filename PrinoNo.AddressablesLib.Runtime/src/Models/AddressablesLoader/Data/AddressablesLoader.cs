/*
 * Keeps per-object arrays that link mesh filters and renderers to addressable mesh and material
 * keys, plus a static model that loads those assets, applies them to components and releases them.
 * Load adds the data to a shared in-loading list, awaits meshes and then materials, and fills each
 * MaterialsData's material slots before calling onComplete. ApplyToComponents then pushes the
 * cached assets onto the components. Release marks the data released, releases its keys and clears
 * the material slots, so a later apply sets null assets. OnLoadingStateChanged fires only when the
 * list turns non-empty or empty, and CallWhenNoLoading waits for it to empty.
 */
using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using Cysharp.Threading.Tasks;
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Model;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader.Data;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader.Utils;
using Object = UnityEngine.Object;

namespace PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader.Data
{
    [Serializable]
    public class AddressablesLoaderData
    {
        /// <summary>
        /// Starts true, so data that was never loaded counts as released; Load clears it, Release
        /// sets it again, and the helpers assign null assets while it is set.
        /// </summary>
        public bool _isReleased = true;
        public MeshFilter[] _meshFilters = Array.Empty<MeshFilter>();
        public MeshRenderer[] _meshRenderers = Array.Empty<MeshRenderer>();
        public SkinnedMeshRenderer[] _skinnedRenderers = Array.Empty<SkinnedMeshRenderer>();

        public string[] _meshKeys = Array.Empty<string>();
        public string[] _materialKeys = Array.Empty<string>();
        public MaterialsData[] _materialsData = Array.Empty<MaterialsData>();

        /// <summary>
        /// Each entry is an index into _meshKeys for the filter at the same position, and a
        /// negative index leaves that filter alone; for example {1, -1} gives filter 0 the mesh of
        /// _meshKeys[1] and skips filter 1.
        /// </summary>
        public int[] _filtersMeshIndices = Array.Empty<int>();
        /// <summary>
        /// Each entry is an index into _materialsData for the renderer at the same position; no
        /// negative check is made for these.
        /// </summary>
        public int[] _renderersMaterialsIndices = Array.Empty<int>();
        public int[] _skinnedMeshIndices = Array.Empty<int>();
        public int[] _skinnedMaterialsIndices = Array.Empty<int>();
        public bool _toReleaseOnDisable = true;

        [Serializable]
        public class MaterialsData
        {
            /// <summary>
            /// One entry per material slot, indexing _materialKeys; a negative index keeps whatever
            /// material that slot already holds.
            /// </summary>
            public int[] _keysIndices = Array.Empty<int>();
            public Material[] _materials = Array.Empty<Material>();
        }
    }
}

namespace PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader
{
    public static class AddressablesLoaderModel
    {
        public static event Action OnLoadingStateChanged = () => { };

        /// <summary>
        /// True while at least one Load call has not yet reached its finally block.
        /// </summary>
        public static bool IsLoading => DataInLoading.Count > 0;

        private static readonly Action<MeshFilter, Mesh> FilterSetMesh = (f, m) => f.sharedMesh = m;
        private static readonly Action<SkinnedMeshRenderer, Mesh> SkinnedSetMesh = (s, m) => s.sharedMesh = m;

        private static readonly List<AddressablesLoaderData> DataInLoading = new();
        /// <summary>
        /// A single instance is reused by every CallWhenNoLoading coroutine.
        /// </summary>
        private static readonly WaitWhile WaitWhileLoading = new(() => IsLoading);

        public static void ApplyToComponents(AddressablesLoaderData data)
        {
            AddressablesLoaderUtil.ApplyMeshes(data._meshFilters, data._filtersMeshIndices, FilterSetMesh, data);
            AddressablesLoaderUtil.ApplyMeshes(data._skinnedRenderers, data._skinnedMeshIndices, SkinnedSetMesh, data);

            AddressablesLoaderUtil.ApplyMaterials(data._meshRenderers, data._renderersMaterialsIndices, data);
            AddressablesLoaderUtil.ApplyMaterials(data._skinnedRenderers, data._skinnedMaterialsIndices, data);
        }

        /// <summary>
        /// onComplete also runs when Release cut the load short after the meshes, and it is skipped
        /// if a load throws; the finally block removes the data from the list either way.
        /// </summary>
        public static async void Load(AddressablesLoaderData data, Action onComplete)
        {
            AddInLoading(data);
            try
            {
                await Load(data);
                onComplete?.Invoke();
            }
            finally
            {
                RemoveInLoading(data);
            }
        }

        public static void Release(AddressablesLoaderData data)
        {
            data._isReleased = true;

            AddressablesModel.ReleaseAssets<Mesh>(data._meshKeys);
            AddressablesModel.ReleaseAssets<Material>(data._materialKeys);

            AddressablesLoaderUtil.UpdateMaterialsData(data);
        }

        public static void CallWhenNoLoading(Action action)
        {
            CoroutinesUtil.DefaultHolder.StartCoroutine(WaitLoadingCoroutine(action));
        }

        private static async UniTask Load(AddressablesLoaderData data)
        {
            data._isReleased = false;

            await AddressablesModel.LoadAssets<Mesh>(data._meshKeys);
            // Release may have run while the meshes were loading; returning here skips the
            // material load and leaves the material slots unfilled.
            if (data._isReleased)
            {
                return;
            }

            await AddressablesModel.LoadAssets<Material>(data._materialKeys);

            AddressablesLoaderUtil.UpdateMaterialsData(data);
        }

        private static void AddInLoading(AddressablesLoaderData data)
        {
            // A second Load of the same data while it is loading adds no entry, so the first of
            // the two to finish removes it.
            if (DataInLoading.Contains(data))
            {
                return;
            }

            DataInLoading.Add(data);

            // Fires only on the change from empty to one entry, not on every addition.
            if (DataInLoading.Count == 1)
            {
                OnLoadingStateChanged();
            }
        }

        private static void RemoveInLoading(AddressablesLoaderData data)
        {
            if (DataInLoading.Count <= 0)
            {
                return;
            }

            DataInLoading.Remove(data);

            if (DataInLoading.Count == 0)
            {
                OnLoadingStateChanged();
            }
        }

        private static System.Collections.IEnumerator WaitLoadingCoroutine(Action action)
        {
            // Waits three frames before checking, so a Load started in those frames is still
            // waited for, and three more after loading ends before running the action.
            yield return null;
            yield return null;
            yield return null;

            yield return WaitWhileLoading;

            yield return null;
            yield return null;
            yield return null;

            action?.Invoke();
        }
    }
}
