/*
 * Toggles two behaviour lists in opposite directions through the SetState extension.
 * EnableDisable(true) enables the first list and disables the second, and false does the reverse.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Enablers
{
  public abstract class BaseComponentsEnabler : MonoBehaviour
  {
    [SerializeField]
    protected List<Behaviour> _behavioursToEnable;
    [SerializeField]
    protected List<Behaviour> _behavioursToDisable;

    protected void EnableDisable(bool toEnable)
    {
      _behavioursToEnable.SetState(toEnable);
      _behavioursToDisable.SetState(!toEnable);
    }
  }
}
