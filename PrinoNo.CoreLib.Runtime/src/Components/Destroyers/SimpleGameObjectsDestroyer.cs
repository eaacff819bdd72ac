/*
 * Destroys the listed objects as soon as the component is enabled, each time it is enabled.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Components.Destroyers
{
  [AddComponentMenu("PrinoNo/SimpleGameObjectsDestroyer")]
  public class SimpleGameObjectsDestroyer : BaseGameObjectsDestroyer
  {
    private void OnEnable()
    {
      DestroyAll();
    }
  }
}
