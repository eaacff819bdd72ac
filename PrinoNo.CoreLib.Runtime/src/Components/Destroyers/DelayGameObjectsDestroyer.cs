/*
 * Each time the component is enabled, schedules DestroyAll after _delay seconds through
 * CoroutinesUtil, with this component passed as the host.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Destroyers
{
  [AddComponentMenu("PrinoNo/DelayGameObjectsDestroyer")]
  public class DelayGameObjectsDestroyer : BaseGameObjectsDestroyer
  {
    [SerializeField]
    private float _delay;

    private void OnEnable()
    {
      CoroutinesUtil.CallAfter(_delay, this, DestroyAll);
    }
  }
}
