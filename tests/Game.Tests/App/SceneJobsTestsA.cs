/*
 * Drives the app like a user through the shared driver helpers: each test boots or enters a scene,
 * clicks objects by path, presses keys and lets time pass. It then checks on-screen texts, the
 * local character's state or the engine's quit flag, and each test starts from its own Boot or
 * Enter call.
 */
using System.Linq;
using SelviVio.Runtime.App.Constants;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Actions;
using SelviVio.Runtime.App.Screens.Launching.Events.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.App
{
    public class SceneJobsTestsA : EngineTest
    {
        [Fact]
        public void Language_ThePickedOne_IsTheLanguageOfTheTextsThatFollow()
        {
            Boot();
            // Picks the item at index 1 of the language dropdown before leaving the screen; the
            // texts asserted below are expected in that language, not in English.
            Start.Program.Select(Start.Program.Find("SelectLanguageScreen/dropdownLanguage"), 1);
            Click("SelectLanguageScreen/buttonNext");
            Click("WelcomeScreen/buttonAsGuest");

            Assert.Equal("Назад", Text("EventsScreen/textBack"));
            // Event names are sorted before comparing, so the check does not depend on the order
            // in which FindObjectsOfType returns the items.
            Assert.Equal(new[] { "Демо", "День відкритих дверей" },
                Object.FindObjectsOfType<EventItem>().Select(e => e.transform.Find("textName").GetComponent<TMP_Text>().text).OrderBy(n => n));
        }

        [Fact]
        public void Toggles_SayWhatTheyTick()
        {
            EnterBadge();
            Assert.Equal("I accept the privacy policy", Text("BadgeScreen/togglePolicy/Label"));
        }

        [Fact]
        public void Quit_TheExitButton_AsksFirst_ThenLeavesTheEvent()
        {
            EnterGame();
            Click("QuitSubview/buttonQuit");
            Assert.Equal("Leave the event?", Text("confirmPopup/textContent"));

            Click("confirmPopup/buttonYes");
            Assert.Equal("Quitting...", Text("loadingPopup/textContent"));
            // Time must pass before the flag is read, since leaving goes through the loading popup
            // first.
            Wait(2);
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void Actions_ReactionsByTheirBarOrKeys_AndGesturesByTheMenuOrKeys_Play()
        {
            EnterGame();
            var character = CharacterModule.GetMyLocalCharacter();
            // Reads the avatar animator's player-state value as an int, so it compares directly
            // with the CharacterState values cast below.
            int State() => character.GetComponentInChildren<AvatarVisualizer>().GetAnimatorValue(AnimatorId.PlayerStateId);
            bool Playing(string gesture) => character.transform.Find(gesture).gameObject.activeSelf;

            // The reactions bar starts hidden; after R, a bar button and the 6 key each set a
            // reaction state, and toggleReactions hides the bar again.
            Assert.False(IsShown("ActionsHudSubview/reactions"));
            Press(KeyCode.R);
            Click("ActionsHudSubview/reactions/buttonDancingB");
            Assert.Equal((int)CharacterState.DancingB, State());
            Press(KeyCode.Alpha6);
            Assert.Equal((int)CharacterState.HandUp, State());
            Click("ActionsHudSubview/toggleReactions");
            Assert.False(IsShown("ActionsHudSubview/reactions"));

            Click("ActionsHudSubview/buttonActions");
            Click("actionsMiddleSubview/buttonApplause");
            Assert.Null(Object.FindObjectOfType<ActionsMiddleSubview>());
            Press(KeyCode.Alpha9);
            // After the 9 key, the Applause and Wave objects are active at once; six seconds later
            // neither is, so the gestures end on their own.
            Assert.True(Playing("Applause") && Playing("Wave"));
            Wait(6);
            Assert.False(Playing("Applause") || Playing("Wave"));
        }
    }
}
