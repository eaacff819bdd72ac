/*
 * Abstract Unity app entry component. On Start it records its concrete type in a static registry
 * and makes sure the thread helper exists. It then runs PrepareApp, finds and initializes the
 * screens manager among its children, and runs LaunchApp. Static GetScreensManager<T> and
 * Exists<T> let other code reach an app by its type.
 */
using PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager;
using PrinoNo.CoreLib.Runtime.Components.Helpers;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace PrinoNo.AssFramework.Runtime.App
{
    public abstract class BaseApp : MonoBehaviour
    {
        /// <summary>
        /// Keyed by concrete app type. GetScreensManager&lt;T&gt; throws KeyNotFoundException until
        /// that app's InitScreensManager has run.
        /// </summary>
        private static readonly Dictionary<Type, IScreensManager> ScreensManagerByAppType = new Dictionary<Type, IScreensManager>();
        /// <summary>
        /// This is a list, so two live instances of one type add two entries, and one OnDestroy
        /// removes only one of them.
        /// </summary>
        private static readonly List<Type> ExistingAppsTypes = new List<Type>();

        protected IScreensManager ScreensManager;

        protected abstract void PrepareApp();
        protected abstract void LaunchApp();
        
        public static IScreensManager GetScreensManager<T>() where T : BaseApp => ScreensManagerByAppType[typeof(T)];
        public static bool Exists<T>() where T : BaseApp => ExistingAppsTypes.Contains(typeof(T));

        protected virtual void Start()
        {
            ExistingAppsTypes.Add(GetType());
            PrepareThreadHelper();
            // PrepareApp runs before InitScreensManager, so ScreensManager is still null there.
            // LaunchApp is the first hook that can use it.
            PrepareApp();
            InitScreensManager();
            LaunchApp();
        }
        protected virtual void OnDestroy()
        {
            ExistingAppsTypes.Remove(GetType());
        }
        protected virtual void InitScreensManager()
        {
            // Passing true also finds a manager on inactive children.
            ScreensManager = GetComponentInChildren<IScreensManager>(true);
            ScreensManagerByAppType[GetType()] = ScreensManager;
            ScreensManager.Init();
        }

        private static void PrepareThreadHelper()
        {
            ThreadHelper.CreateInstanceIfNotYet();
        }
    }
}
