/*
 * Raises OnConditionsRespected each time the base handler finds the conditions respected,
 * including the first check in Start.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers
{
  public sealed class DispatchConditionsHandler : BaseConditionsHandler
  {
    public event Action OnConditionsRespected = delegate { };

    protected override void HandleConditionsRespected()
    {
      OnConditionsRespected();
    }
  }
}
