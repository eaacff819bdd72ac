/*
 * Gathers the _data values of DataHolder<T> components into a new list, in the order Unity returns
 * the components. The source is either the whole scene or a container and its children. The
 * scene-wide search includes inactive objects by default; the container search does not.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Patterns.DataHolder
{
  public static class DataHolderUtil
  {
    public static List<T> GetAll<T>(bool includeInactive = true) where T : new()
    {
      return GetAllFrom(Object.FindObjectsOfType<DataHolder<T>>(includeInactive));
    }

    public static List<T> GetAllFrom<T>(GameObject container, bool includeInactive = false) where T : new()
    {
      return GetAllFrom(container.GetComponentsInChildren<DataHolder<T>>(includeInactive));
    }

    public static List<T> GetAllFrom<T>(IEnumerable<DataHolder<T>> holders) where T : new()
    {
      return holders.Select(h => h._data).ToList();
    }
  }
}
