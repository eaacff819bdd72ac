/*
 * Tests the UI helper components under the engine test harness, with each helper switching the
 * same two objects, one on and one off. Helpers are built on inactive objects, given their lists,
 * then activated. Pointer events go straight to the helpers through the event-system handler
 * interfaces. Hover timing moves forward through EngineLoop.RunFor.
 */
using System.Collections.Generic;
using Game.Tests.CoreLib;
using PrinoNo.UILib.Runtime.Components.Helpers;
using PrinoNo.UILib.Runtime.Components.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.UILib
{
    public class HelpersTests : EngineTest
    {
        /// <summary>
        /// One event with no event system behind it, shared by every call that ignores position.
        /// </summary>
        private static readonly PointerEventData Pointer = new PointerEventData(null);

        private readonly GameObject _shown;
        private readonly GameObject _hidden;

        public HelpersTests()
        {
            // The objects are made in the opposite states to what AssertActivated(false) expects,
            // so the first check in each test shows that enabling a helper applies its off state.
            _shown = NewObject("Shown");
            _hidden = NewObject("Hidden", null, false);
        }

        private T NewActivator<T>(string name = "Helper") where T : MonoBehaviour
        {
            // The object starts inactive so both lists are set before activation runs the
            // component's enable callbacks.
            var go = NewObject(name, null, false);
            var helper = go.AddComponent<T>()
                .Set("_gameObjectsToActivate", new List<GameObject> { _shown })
                .Set("_gameObjectsToDeactivate", new List<GameObject> { _hidden });
            go.SetActive(true);
            return helper;
        }

        /// <summary>
        /// True means _shown is active and _hidden is inactive; false means the reverse.
        /// </summary>
        private void AssertActivated(bool activated)
        {
            Assert.Equal(activated, _shown.activeSelf);
            Assert.Equal(!activated, _hidden.activeSelf);
        }

        [Fact]
        public void ToggleHelper_FollowsTheToggleWhileEnabled()
        {
            var helper = NewActivator<ToggleHelper>();
            var toggle = helper.GetComponent<Toggle>();
            AssertActivated(false);

            toggle.isOn = true;
            AssertActivated(true);

            // Once the helper is disabled it stops following the toggle, so the earlier active
            // state stays.
            helper.enabled = false;
            toggle.isOn = false;
            AssertActivated(true);
        }

        [Fact]
        public void PressingHelper_ShowsWhilePressed_AndNotifiesOnlyOnChanges()
        {
            var helper = NewActivator<PressingHelper>();
            int changes = 0;
            helper.OnStateChanged += () => changes++;
            AssertActivated(false);

            ((IPointerDownHandler)helper).OnPointerDown(Pointer);
            ((IPointerDownHandler)helper).OnPointerDown(Pointer);
            // A second press while already pressed raises no extra notification.
            Assert.True(helper.IsPressing);
            AssertActivated(true);

            ((IPointerExitHandler)helper).OnPointerExit(Pointer);
            Assert.False(helper.IsPressing);
            // One change comes from the first press and one from the exit.
            Assert.Equal(2, changes);

            // The state is applied to the objects without raising OnStateChanged, so the count
            // stays at 2.
            helper.SetStateWithoutNotify(true);
            AssertActivated(true);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void HoverHelper_HidesAfterTheDelayUnlessEnteredAgain()
        {
            var helper = (IPointerEnterHandler)NewActivator<HoverHelper>();
            helper.OnPointerEnter(Pointer);
            ((IPointerExitHandler)helper).OnPointerExit(Pointer);

            // Entering again 1.5 seconds after the exit cancels the pending hide, so the objects
            // are still shown 2.5 seconds after that first exit.
            EngineLoop.RunFor(1.5f);
            helper.OnPointerEnter(Pointer);
            EngineLoop.RunFor(1f);
            AssertActivated(true);

            ((IPointerExitHandler)helper).OnPointerExit(Pointer);
            EngineLoop.RunFor(2.1f);
            AssertActivated(false);
        }

        [Fact]
        public void HoverHelper_IsHiddenWhenAnotherOneIsEntered()
        {
            var helper = NewActivator<HoverHelper>();
            // The second helper has empty lists, so any change in _shown and _hidden comes from
            // the first helper.
            var other = NewObject("Other", null, false).AddComponent<HoverHelper>()
                .Set("_gameObjectsToActivate", new List<GameObject>())
                .Set("_gameObjectsToDeactivate", new List<GameObject>());
            other.gameObject.SetActive(true);
            ((IPointerEnterHandler)helper).OnPointerEnter(Pointer);

            ((IPointerEnterHandler)other).OnPointerEnter(Pointer);

            AssertActivated(false);
        }

        /// <summary>
        /// Offsets are fractions of the screen. Only the right-and-up drag of 0.3 on both axes
        /// passes. A larger x with a y of 0.2 fails, and so does a leftward x.
        /// </summary>
        [Theory]
        [InlineData(0.3f, 0.3f, true)]
        [InlineData(0.5f, 0.2f, false)]
        [InlineData(-0.4f, 0.4f, false)]
        public void DragSecretGate_PassesOnlyForADragBeyondTheTargetInItsDirection(float x, float y, bool passed)
        {
            var gate = NewObject("Gate").AddComponent<DragSecretGate>();
            bool result = false;
            gate.OnSuccessfullyPassed += () => result = true;
            var start = new Vector2(500, 300);

            ((IPointerDownHandler)gate).OnPointerDown(new PointerEventData(null) { position = start });
            // On a 1920×1080 screen, (0.3, 0.3) moves the pointer by (576, 324) pixels.
            var end = start + new Vector2(x * Screen.width, y * Screen.height);
            ((IPointerUpHandler)gate).OnPointerUp(new PointerEventData(null) { position = end });

            Assert.Equal(passed, result);
        }

        [Fact]
        public void RawImageFitter_SetsTheAspectRatioFromTheTexture()
        {
            var go = NewObject("Fitter");
            // The RawImage sits on a child object, and the test later reads it with
            // GetComponentInChildren.
            NewObject("Image", go.transform).AddComponent<RawImage>();
            var fitter = go.AddComponent<RawImageFitter>();
            var texture = new Texture2D(1920, 1080);

            fitter.SetTexture(texture);
            // 1920/1080 is about 1.7778, compared to 4 decimal places.
            Assert.Equal(1920f / 1080f, go.GetComponent<AspectRatioFitter>().aspectRatio, 4);
            Assert.Same(texture, go.GetComponentInChildren<RawImage>().texture);

            fitter.SetTexture(null);
            // A null texture sets the ratio back to 1.
            Assert.Equal(1f, go.GetComponent<AspectRatioFitter>().aspectRatio);
        }
    }
}
