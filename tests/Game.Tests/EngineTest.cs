using System;
using Firebase;
using UnityEngine;
using Xunit;

// The engine stand-in and the program's modules keep static state, as in the engine: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts with an empty engine and empty Firebase stores.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineLoop.Reset();
            FirebaseApp.Reset();
        }

        public void Dispose() => EngineLoop.Reset();

        protected static GameObject NewObject(string name, Transform parent = null, bool active = true)
        {
            var gameObject = new GameObject(name);
            gameObject.SetActive(active);
            if (parent != null) gameObject.transform.SetParent(parent, false);
            return gameObject;
        }
    }
}
