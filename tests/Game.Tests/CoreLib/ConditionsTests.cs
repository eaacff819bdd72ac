/*
 * Tests ConditionsContainer and ConditionGameObjectsActivator using FlagCondition, a condition
 * whose result is a settable flag. Containers are built on inactive objects and start evaluating
 * when activated. Change sets the flag and calls UpdateState, so the container learns of the
 * change at once. Attached shows whether the base class currently has its handlers hooked.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreLib
{
    public class ConditionsTests : EngineTest
    {
        private class FlagCondition : BaseCondition
        {
            public bool Flag;
            public bool Attached;

            public void Change(bool flag)
            {
                Flag = flag;
                UpdateState();
            }

            /// <summary>
            /// These overrides only record whether the handlers are attached.
            /// </summary>
            protected override void AddHandlersImpl() => Attached = true;
            protected override void RemoveHandlersImpl() => Attached = false;
            protected override bool IsConditionRespected() => Flag;
        }

        private static ConditionsContainer NewContainer(GameObject go, int mode, params bool[] flags)
        {
            foreach (var flag in flags) go.AddComponent<FlagCondition>().Flag = flag;
            return go.AddComponent<ConditionsContainer>().Set("_mode", mode);
        }

        /// <summary>
        /// Mode 0 needs all conditions and mode 1 needs any. Mode 2 holds with both false and fails
        /// with one true. Mode 3 holds with one true and fails with both true.
        /// </summary>
        [Theory]
        [InlineData(0, true, true, true)]
        [InlineData(0, true, false, false)]
        [InlineData(1, true, false, true)]
        [InlineData(1, false, false, false)]
        [InlineData(2, false, false, true)]
        [InlineData(2, true, false, false)]
        [InlineData(3, true, false, true)]
        [InlineData(3, true, true, false)]
        public void Container_CombinesItsConditionsByMode(int mode, bool first, bool second, bool expected)
        {
            var go = NewObject("Conditions", null, false);
            var container = NewContainer(go, mode, first, second);

            go.SetActive(true);

            Assert.Equal(expected, container.AreRespected);
        }

        [Fact]
        public void ConditionActivator_FollowsTheContainerFromStart()
        {
            var go = NewObject("Conditions", null, false);
            var shown = NewObject("Shown");
            var hidden = NewObject("Hidden", null, false);
            var container = NewContainer(go, 0, false);
            go.AddComponent<ConditionGameObjectsActivator>()
                .Set("_conditionsContainer", container)
                .Set("_gameObjectsToActivate", new List<GameObject> { shown })
                .Set("_gameObjectsToDeactivate", new List<GameObject> { hidden });

            go.SetActive(true);
            EngineLoop.Frame();
            // While the container is false, the lists apply in reverse: the object to show is
            // turned off and the object to hide is turned on.
            Assert.False(shown.activeSelf);
            Assert.True(hidden.activeSelf);

            // A flag change takes effect at once, with no frame in between.
            go.GetComponent<FlagCondition>().Change(true);
            Assert.True(shown.activeSelf);
            Assert.False(hidden.activeSelf);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DisabledContainer_TracksChangesOnlyWhenAskedTo(bool checkWhenInactive)
        {
            var go = NewObject("Conditions", null, false);
            var container = NewContainer(go, 0, false).Set("_toCheckWhenInactive", checkWhenInactive);
            var condition = go.GetComponent<FlagCondition>();
            go.SetActive(true);

            go.SetActive(false);
            condition.Change(true);
            // While the object is inactive, handlers stay attached and the container follows the
            // flag only when _toCheckWhenInactive is set; otherwise AreRespected stays false.
            Assert.Equal(checkWhenInactive, condition.Attached);
            Assert.Equal(checkWhenInactive, container.AreRespected);

            // Reactivation attaches the handlers again and picks up the flag that was set in the
            // meantime.
            go.SetActive(true);
            Assert.True(condition.Attached);
            Assert.True(container.AreRespected);
        }
    }
}
