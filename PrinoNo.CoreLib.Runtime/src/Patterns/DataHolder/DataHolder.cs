/*
 * Component holding one T value, created with T's parameterless constructor. FormerlySerializedAs
 * lets data serialized under _holderTarget load into _data.
 */
using UnityEngine.Serialization;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace PrinoNo.CoreLib.Runtime.Patterns.DataHolder
{
  public class DataHolder<T> : AutoSetOnValidateMonoBehaviour where T : new()
  {
    [FormerlySerializedAs("_holderTarget")]
    public T _data = new T();
  }
}
