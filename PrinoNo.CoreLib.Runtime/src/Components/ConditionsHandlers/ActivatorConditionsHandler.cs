/*
 * Drives a GameObjectsActivator from the container's combined conditions. When they hold, it
 * passes _toActivate; otherwise, if reversing is on, it passes the opposite value. With reversing
 * off, an unmet state leaves the objects as they are.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Activators;

namespace PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers
{
  public sealed class ActivatorConditionsHandler : BaseConditionsHandler
  {
    [SerializeField]
    private bool _toActivate = true;
    [SerializeField]
    private bool _useReversingAlso = true;

    [SerializeField]
    [AutoSet]
    private GameObjectsActivator _gameObjectsActivator;

    protected override void HandleState()
    {
      if (_conditions.AreRespected)
        _gameObjectsActivator.PerformActivateDeactivate(_toActivate);
      else if (_useReversingAlso)
        _gameObjectsActivator.PerformActivateDeactivate(!_toActivate);
    }
  }
}
