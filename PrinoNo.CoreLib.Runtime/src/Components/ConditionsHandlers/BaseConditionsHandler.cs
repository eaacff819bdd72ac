/*
 * Subscribes to the sibling ConditionsContainer's OnStateChanged in Awake and unsubscribes in
 * OnDestroy. It also evaluates once in Start, so the initial state is applied without waiting for
 * a change. By default only the respected case reaches HandleConditionsRespected; subclasses
 * override either hook.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers
{
  [RequireComponent(typeof(ConditionsContainer))]
  public abstract class BaseConditionsHandler : AutoSetOnValidateMonoBehaviour
  {
    [SerializeField]
    [AutoSet]
    protected ConditionsContainer
      _conditions;

    protected virtual void Awake()
    {
      _conditions.OnStateChanged += HandleState;
    }

    protected virtual void Start()
    {
      HandleState();
    }

    protected virtual void OnDestroy()
    {
      _conditions.OnStateChanged -= HandleState;
    }

    protected virtual void HandleState()
    {
      if (_conditions.AreRespected)
        HandleConditionsRespected();
    }

    protected virtual void HandleConditionsRespected()
    {
    }
  }
}
