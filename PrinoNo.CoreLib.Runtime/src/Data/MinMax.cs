/*
 * Serializable pair of float bounds, set together through the constructor.
 */
using System;

namespace PrinoNo.CoreLib.Runtime.Data
{
  [Serializable]
  public struct MinMax
  {
    public float _min;
    public float _max;

    public MinMax(float min, float max)
    {
      _min = min;
      _max = max;
    }
  }
}
