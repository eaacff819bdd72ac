/*
 * Gives the file URI prefix for the current platform: Windows editor and player get three slashes,
 * and every other platform gets two.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Constants
{
  public static class CoreLibPrefixes
  {
    public static string File => IsWindows ? "file:///" : "file://";

    private static bool IsWindows => Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;
  }
}
