/*
 * Shared constants: half-unit 2D and 3D vectors, an anti-aliasing sample count, and a name prefix
 * ending in a slash.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Constants
{
  public static class CoreLibValues
  {
    public static readonly Vector2 Half2 = Vector2.one * 0.5f;
    public static readonly Vector3 Half3 = Vector3.one * 0.5f;

    public const int  AntiAliasing = 4;

    public const string PrinoNoPrefix = "PrinoNo/";
  }
}
