/*
 * Checks object pooling. PoolPrefabs hands out instances of a prefab, or of generated objects
 * keyed by their component types. It deactivates them on release and gives released ones back on
 * the next Get. PoolArrays reuses arrays per length. Each test releases something and asserts that
 * the same instance returns and in what state.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreLib
{
    public class PoolsTests : EngineTest
    {
        private class PooledMarker : MonoBehaviour { }

        private class PooledExtra : MonoBehaviour { }

        [Fact]
        public void PrefabInstance_IsReusedAfterRelease_WithThePrefabPoseAndNewParent()
        {
            var prefab = NewObject("Bullet");
            prefab.transform.localPosition = new Vector3(1, 2, 3);
            var parent = NewObject("Parent").transform;

            var instance = PoolPrefabs.Get(prefab);
            Assert.Equal("Bullet", instance.name);
            instance.transform.localPosition = Vector3.one * 9;
            // Release deactivates the instance. The next Get reactivates it under the new parent
            // and restores the prefab's local position (1, 2, 3) over the 9, 9, 9 left on it.
            PoolPrefabs.Release(instance, prefab);
            Assert.False(instance.activeSelf);

            var reused = PoolPrefabs.Get(prefab, parent);
            Assert.Same(instance, reused);
            Assert.True(reused.activeSelf);
            Assert.Same(parent, reused.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), reused.transform.localPosition);
            // With the pooled instance already taken, another Get must create a new one.
            Assert.NotSame(reused, PoolPrefabs.Get(prefab));
        }

        [Fact]
        public void GeneratedComponent_IsPooledPerTypeAndCarriesTheExtraComponent()
        {
            var instance = PoolPrefabs.Get<PooledMarker, PooledExtra>();
            Assert.True(instance.gameObject.activeSelf);
            Assert.NotNull(instance.GetComponent<PooledExtra>());

            PoolPrefabs.Release<PooledMarker, PooledExtra>(instance);

            Assert.Same(instance, PoolPrefabs.Get<PooledMarker, PooledExtra>());
            // The pool for PooledMarker alone is separate from the one with PooledExtra, so the
            // released instance is not handed out there.
            Assert.NotSame(instance, PoolPrefabs.Get<PooledMarker>());
        }

        [Fact]
        public void ReleaseRange_PoolsAndRemovesOnlyThatRange()
        {
            var prefab = NewObject("Item").AddComponent<PooledMarker>();
            var items = new List<PooledMarker> { PoolPrefabs.Get(prefab), PoolPrefabs.Get(prefab), PoolPrefabs.Get(prefab) };
            var kept = items[0];
            var released = items.GetRange(1, 2);

            // Start 1, count 2: items 1 and 2 are pooled and removed from the list, while item 0
            // stays.
            PoolPrefabs.ReleaseRange(1, 2, items, prefab);

            Assert.Equal(new[] { kept }, items);
            Assert.False(released[0].gameObject.activeSelf);
            Assert.Contains(PoolPrefabs.Get(prefab), released);
        }

        [Fact]
        public void ReleasedArray_IsReusedOnlyForTheSameLength()
        {
            var array = PoolArrays<PoolsTests>.Get(3);
            array[0] = this;
            PoolArrays<PoolsTests>.Release(array);

            Assert.NotSame(array, PoolArrays<PoolsTests>.Get(2));
            var reused = PoolArrays<PoolsTests>.Get(3);
            Assert.Same(array, reused);
            Assert.Null(reused[0]);
        }
    }
}
