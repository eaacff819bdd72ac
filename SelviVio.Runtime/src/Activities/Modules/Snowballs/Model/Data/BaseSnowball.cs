/*
 * Holds the scene references a snowball needs on both the simulation side and the network side:
 * its transform, its main object and its hit-effect object. Hide switches both objects off.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Model.Data
{
  
[Serializable]
public abstract class BaseSnowball
{
    [SerializeField]
    protected Transform _transform;
    [SerializeField]
    protected GameObject _gameObject;
    [SerializeField] 
    protected GameObject _gameObjectHitEffect;
    
    
    public void Hide()
    {
      _gameObject.EnsureState(false);
      _gameObjectHitEffect.EnsureState(false);
    }
}
}
