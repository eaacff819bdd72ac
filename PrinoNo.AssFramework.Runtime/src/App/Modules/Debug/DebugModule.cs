/*
 * A static debug hub that gates logging and shortcut registration by a global DebugLevel. It shows
 * or hides registered debug GameObjects in two groups: a normal group, and a special group that
 * shows only when views and special debug are both on. Shortcuts run on a ShortcutActionsHelper
 * that it creates on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Debug
{
    public class DebugModule : BaseModule<DebugModule>
    {
        private static readonly List<GameObject> DebugViews = new List<GameObject>();
        private static readonly List<GameObject> DebugViewsSpecial = new List<GameObject>();

        private static DebugLevel _debugLevel;
        private static ShortcutActionsHelper _shortcutActionsHelper;
        
        
        public static bool ShowDebugViews { get; private set; }
        public static bool UseSpecialDebug { get; private set; }
        
        private static ShortcutActionsHelper ShortcutActionsHelper
        {
            get
            {
                if (_shortcutActionsHelper == null)
                {
                    // Created lazily on a new GameObject that is kept across scene loads, so
                    // shortcuts survive scene changes.
                    var go = new GameObject(nameof(DebugModule));
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    
                    _shortcutActionsHelper = go.AddComponent<ShortcutActionsHelper>();
                }
                
                return _shortcutActionsHelper;
            }
        }

        public static void SetDebugLevel(DebugLevel debugLevel) => _debugLevel = debugLevel;
        
        public static void SetSpecialDebug(bool useSpecialDebug)
        {
            UseSpecialDebug = useSpecialDebug;
            UpdateDebugViewsState(ShowDebugViews);
        }

        public static void Log(string text, DebugLevel minimumDebugLevel = DebugLevel.Medium)
        {
            if (IsSuitable(minimumDebugLevel))
                UnityEngine.Debug.Log(text);
        }

        public static void AddShortcutAction(Action action, DebugLevel minimumDebugLevel, params KeyCode[] keyCodes)
        {
            // The level is checked only at registration, so a shortcut rejected here is not added
            // later if the level is raised.
            if (IsSuitable(minimumDebugLevel))
                ShortcutActionsHelper.Add(action, keyCodes);
        }

        public static void ToggleDebugViews() => UpdateDebugViewsState(!ShowDebugViews);

        public static void UpdateDebugViewsState(bool showDebugViews)
        {
            ShowDebugViews = showDebugViews;

            DebugViews.SetState(showDebugViews);
            // For example, with views on and special off, the normal views get true and the
            // special views get false.
            DebugViewsSpecial.SetState(showDebugViews && UseSpecialDebug);
        }

        /// <summary>
        /// Views registered here are not switched until the next UpdateDebugViewsState call.
        /// </summary>
        public static void RegisterDebugViews(IEnumerable<GameObject> gameObjectsViews, bool isSpecial) => 
            GetDebugViews(isSpecial).AddRange(gameObjectsViews);

        /// <summary>
        /// Removes every entry equal to any listed object, including copies registered by another
        /// DebugView.
        /// </summary>
        public static void UnregisterDebugViews(List<GameObject> gameObjectsViews, bool isSpecial) => 
            GetDebugViews(isSpecial).RemoveAll(gameObjectsViews.Contains);

        /// <summary>
        /// Passes when the current level is at least the required one; until SetDebugLevel is
        /// called, the level is the enum's default value.
        /// </summary>
        private static bool IsSuitable(DebugLevel minimumDebugLevel) => _debugLevel >= minimumDebugLevel;

        private static List<GameObject> GetDebugViews(bool isSpecial) => isSpecial ? DebugViewsSpecial : DebugViews;
    }
}
