/*
 * Holds keyboard shortcuts added through Add. Each Update it runs, in registration order, the
 * action of every shortcut whose key combination InputUtil.IsKeysShortcutDown reports for that
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components
{
    public class ShortcutActionsHelper : MonoBehaviour
    {
        private readonly List<ShortcutAction> _shortcutActions = new List<ShortcutAction>();
        
        /// <summary>
        /// Nothing removes entries, so each one stays for the life of this component, and a
        /// duplicate registration runs once per copy.
        /// </summary>
        public void Add(Action action, KeyCode[] keyCodes) => _shortcutActions.Add(new ShortcutAction(action, keyCodes));

        private void Update()
        {
            foreach (var shortcutAction in _shortcutActions)
                shortcutAction.InvokeIfKeysShortcutDown();
        }

        private class ShortcutAction
        {
            public Action Action { get; }
            public KeyCode[] KeyCodes { get; }

            public ShortcutAction(Action action, KeyCode[] keyCodes)
            {
                Action = action;
                KeyCodes = keyCodes;
            }

            public void InvokeIfKeysShortcutDown()
            {
                if (InputUtil.IsKeysShortcutDown(KeyCodes))
                    Action();
            }
        }
    }
}
