/*
 * Checks InputModule's static state. The tests cover stacks of UI modes and spin modes pushed and
 * popped by owner objects, spin blockers, and move and turn speeds from held keys with
 * acceleration and braking. They also cover the one-shot jump and user-action events. The
 * constructor resets the config and settings and subscribes counters to three module events.
 * Dispose undoes all of it, since the module's state lives on between tests.
 */
using System;
using System.Collections.Generic;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Configs;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;
using Xunit;

namespace Game.Tests.Libs
{
    public class InputModuleTests : EngineTest, IDisposable
    {
        private readonly List<GameObject> _owners = new List<GameObject>();
        private int _uiChanges, _jumps, _actionChanges;

        public InputModuleTests()
        {
            ConfigModule.UpdateConfig(new InputConfig());
            InputModule.ChangeIsGamerMode(false);
            InputModule.ChangeRotateSensitivity(0.5f);
            InputModule.ResetMoveSpeed();
            InputModule.OnUIModeChanged += CountUIChange;
            InputModule.OnWantJump += CountJump;
            InputModule.OnUserActionChanged += CountActionChange;
        }

        /// <summary>
        /// Listing IDisposable again on the class maps the interface to this method, so the test
        /// runner calls this cleanup, which ends with the base one.
        /// </summary>
        public new void Dispose()
        {
            // Every owner is popped from both stacks, whether or not it pushed there.
            _owners.ForEach(InputModule.PopFromUIModes);
            _owners.ForEach(InputModule.PopFromSpinModes);
            InputModule.UnregisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);
            InputModule.OnUIModeChanged -= CountUIChange;
            InputModule.OnWantJump -= CountJump;
            InputModule.OnUserActionChanged -= CountActionChange;
            base.Dispose();
        }

        private void CountUIChange() => _uiChanges++;
        private void CountJump() => _jumps++;
        private void CountActionChange() => _actionChanges++;

        private GameObject Owner()
        {
            _owners.Add(new GameObject("owner"));
            return _owners[_owners.Count - 1];
        }

        private GameObject PushUI(UIMode mode)
        {
            var owner = Owner();
            InputModule.PushToUIModes(mode, owner);
            return owner;
        }

        /// <summary>
        /// Times of 0 bring the speed to full in one frame, which the key cases rely on.
        /// </summary>
        private static void Start(float acceleration, float braking)
        {
            InputModule.InitPlatformValues(new InputModule.PlatformSpecificValues { AccelerationTime = acceleration, BrakingTime = braking });
        }

        [Fact]
        public void UIModes_TopOfStackDecidesMode_OwnersLeaveInAnyOrder_ChangeEventOnlyOnRealChange()
        {
            // Middle is not Hud, but it still counts as hud-or-middle and allows user actions.
            // Popups forbid user actions, and the count of 2 shows the second popup raised no
            // change.
            var middle = PushUI(UIMode.Middle);
            Assert.True(InputModule.IsHudOrMiddleUIMode && InputModule.CanUserAction && !InputModule.IsHudUIMode);
            var popup = PushUI(UIMode.Popup);
            var secondPopup = PushUI(UIMode.Popup);
            Assert.Equal(UIMode.Popup, InputModule.UIMode);
            Assert.False(InputModule.IsHudOrMiddleUIMode || InputModule.CanUserAction);
            Assert.Equal(2, _uiChanges);

            // Owners leave out of order: removing the two entries under the second popup keeps
            // Popup on top with no event.
            InputModule.PopFromUIModes(middle);
            InputModule.PopFromUIModes(popup);
            Assert.Equal(UIMode.Popup, InputModule.UIMode);
            Assert.Equal(2, _uiChanges);

            InputModule.PopFromUIModes(secondPopup);
            // The second pop of the same owner does nothing more. With the stack empty the mode
            // reads Hud, which is the third change, and pushing Hud again raises none.
            InputModule.PopFromUIModes(secondPopup);
            Assert.True(InputModule.IsHudUIMode);
            Assert.Equal(3, _uiChanges);

            PushUI(UIMode.Hud);
            Assert.Equal(3, _uiChanges);
        }

        [Fact]
        public void CanSpinCharacter_NeedsASpinModeAndNoBlocker()
        {
            GameObject head = Owner(), none = Owner();
            Assert.False(InputModule.CanSpinCharacter);

            InputModule.PushToSpinModes(SpinMode.Head, head);
            Assert.True(InputModule.CanSpinCharacter);
            // A None spin mode on top disables spinning even though Head lies below it. The Sit
            // blocker stops spinning regardless of mode.
            InputModule.PushToSpinModes(SpinMode.None, none);
            Assert.False(InputModule.CanSpinCharacter);
            InputModule.PopFromSpinModes(none);

            InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);
            Assert.False(InputModule.CanSpinCharacter);
            InputModule.UnregisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);
            Assert.True(InputModule.CanSpinCharacter);

            InputModule.PopFromSpinModes(head);
            Assert.Equal(SpinMode.None, InputModule.SpinMode);
        }

        /// <summary>
        /// Worked cases at full speed: walking is 2 in any single direction. W with D gives 2 / √2
        /// ≈ 1.4142 on each axis, which keeps the length at 2. The right arrow turns at 90, and
        /// both arrows together cancel to 0.
        /// </summary>
        [Theory]
        [InlineData(KeyCode.W, KeyCode.None, 2f, 0f, 0f)]
        [InlineData(KeyCode.DownArrow, KeyCode.None, -2f, 0f, 0f)]
        [InlineData(KeyCode.A, KeyCode.None, 0f, -2f, 0f)]
        [InlineData(KeyCode.W, KeyCode.D, 1.4142f, 1.4142f, 0f)]
        [InlineData(KeyCode.RightArrow, KeyCode.None, 0f, 0f, 90f)]
        [InlineData(KeyCode.LeftArrow, KeyCode.RightArrow, 0f, 0f, 0f)]
        public void HeldKeys_GiveMoveAndTurnSpeeds(KeyCode key, KeyCode otherKey, float forward, float right, float angleSpeed)
        {
            Start(0f, 0f);
            Input.SetKey(key, true);
            Input.SetKey(otherKey, true);
            EngineLoop.Frame();

            Assert.Equal(forward, InputModule.MoveSpeedForward, 3);
            Assert.Equal(right, InputModule.MoveSpeedRight, 3);
            Assert.Equal(angleSpeed, InputModule.AngleSpeed, 3);
        }

        [Fact]
        public void Moving_AcceleratesAndBrakesOverPlatformTimes_ShiftBoostsToRunning()
        {
            Start(0.5f, 0.2f);
            Input.SetKey(KeyCode.W, true);
            // With acceleration time 0.5 s to reach 2, one 0.1 s frame gives 2 × 0.1 / 0.5 = 0.4,
            // and four more frames reach 2.
            EngineLoop.Frame(0.1f);
            Assert.Equal(0.4f, InputModule.MoveSpeedForward, 3);
            EngineLoop.Frames(4, 0.1f);
            Assert.Equal(2f, InputModule.MoveSpeedForward, 3);
            Assert.False(InputModule.IsRunningMoveSpeed);

            // Shift doubles the speed to running 4 at once, with no frame passing.
            Input.SetKey(KeyCode.LeftShift, true);
            Assert.Equal(4f, InputModule.MoveSpeedForward, 3);
            Assert.True(InputModule.IsRunningMoveSpeed);
            Input.SetKey(KeyCode.LeftShift, false);

            // From 2, braking time 0.2 s removes 1 per 0.1 s frame. Pressing S leaves 1, and one
            // frame after release gives 0.
            Input.SetKey(KeyCode.W, false);
            Input.SetKey(KeyCode.S, true);
            EngineLoop.Frame(0.1f);
            Assert.Equal(1f, InputModule.MoveSpeedForward, 3);
            Input.SetKey(KeyCode.S, false);
            EngineLoop.Frame(0.1f);
            Assert.Equal(0f, InputModule.MoveSpeedForward, 3);
        }

        [Fact]
        public void JumpFiresOncePerPress_UserActionKeyLastsOneFrameAndReportsBothChanges()
        {
            Start(0f, 0f);
            // Holding Space for three frames jumps once; a release and a new press jumps again.
            Input.SetKey(KeyCode.Space, true);
            EngineLoop.Frames(3);
            Input.SetKey(KeyCode.Space, false);
            EngineLoop.Frame();
            Input.SetKey(KeyCode.Space, true);
            EngineLoop.Frame();
            Assert.Equal(2, _jumps);

            // E raises the user action for one frame even though the key stays held. Turning on
            // and turning off each count as a change.
            Input.SetKey(KeyCode.E, true);
            EngineLoop.Frame();
            Assert.True(InputModule.IsAnyUserAction);
            Assert.Equal(1, _actionChanges);
            EngineLoop.Frame();
            Assert.False(InputModule.IsUserActionByKey);
            Assert.Equal(2, _actionChanges);
        }
    }
}
