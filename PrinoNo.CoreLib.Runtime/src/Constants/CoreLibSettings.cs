/*
 * Fixes the build kind as a compile-time constant and offers an enum value's lowercase name as
 * text; for example, Prod becomes "prod".
 */
using PrinoNo.CoreLib.Runtime.Enumerations;

namespace PrinoNo.CoreLib.Runtime.Constants
{
  public static class CoreLibSettings
  {
    public const BuildKind BuildKind = Enumerations.BuildKind.Prod;

    public static readonly string BuildKindText = GetAsText(Enumerations.BuildKind.Prod);

    public static string GetAsText(BuildKind buildKind) => buildKind.ToString().ToLower();
  }
}
