/*
 * Snowball tuning constants. As const values they are copied into each using assembly at compile
 * time, so a change needs those assemblies rebuilt.
 */
namespace SelviVio.Runtime.Activities.Modules.Snowballs.Constants
{
    public static class SnowballValues
    {
        public const float SnowInHandTime = 1.0f;
        public const float MinTimeToThrow = 1.3f;
        public const float MaxTimeToThrow = 1.5f;
        public const float RechargedTime = 2.5f;
        public const float HitDuration = 2.0f;
        public const float ForwardFactor = 8.0f;
        public const float UpFactor = 4.3f;
        public const float Gravity = 9f;
    }
}
