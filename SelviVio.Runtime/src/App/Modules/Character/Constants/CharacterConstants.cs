/*
 * Character timing and speed constants; speeds rise from 1 for walking, to 4 as minimum running,
 * to 8 as usual running.
 */
namespace SelviVio.Runtime.App.Modules.Character.Constants
{
    public static class CharacterConstants
    {
        public const float JumpTime = 1.1f;
        public const float FakeMovingMaxDuration = 5f;
        public const float FakeRotationDuration = 0.3f;
        public const float FakeRotationsDuration = 0.6f;
        public const float MinWalkingSpeed = 1.0f;
        public const float MinRunningSpeed = 4.0f;
        public const float UsualRunningSpeed = 8.0f;
    }
}
