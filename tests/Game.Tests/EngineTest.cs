using System;
using Firebase;
using SelviVio.Runtime.Activities.Modules;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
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

        /// <summary>
        /// The activities' states outlive the scene in the program's static models: every activity is put to
        /// sleep, as an empty list from the server does, while the scene is still there to finish its run.
        /// </summary>
        public void Dispose()
        {
            if (UnityEngine.Object.FindObjectOfType<CoreActivitiesModule>() != null) ActivitiesModel.HandleActivitiesStates(new ActivitiesData());
            EngineLoop.Reset();
        }

        protected static GameObject NewObject(string name, Transform parent = null, bool active = true)
        {
            var gameObject = new GameObject(name);
            gameObject.SetActive(active);
            if (parent != null) gameObject.transform.SetParent(parent, false);
            return gameObject;
        }
    }
}
