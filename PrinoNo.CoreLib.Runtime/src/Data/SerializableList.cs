/*
 * Wraps a List<T> in a serializable class, starting empty.
 */
using System;
using System.Collections.Generic;

namespace PrinoNo.CoreLib.Runtime.Data
{
  [Serializable]
  public class SerializableList<T>
  {
    public List<T> _list = new List<T>();
  }
}
