/*
 * Tests AddressablesUtil's helpers, which tie Addressables work to an owner GameObject. An
 * instance is handed over only if the owner is active when it completes. A load whose owner is
 * destroyed releases the reference without calling back. Loading the same AssetReference again
 * reuses its handle and calls back at once once loaded. A release asked for mid-load waits for the
 * load to finish. ReleaseAndDestroy removes both Addressables instances and plain objects.
 * RegisterPrefab registers a fresh object under a key and returns a reference to it.
 */
using PrinoNo.AddressablesLib.Runtime.Model.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Game.Tests.AddressablesLib
{
    public class AddressablesUtilTests : EngineTest
    {
        private static AssetReference RegisterPrefab(string key)
        {
            var prefab = NewObject("Prefab");
            Addressables.Register(key, prefab);
            return new AssetReference(key);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void InstantiateAsyncHandsOverOnlyWhileOwnerIsActive(bool ownerActive)
        {
            var reference = RegisterPrefab("Instantiate." + ownerActive);
            var owner = NewObject("Owner");
            GameObject received = null;

            AddressablesUtil.InstantiateAsync(reference, owner, instance => received = instance);
            // The owner is set inactive after the call but before the frames run, so the owner's
            // state at completion is what decides.
            owner.SetActive(ownerActive);
            EngineLoop.Frames(2);

            Assert.Equal(ownerActive, received != null);
            // When the owner is inactive, no clone is left in the scene and the callback gets
            // nothing.
            Assert.Equal(ownerActive, GameObject.Find("Prefab(Clone)") != null);
        }

        [Fact]
        public void ReleaseAndDestroyDestroysAddressablesInstancesAndPlainObjects()
        {
            var reference = RegisterPrefab("ReleaseAndDestroy");
            GameObject instance = null;
            AddressablesUtil.InstantiateAsync(reference, NewObject("Owner"), i => instance = i);
            EngineLoop.Frames(2);
            var plain = NewObject("Plain");

            AddressablesUtil.ReleaseAndDestroy(instance);
            AddressablesUtil.ReleaseAndDestroy(plain);
            EngineLoop.Frame();

            // Unity's overloaded == makes a destroyed object compare equal to null.
            Assert.True(instance == null);
            Assert.True(plain == null);
        }

        [Fact]
        public void LoadAssetAsyncReusesTheReferenceHandle()
        {
            var reference = RegisterPrefab("LoadTwice");
            var owner = NewObject("Owner");
            var results = 0;

            AddressablesUtil.LoadAssetAsync<GameObject>(reference, owner, _ => results++);
            AddressablesUtil.LoadAssetAsync<GameObject>(reference, owner, _ => results++);
            EngineLoop.Frames(2);
            // Both early calls share one load and are each called back when it finishes.
            Assert.Equal(2, results);

            AddressablesUtil.LoadAssetAsync<GameObject>(reference, owner, _ => results++);
            // The asset is already loaded, so this third call is answered during the call, with no
            // frames in between.
            Assert.Equal(3, results);
        }

        [Fact]
        public void LoadAssetAsyncReleasesWhenOwnerIsGone()
        {
            var reference = RegisterPrefab("LoadOwnerGone");
            var owner = NewObject("Owner");
            var called = false;

            AddressablesUtil.LoadAssetAsync<GameObject>(reference, owner, _ => called = true);
            // DestroyImmediate makes the owner gone before the load completes.
            Object.DestroyImmediate(owner);
            EngineLoop.Frames(2);

            Assert.False(called);
            // The reference's handle is released, so it is no longer valid.
            Assert.False(reference.IsValid());
        }

        [Fact]
        public void ReleaseDuringLoadingWaitsForCompletion()
        {
            var reference = RegisterPrefab("ReleaseDuringLoad");
            GameObject loaded = null;

            AddressablesUtil.LoadAssetAsync<GameObject>(reference, NewObject("Owner"), asset => loaded = asset);
            AddressablesUtil.Release(reference);
            // The release is held back while loading, so the handle is still valid here. It is
            // released after the load's callback has run.
            Assert.True(reference.IsValid());

            EngineLoop.Frames(2);
            Assert.NotNull(loaded);
            Assert.False(reference.IsValid());
        }
    }
}
