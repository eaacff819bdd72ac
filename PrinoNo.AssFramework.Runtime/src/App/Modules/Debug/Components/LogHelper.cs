/*
 * Mirrors Unity log output into an on-screen list. While enabled it installs itself as the global
 * log handler, adds each message as a pooled text item under _container, and forwards the call to
 * the handler it replaced. On disable it puts the previous handler back.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components
{
    [AddComponentMenu("PrinoNo/" + nameof(LogHelper))]
    public class LogHelper : MonoBehaviour, ILogHandler
    {
        private const string FormatLog = "{0}: {1}";
        
        /// <summary>
        /// Static, so numbering is shared by all instances and carries on across enable cycles.
        /// </summary>
        private static int _logNumber;
        
        
        private readonly Queue<TMP_Text> _items = new Queue<TMP_Text>();
        
        [SerializeField] private int _maxItems = 20;
        [SerializeField] private Transform _container;
        [SerializeField] private TMP_Text _itemPrefab;
        
        private ILogHandler _prevLogHandler;


        void ILogHandler.LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
        {
            AddLog(string.Format(format, args));
            
            _prevLogHandler.LogFormat(logType, context, format, args);
        }

        void ILogHandler.LogException(System.Exception exception, UnityEngine.Object context)
        {
            // Only the exception message appears on screen; the full exception is passed on to the
            // previous handler.
            AddLog(exception.Message);
            
            _prevLogHandler.LogException(exception, context);
        }

        /// <summary>
        /// The prefab serves only as the template handed to the pool, so it is hidden.
        /// </summary>
        private void Awake() => _itemPrefab.gameObject.SetActive(false);

        private void OnEnable()
        {
            _prevLogHandler = UnityEngine.Debug.unityLogger.logHandler;
            UnityEngine.Debug.unityLogger.logHandler = this;
        }

        private void OnDisable() => UnityEngine.Debug.unityLogger.logHandler = _prevLogHandler;

        private void AddLog(string text)
        {
            string textLog = string.Format(FormatLog, _logNumber++, text);

            var item = PoolPrefabs.Get(_itemPrefab, _container, true);
            item.text = textLog;

            _items.Enqueue(item);
            
            // With _maxItems at 20, the 21st log releases the oldest item back to the pool, so 20
            // stay shown.
            if (_items.Count > _maxItems)
                PoolPrefabs.Release(_items.Dequeue(), _itemPrefab, _container);
        }
    }
}
