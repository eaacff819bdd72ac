/*
 * Tests the reference counting in the static AddressablesModel. Each LoadAsset for a key and type
 * adds one count, and each ReleaseAsset removes one, so an asset stays until there have been as
 * many releases as loads. Counts are kept separately per requested type. LoadAssets calls back
 * once after every key is in. A key with nothing registered never calls back. Loads finish over
 * engine frames, not during the call, so each test runs frames before it reads results.
 */
using System.Linq;
using PrinoNo.AddressablesLib.Runtime.Model;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Game.Tests.AddressablesLib
{
    public class AddressablesModelTests : EngineTest
    {
        [Fact]
        public void SameKeyLoadedTwiceStaysUntilSecondRelease()
        {
            var key = nameof(SameKeyLoadedTwiceStaysUntilSecondRelease);
            var mesh = new Mesh();
            Addressables.Register(key, mesh);
            var completed = 0;

            AddressablesModel.LoadAsset<Mesh>(key, () => completed++);
            AddressablesModel.LoadAsset<Mesh>(key, () => completed++);
            // Nothing is available straight after the calls; the asset only arrives over the
            // frames that follow.
            Assert.Null(AddressablesModel.GetAsset<Mesh>(key));

            EngineLoop.Frames(2);
            Assert.Equal(2, completed);
            Assert.Same(mesh, AddressablesModel.GetAsset<Mesh>(key));

            AddressablesModel.ReleaseAsset<Mesh>(key);
            // After one release of two loads the count is still one, so the asset stays and its
            // key is still listed.
            Assert.Same(mesh, AddressablesModel.GetAsset<Mesh>(key));
            Assert.Contains(key, AddressablesModel.GetLoadedKeys<Mesh>());

            AddressablesModel.ReleaseAsset<Mesh>(key);
            // This third release comes after the count has reached zero. It does not throw, and
            // the key stays gone.
            AddressablesModel.ReleaseAsset<Mesh>(key);
            Assert.Null(AddressablesModel.GetAsset<Mesh>(key));
            Assert.DoesNotContain(key, AddressablesModel.GetLoadedKeys<Mesh>());
        }

        [Fact]
        public void KeyLoadedAsTwoTypesIsCountedPerType()
        {
            var key = nameof(KeyLoadedAsTwoTypesIsCountedPerType);
            var mesh = new Mesh();
            Addressables.Register(key, mesh);

            AddressablesModel.LoadAsset<Mesh>(key, null);
            AddressablesModel.LoadAsset<Object>(key, null);
            EngineLoop.Frames(2);
            // Releasing the Mesh load leaves the Object load of the same key at count one, so only
            // the Mesh lookup goes empty.
            AddressablesModel.ReleaseAsset<Mesh>(key);

            Assert.Null(AddressablesModel.GetAsset<Mesh>(key));
            Assert.Same(mesh, AddressablesModel.GetAsset<Object>(key));
        }

        [Fact]
        public void LoadAssetsCompletesOnceAllKeysAreLoaded()
        {
            var keys = new[] { "LoadAssets.a", "LoadAssets.b" };
            foreach (var key in keys) Addressables.Register(key, new Material((Shader)null));
            var completed = 0;

            AddressablesModel.LoadAssets<Material>(keys, () => completed++);
            EngineLoop.Frames(3);

            // Two keys, but the callback runs once.
            Assert.Equal(1, completed);
            Assert.All(keys, key => Assert.NotNull(AddressablesModel.GetAsset<Material>(key)));

            AddressablesModel.ReleaseAssets<Material>(keys);
            Assert.All(keys, key => Assert.Null(AddressablesModel.GetAsset<Material>(key)));
        }

        [Fact]
        public void MissingKeyNeverCompletesAndGivesNoAsset()
        {
            var key = nameof(MissingKeyNeverCompletesAndGivesNoAsset);
            var completed = false;
            EngineLoop.Frame();

            AddressablesModel.LoadAsset<Mesh>(key, () => completed = true);
            EngineLoop.Frames(3);

            // With nothing registered the callback never runs and no asset is stored.
            Assert.False(completed);
            Assert.Null(AddressablesModel.GetAsset<Mesh>(key));
        }
    }
}
