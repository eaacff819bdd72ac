/*
 * Base for a component that tests one condition and reports changes. Subclasses supply the test
 * and attach or detach their own sources through the handler hooks. UpdateState re-evaluates the
 * test and raises OnStateChanged only when the result flips.
 */
using System;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace PrinoNo.CoreLib.Runtime.Components.Conditions
{
  public abstract class BaseCondition : AutoSetOnValidateMonoBehaviour
  {
    /// <summary>
    /// Starts false, so a first evaluation that is also false raises no event.
    /// </summary>
    public bool IsRespected {get; private set;}

    public event Action OnStateChanged = delegate { };

    public void AddHandlers() => AddHandlersImpl();
    public void RemoveHandlers() => RemoveHandlersImpl();
    
    public void UpdateState() => UpdateStateImpl();

    protected abstract void AddHandlersImpl();
    protected abstract void RemoveHandlersImpl();

    protected abstract bool IsConditionRespected();

    protected void UpdateStateImpl()
    {
      bool respected = IsConditionRespected();
      if (IsRespected != respected)
      {
        IsRespected = respected;
        OnStateChanged?.Invoke();
      }
    }
  }
}
