/*
 * A central update dispatcher. Objects implementing the looped interfaces are registered through
 * the static Add and Remove overloads, and this single MonoBehaviour calls ProcessUpdate,
 * ProcessLateUpdate or ProcessFixedUpdate on them from its matching Unity callback. Add and Remove
 * only queue the request. Each callback first applies its own queued additions, then its removals,
 * and then calls every registered object. This keeps the live lists unchanged while they are
 * iterated, even when a callback adds or removes objects through these methods.
 */
using System;
using System.Collections.Generic;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop
{
    public class PlayerLoopModule : BaseMonoModule<PlayerLoopModule>
    {
        /// <summary>
        /// These cached delegates are reused every frame instead of converting the method group
        /// into a new delegate on each call.
        /// </summary>
        private static readonly Action<IUpdateLooped> ActionCallUpdate = CallUpdate;
        private static readonly Action<ILateUpdateLooped> ActionCallLateUpdate = CallLateUpdate;
        private static readonly Action<IFixedUpdateLooped> ActionCallFixedUpdate = CallFixedUpdate;
        
        private static readonly Action<IUpdateLooped> ActionRemoveUpdate = RemoveUpdate;
        private static readonly Action<ILateUpdateLooped> ActionRemoveLateUpdate = RemoveLateUpdate;
        private static readonly Action<IFixedUpdateLooped> ActionRemoveFixedUpdate = RemoveFixedUpdate;
        
        
        /// <summary>
        /// The live lists that the callbacks iterate; they change only inside ProcessAddRemove.
        /// </summary>
        private readonly List<IUpdateLooped> _updateCollection = new List<IUpdateLooped>();
        private readonly List<ILateUpdateLooped> _lateUpdateCollection = new List<ILateUpdateLooped>();
        private readonly List<IFixedUpdateLooped> _fixedUpdateCollection = new List<IFixedUpdateLooped>();

        private readonly List<IUpdateLooped> _toAddUpdate = new List<IUpdateLooped>();
        private readonly List<ILateUpdateLooped> _toAddLateUpdate = new List<ILateUpdateLooped>();
        private readonly List<IFixedUpdateLooped> _toAddFixedUpdate = new List<IFixedUpdateLooped>();
        
        private readonly List<IUpdateLooped> _toRemoveUpdate = new List<IUpdateLooped>();
        private readonly List<ILateUpdateLooped> _toRemoveLateUpdate = new List<ILateUpdateLooped>();
        private readonly List<IFixedUpdateLooped> _toRemoveFixedUpdate = new List<IFixedUpdateLooped>();


        /// <summary>
        /// A request takes effect at the next run of the matching callback, so an object added
        /// during Update is first called in the following frame's Update.
        /// </summary>
        public static void Add(IUpdateLooped looped) => Instance._toAddUpdate.Add(looped);
        public static void Remove(IUpdateLooped looped) => Instance._toRemoveUpdate.Add(looped);
        public static void Add(ILateUpdateLooped looped) => Instance._toAddLateUpdate.Add(looped);
        public static void Remove(ILateUpdateLooped looped) => Instance._toRemoveLateUpdate.Add(looped);
        public static void Add(IFixedUpdateLooped looped) => Instance._toAddFixedUpdate.Add(looped);
        public static void Remove(IFixedUpdateLooped looped) => Instance._toRemoveFixedUpdate.Add(looped);

        private void Update()
        {
            ProcessAddRemove(_updateCollection, _toAddUpdate, _toRemoveUpdate, ActionRemoveUpdate);
            
            ProcessFrame(_updateCollection, ActionCallUpdate);
        }

        private void LateUpdate()
        {
            ProcessAddRemove(_lateUpdateCollection, _toAddLateUpdate, _toRemoveLateUpdate, ActionRemoveLateUpdate);
            
            ProcessFrame(_lateUpdateCollection, ActionCallLateUpdate);
        }

        private void FixedUpdate()
        {
            ProcessAddRemove(_fixedUpdateCollection, _toAddFixedUpdate, _toRemoveFixedUpdate, ActionRemoveFixedUpdate);
            
            // FixedUpdate may run zero or several times per frame, and its queues are applied on
            // each run.
            ProcessFrame(_fixedUpdateCollection, ActionCallFixedUpdate);
        }

        private static void ProcessAddRemove<T>(List<T> collection, List<T> toAdd, List<T> toRemove, Action<T> removeAction)
        {
            // Additions are applied before removals, so an object that is both added and removed
            // before the same callback is never called.
            if (toAdd.Count > 0)
            {
                collection.AddRange(toAdd);
                toAdd.Clear();
            }
	        
            if (toRemove.Count > 0)
            {
                // List.Remove drops only the first match and ignores objects not in the list, so
                // an object added twice needs two removals.
                toRemove.ForEach(removeAction);
                toRemove.Clear();
            }
        }
        
        private static void ProcessFrame<T>(List<T> collection, Action<T> action)
        {
            foreach (var item in collection)
            {
                // Calls follow registration order, which is the order the queued additions were
                // appended.
                ActionsUtil.SafeInvoke(action, item);
            }
        }

        private static void CallUpdate(IUpdateLooped looped) => looped.ProcessUpdate();
        private static void CallLateUpdate(ILateUpdateLooped looped) => looped.ProcessLateUpdate();
        private static void CallFixedUpdate(IFixedUpdateLooped looped) => looped.ProcessFixedUpdate();
        
        private static void RemoveUpdate(IUpdateLooped looped) => Instance._updateCollection.Remove(looped);
        private static void RemoveLateUpdate(ILateUpdateLooped looped) => Instance._lateUpdateCollection.Remove(looped);
        private static void RemoveFixedUpdate(IFixedUpdateLooped looped) => Instance._fixedUpdateCollection.Remove(looped);
    }
}
