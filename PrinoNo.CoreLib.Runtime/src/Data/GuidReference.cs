/*
 * Serializable base that holds an id string, empty until it is assigned.
 */
using System;

namespace PrinoNo.CoreLib.Runtime.Data
{
  [Serializable]
  public abstract class GuidReference
  {
    public string _id = string.Empty;
  }
}
