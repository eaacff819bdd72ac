using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Helpers
{
  /// <summary>
  /// Queues actions from any thread and runs them on the main thread in Update.
  /// </summary>
  public sealed class ThreadHelper : MonoSingleton<ThreadHelper>
  {
    private readonly Queue<Action> _actions = new Queue<Action>();

    public static void CreateInstanceIfNotYet()
    {
      // Reading Instance creates the singleton, and the call also keeps it across scene loads.
      DontDestroyOnLoad(Instance);
    }

    /// <summary>
    /// Queue&lt;T&gt; has no locking of its own, so every access to it takes its lock.
    /// </summary>
    public static void ExecuteOnMain(Action action)
    {
      lock (Instance._actions)
        Instance._actions.Enqueue(action);
    }

    private void Update()
    {
      // Actions queued while draining run in the same frame. Each runs outside the lock, so a
      // worker thread waits only for the dequeue, not for the action.
      while (true)
      {
        Action action;
        lock (_actions)
        {
          if (_actions.Count == 0)
            return;
          action = _actions.Dequeue();
        }
        ActionsUtil.SafeInvoke(action);
      }
    }
  }
}
