/*
 * Bridges name-addressed message callbacks to C# delegates. Get takes a helper from PoolPrefabs,
 * stores the success and fail actions, and gives the helper's GameObject a name made unique by its
 * instance ID. A message sent to that object name using NameSuccess or NameFail reaches the
 * private method of the same name. That method invokes the stored action with the message string
 * and, when _toRelease is set, returns the helper to the pool.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Helpers
{
  public class SendMessageHelper : MonoBehaviour
  {
    public const string NameSuccess = "SuccessCallback";
    public const string NameFail = "FailCallback";
    private const string FormatName = "SendMessageHelper_{0}";

    private Action<string> _onSuccess;
    private Action<string> _onFail;
    private bool _toRelease;

    public string NameObject { get; private set; }

    public static SendMessageHelper Get(Action<string> onSuccess, Action<string> onFail, bool toRelease = true)
    {
      var HelperObject = PoolPrefabs.Get<SendMessageHelper>(null, false);
      HelperObject._onSuccess = onSuccess;
      HelperObject._onFail = onFail;
      HelperObject._toRelease = toRelease;
      HelperObject.EnsureName();

      return HelperObject;
    }

    private void SuccessCallback(string message)
    {
      ActionsUtil.SafeInvoke(_onSuccess, message);
      ReleaseIfNeed();
    }

    private void FailCallback(string message)
    {
      ActionsUtil.SafeInvoke(_onFail, message);
      ReleaseIfNeed();
    }

    private void EnsureName()
    {
      // A reused pooled instance keeps the name it was given earlier, so each object is named only
      // once.
      if (string.IsNullOrEmpty(NameObject))
      {
        NameObject = string.Format(FormatName, gameObject.GetInstanceID());
        gameObject.name = NameObject;
      }
    }

    private void ReleaseIfNeed()
    {
      if (_toRelease)
        PoolPrefabs.Release(this);
    }
  }
}
