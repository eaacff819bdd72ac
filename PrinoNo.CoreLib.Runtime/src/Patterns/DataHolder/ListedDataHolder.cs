/*
 * A listed component carrying one serialized T, so every instance can be reached through
 * ListedMonoBehaviour's static registry.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Listing;

namespace PrinoNo.CoreLib.Runtime.Patterns.DataHolder
{
  public class ListedDataHolder<T> : ListedMonoBehaviour<ListedDataHolder<T>>
  {
    [SerializeField]
    private T _holderTarget;

    public T HolderTarget { get => _holderTarget; set => _holderTarget = value; }
  }
}
