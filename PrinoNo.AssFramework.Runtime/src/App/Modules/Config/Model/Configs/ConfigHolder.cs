/*
 * A scene component that serializes a config of type T and publishes it to ConfigModule in Awake,
 * replacing any cached value.
 */
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs
{
    public abstract class ConfigHolder<T> : MonoBehaviour where T : new()
    {
        [SerializeField] private T _config = new T();
        /// <summary>
        /// When set, destroying the holder drops the cached entry, so the next GetConfig searches
        /// again.
        /// </summary>
        [SerializeField] private bool _resetOnDestroy;

        public T GetConfig() => _config;

        private void Awake() => ConfigModule.UpdateConfig<T>(_config);

        private void OnDestroy()
        {
            if (_resetOnDestroy)
                ConfigModule.ResetContainer<T>();
        }
    }
}
