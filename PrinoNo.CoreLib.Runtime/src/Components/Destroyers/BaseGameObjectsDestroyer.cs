/*
 * Holds a list of GameObjects and destroys each entry through Unity's Destroy when a subclass
 * calls DestroyAll.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Components.Destroyers
{
  public abstract class BaseGameObjectsDestroyer : MonoBehaviour
  {
    [SerializeField]
    protected List<GameObject> _gameObjectsToDestroy;

    protected void DestroyAll()
    {
      _gameObjectsToDestroy.ForEach(Destroy);
    }
  }
}
