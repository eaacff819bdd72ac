/*
 * When the conditions hold, moves the active object in the list one step forward, or back with
 * _useReverse, wrapping at both ends; with no active object nothing changes.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers
{
  public sealed class SwitcherConditionsHandler : BaseConditionsHandler
  {
    [SerializeField]
    private List<GameObject> _gameObjects;
    [SerializeField]
    private bool             _useReverse;

    protected override void HandleConditionsRespected()
    {
      int activeIndex = _gameObjects.FindIndex(g => g.activeSelf);
      if (activeIndex >= 0)
      {
        int count = _gameObjects.Count;
        // Wrapping example: with 3 objects and index 0 active, prev is 2 and next is 1; with index
        // 2 active, next is 0.
        int prev  = activeIndex > 0 ? activeIndex - 1 : count - 1; 
        int next  = activeIndex < count - 1 ? activeIndex + 1 : 0;

        _gameObjects[activeIndex].SetActive(false);
        _gameObjects[_useReverse ? prev : next].SetActive(true);
      }
    }
  }
}
