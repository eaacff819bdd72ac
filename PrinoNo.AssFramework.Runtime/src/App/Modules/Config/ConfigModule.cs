/*
 * Keeps one configuration object per type in a static dictionary shared by the whole app. Values
 * enter through UpdateConfig, for example from a ConfigHolder's Awake, or lazily on the first
 * GetConfig. They stay until they are replaced or removed with ResetContainer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs;
using PrinoNo.AssFramework.Runtime.Core.Modules;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Config
{
    public class ConfigModule : BaseModule<ConfigModule>
    {
        private static readonly Dictionary<Type, object> ConfigByType = new Dictionary<Type, object>();
        
        
        public static void UpdateConfig<T>(T config) where T : new() => ConfigByType[typeof(T)] = config;

        public static void ResetContainer<T>() where T : new() => ConfigByType.Remove(typeof(T));

        /// <summary>
        /// On a cache miss this uses the first active ConfigHolder&lt;T&gt; found in the loaded
        /// scenes, or else a fresh new T(), and caches it for later calls.
        /// </summary>
        public static T GetConfig<T>() where T : new()
        {
            var type = typeof(T);
            if (!ConfigByType.ContainsKey(type))
            {
                var configHolder = UnityEngine.Object.FindObjectOfType<ConfigHolder<T>>();
                UpdateConfig(configHolder != null ? configHolder.GetConfig() : new T());
            }

            return (T) ConfigByType[type];
        }
    }
}
