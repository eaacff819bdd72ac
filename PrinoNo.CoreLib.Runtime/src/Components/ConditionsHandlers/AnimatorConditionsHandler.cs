/*
 * Writes one Animator parameter from the combined condition state. Respected picks the primary
 * value set and unmet picks the conversely set. _parameterType chooses which typed field is used,
 * and _id is the parameter identifier kept hidden in the inspector.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers
{
  [RequireComponent(typeof(ConditionsContainer))]
  public sealed class AnimatorConditionsHandler : BaseConditionsHandler
  {
    [SerializeField]
    private Animator                     _animator;
    [SerializeField]
    private AnimatorControllerParameterType _parameterType;
    [SerializeField]
    [HideInInspector]
    private int                          _id;
    [SerializeField]
    private bool                         _useConverselyValues = true;
    [SerializeField]
    private bool                         _boolValue;
    [SerializeField]
    private float                        _floatValue;
    [SerializeField]
    private int                          _intValue;
    [SerializeField]
    private bool                         _boolConverselyValue;
    [SerializeField]
    private float                        _floatConverselyValue;
    [SerializeField]
    private int                          _intConverselyValue;

    protected override void HandleState()
    {
      bool respected = _conditions.AreRespected;
      // With conversely values off, an unmet state leaves the parameter untouched instead of
      // writing any value.
      if (!respected && !_useConverselyValues)
        return;

      switch (_parameterType)
      {
        case AnimatorControllerParameterType.Float:
          _animator.SetFloat(_id, respected ? _floatValue : _floatConverselyValue);
          break;
        case AnimatorControllerParameterType.Int:
          _animator.SetInteger(_id, respected ? _intValue : _intConverselyValue);
          break;
        case AnimatorControllerParameterType.Bool:
          _animator.SetBool(_id, respected ? _boolValue : _boolConverselyValue);
          break;
        // A trigger holds no value, so the chosen bool decides between firing it and clearing it;
        // for example, respected with _boolValue false resets the trigger.
        case AnimatorControllerParameterType.Trigger:
          if (respected ? _boolValue : _boolConverselyValue)
            _animator.SetTrigger(_id);
          else
            _animator.ResetTrigger(_id);
          break;
        // Only the four animator parameter kinds have a setter here; anything else throws.
        default: throw new ArgumentOutOfRangeException();
      }
    }
  }
}
