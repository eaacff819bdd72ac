/*
 * Shared default V2S array; scoreboard settings fall back to its first element.
 */
namespace SelviVio.Runtime.Core.Constants
{
    public static class ActivitiesConstants
    {
        public static readonly short[] DefaultV2S = { 17 };
    }
}
