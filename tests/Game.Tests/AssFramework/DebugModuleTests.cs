/*
 * Tests debug shortcuts and debug view visibility using simulated key input and frames.
 * RunShortcut sets the debug level, holds the "before" keys through one frame, registers a Ctrl+S
 * action with a minimum level, presses the remaining keys and runs two frames. It then returns how
 * often the action ran. The view test registers one normal list and one special list and checks
 * which objects are active as the two flags change.
 */
using System.Collections.Generic;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug.Model.Enumerations;
using UnityEngine;
using Xunit;

namespace Game.Tests.AssFramework
{
    public class DebugModuleTests : EngineTest
    {
        private static int RunShortcut(DebugLevel level, DebugLevel minimum, KeyCode[] heldBefore, KeyCode[] pressedNow)
        {
            DebugModule.SetDebugLevel(level);
            foreach (var key in heldBefore) Input.SetKey(key, true);
            // This frame makes the held keys count as already down rather than just pressed.
            EngineLoop.Frame();

            int calls = 0;
            DebugModule.AddShortcutAction(() => calls++, minimum, KeyCode.LeftControl, KeyCode.S);
            foreach (var key in pressedNow) Input.SetKey(key, true);
            // The second frame checks that keys which stay held do not fire the action again.
            EngineLoop.Frames(2);
            return calls;
        }

        /// <summary>
        /// Cases: pressing S while Ctrl is held fires; pressing both keys in the same frame fires;
        /// S alone lacks Ctrl; and keys already held before registration include no new press.
        /// </summary>
        [Theory]
        [InlineData(new[] { KeyCode.LeftControl }, new[] { KeyCode.S }, 1)]
        [InlineData(new KeyCode[0], new[] { KeyCode.LeftControl, KeyCode.S }, 1)]
        [InlineData(new KeyCode[0], new[] { KeyCode.S }, 0)]
        [InlineData(new[] { KeyCode.LeftControl, KeyCode.S }, new KeyCode[0], 0)]
        public void Shortcut_FiresOnceOnlyWhenAllKeysAreDownAndOneWasJustPressed(KeyCode[] heldBefore, KeyCode[] pressedNow, int expected)
        {
            Assert.Equal(expected, RunShortcut(DebugLevel.High, DebugLevel.Medium, heldBefore, pressedNow));
        }

        /// <summary>
        /// Medium meets a Medium minimum, so the shortcut is added; Low falls short, so it is never
        /// added and never fires.
        /// </summary>
        [Theory]
        [InlineData(DebugLevel.Medium, DebugLevel.Medium, 1)]
        [InlineData(DebugLevel.Low, DebugLevel.Medium, 0)]
        public void Shortcut_IsAddedOnlyWhenTheDebugLevelReachesItsMinimum(DebugLevel level, DebugLevel minimum, int expected)
        {
            Assert.Equal(expected, RunShortcut(level, minimum, new[] { KeyCode.LeftControl }, new[] { KeyCode.S }));
        }

        [Fact]
        public void SpecialViews_ShowOnlyWhenDebugViewsAndSpecialDebugAreBothOn()
        {
            var views = new List<GameObject> { NewObject("View", null, false) };
            var special = new List<GameObject> { NewObject("Special", null, false) };
            DebugModule.RegisterDebugViews(views, false);
            DebugModule.RegisterDebugViews(special, true);
            try
            {
                // Both flags start off so that the first toggle has a known result.
                DebugModule.UpdateDebugViewsState(false);
                DebugModule.SetSpecialDebug(false);
                DebugModule.ToggleDebugViews();
                Assert.True(views[0].activeSelf);
                // Toggling turns on the normal views, but the special list also needs the special
                // flag.
                Assert.False(special[0].activeSelf);

                DebugModule.SetSpecialDebug(true);
                // Turning the special flag on while views are shown activates the special list at
                // once.
                Assert.True(special[0].activeSelf);

                DebugModule.ToggleDebugViews();
                Assert.False(views[0].activeSelf);
                // With views toggled off, the special list hides even though its flag is still on.
                Assert.False(special[0].activeSelf);
            }
            finally
            {
                // Registrations and the special flag are static, so they are undone even if an
                // assertion fails.
                DebugModule.UnregisterDebugViews(views, false);
                DebugModule.UnregisterDebugViews(special, true);
                DebugModule.SetSpecialDebug(false);
            }
        }
    }
}
