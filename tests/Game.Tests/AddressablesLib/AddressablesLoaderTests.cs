/*
 * Tests an AddressablesLoader component that is set up through its Data. It has one mesh filter
 * and one renderer. The renderer's first material slot comes from a registered key, and its second
 * slot keeps a serialized material. Enabling the object loads the keys and assigns the assets.
 * Disabling releases and clears them, unless _toReleaseOnDisable is false. A mesh key with nothing
 * registered still lets the static loading state end. Each test registers its assets under its own
 * key prefix.
 */
using System.Collections.Generic;
using PrinoNo.AddressablesLib.Runtime.Components;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Game.Tests.AddressablesLib
{
    public class AddressablesLoaderTests : EngineTest
    {
        private readonly Mesh _mesh = new Mesh();
        private readonly Material _material = new Material((Shader)null);
        private readonly Material _serialized = new Material((Shader)null);
        private GameObject _gameObject;
        private MeshFilter _filter;
        private MeshRenderer _renderer;

        private AddressablesLoader CreateLoader(string prefix, bool releaseOnDisable = true)
        {
            Addressables.Register(prefix + ".mesh", _mesh);
            Addressables.Register(prefix + ".material", _material);
            // The object starts inactive so that all of Data is filled in before the first enable
            // starts a load.
            _gameObject = NewObject("Loaded", active: false);
            _filter = _gameObject.AddComponent<MeshFilter>();
            _renderer = _gameObject.AddComponent<MeshRenderer>();
            var loader = _gameObject.AddComponent<AddressablesLoader>();
            var data = loader.Data;
            // The index arrays map filter 0 to mesh key 0 and renderer 0 to materials entry 0.
            data._meshFilters = new[] { _filter };
            data._filtersMeshIndices = new[] { 0 };
            data._meshRenderers = new[] { _renderer };
            data._renderersMaterialsIndices = new[] { 0 };
            data._meshKeys = new[] { prefix + ".mesh" };
            data._materialKeys = new[] { prefix + ".material" };
            data._materialsData = new[]
            {
                new AddressablesLoaderData.MaterialsData
                {
                    // Slot 0 takes material key 0. Slot 1 has index -1, so it keeps _materials[1].
                    // That is why the renderer ends with {loaded, serialized} and, after release,
                    // {null, serialized}.
                    _keysIndices = new[] { 0, -1 },
                    _materials = new[] { (Material)null, _serialized }
                }
            };
            data._toReleaseOnDisable = releaseOnDisable;
            return loader;
        }

        [Fact]
        public void EnableLoadsAndAssignsDisableReleasesAndClears()
        {
            CreateLoader("LoaderCycle");
            var states = new List<bool>();
            // Records IsLoading each time the static event fires. One load must give exactly true
            // and then false.
            System.Action handler = () => states.Add(AddressablesLoaderModel.IsLoading);
            AddressablesLoaderModel.OnLoadingStateChanged += handler;
            try
            {
                _gameObject.SetActive(true);
                EngineLoop.Frames(3);

                Assert.Same(_mesh, _filter.sharedMesh);
                Assert.Equal(new[] { _material, _serialized }, _renderer.sharedMaterials);
                Assert.Equal(new[] { true, false }, states);

                _gameObject.SetActive(false);

                // Release clears only what was loaded: the mesh and slot 0. The serialized
                // material in slot 1 stays.
                Assert.Null(_filter.sharedMesh);
                Assert.Equal(new[] { null, _serialized }, _renderer.sharedMaterials);
            }
            finally
            {
                // The event is static, so the handler is removed even when an assert fails;
                // otherwise it would keep recording in later tests.
                AddressablesLoaderModel.OnLoadingStateChanged -= handler;
            }
        }

        [Fact]
        public void LoaderThatKeepsOnDisableKeepsItsContent()
        {
            var loader = CreateLoader("LoaderKeep", releaseOnDisable: false);
            _gameObject.SetActive(true);
            EngineLoop.Frames(3);

            // Toggling off and on again with release turned off must neither mark the data
            // released nor drop the mesh.
            _gameObject.SetActive(false);
            _gameObject.SetActive(true);
            EngineLoop.Frames(3);

            Assert.False(loader.Data._isReleased);
            Assert.Same(_mesh, _filter.sharedMesh);
        }

        [Fact]
        public void LoadWithAMissingKeyStillEndsLoading()
        {
            var loader = CreateLoader("LoaderMissing");
            // The only mesh key now names nothing registered.
            loader.Data._meshKeys = new[] { "LoaderMissing.none" };
            EngineLoop.Frame();

            _gameObject.SetActive(true);
            EngineLoop.Frames(3);

            // The missing key must not leave the static loading flag stuck at true.
            Assert.False(AddressablesLoaderModel.IsLoading);
        }
    }
}
