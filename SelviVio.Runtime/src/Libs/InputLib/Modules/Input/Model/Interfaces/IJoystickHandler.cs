/*
 * Receives joystick input as a jump press, a raw angle speed, forward and right movement factors,
 * and a speed-boost toggle.
 */
namespace SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Interfaces {

    public interface IJoystickHandler {
        void HandleJumpPressed();

        void SetAngleSpeedRaw(float moveAngleY);

        void SetMovingForwardFactor(float value);

        void SetMovingRightFactor(float value);

        void SetSpeedBoost(bool value);
    }
}
