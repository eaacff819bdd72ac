/*
 * Registers its listed GameObjects with DebugModule while enabled and unregisters them on disable.
 * They go into the special group when _isSpecial is set, so DebugModule can show or hide them
 * together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components
{
    public class DebugView : MonoBehaviour
    {
        [SerializeField] private bool _isSpecial;
        [SerializeField] private List<GameObject> _gameObjectsViews = new List<GameObject>();

        private void OnEnable() => DebugModule.RegisterDebugViews(_gameObjectsViews, _isSpecial);
        private void OnDisable() => DebugModule.UnregisterDebugViews(_gameObjectsViews, _isSpecial);
    }
}
