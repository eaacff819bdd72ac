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
    /// Queue&lt;T&gt; has no locking of its own.
    /// </summary>
    public static void ExecuteOnMain(Action action)
    {
      Instance._actions.Enqueue(action);
    }

    private void Update()
    {
      // Actions queued while draining run in the same frame.
      while (_actions.Count > 0)
        ActionsUtil.SafeInvoke(_actions.Dequeue());
    }
  }
}
