/*
 * Two-argument name formats for baked outputs, one per suffix, and the baking mode constants.
 */
namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Constants
{
    public static class BillboardsConstants
    {
        public readonly static string[] BakedNameFormats =
        {
            "{0}_{1}_AL",
            "{0}_{1}_N",
            "{0}_{1}_U",
        };
        
        public const int BaseBakingMode = 0;
        public const int NumBakingModes = 1;
    }
}
