/*
 * Exercises TriggeringSystem with a main camera at (0, 1, -10) and a character Transform tracked
 * by NavigationModule. NewTrigger builds an inactive object with a cube zone centred at x and lets
 * the test adjust its data. It then hooks a state handler that logs "name on" or "name off" from
 * LastState, and activates the object last. WalkTo moves the character and runs frames. Conditions
 * built on triggers are read through ConditionsContainer.AreRespected.
 */
using System;
using System.Collections.Generic;
using Game.Tests.CoreLib;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Systems.Triggering;
using SelviVio.Runtime.Core.Systems.Triggering.Components;
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Runtime.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Configs;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public class TriggeringTests : EngineTest
    {
        private readonly List<string> _log = new List<string>();
        private readonly Transform _character;
        private readonly Camera _camera;

        public TriggeringTests()
        {
            NewObject("Systems").AddComponent<TriggeringSystem>();
            var cameraObject = NewObject("Camera", null, false);
            cameraObject.transform.position = new Vector3(0f, 1f, -10f);
            _camera = cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<CameraHolder>()._data = new CameraData { _cameraKind = CameraKind.Main, _camera = _camera, _transform = cameraObject.transform };
            cameraObject.SetActive(true);
            _character = NewObject("Character").transform;
            NavigationModule.StartTracking(_character);
        }

        private TriggerHolder NewTrigger(string name, TriggerKind kind, float x, float size = 6f, Action<TriggerData> setup = null)
        {
            var go = NewObject(name, null, false);
            go.transform.position = new Vector3(x, 0f, 0f);
            var holder = go.AddComponent<TriggerHolder>();
            var data = holder._data;
            data._kind = kind;
            data._detectMode = TriggerDetectMode.CharacterPosition;
            data._useZoneConstraint = true;
            data._zone = new ZoneData { _transform = go.transform, _parts = new List<PartData> { new PartData { _size = Vector3.one * size } } };
            // setup runs before activation, so its changes are in place when the trigger starts.
            setup?.Invoke(data);
            TriggeringSystem.AddStateHandler(data, () => _log.Add($"{name} {(data.LastState ? "on" : "off")}"));
            go.SetActive(true);
            return holder;
        }

        private static ConditionsContainer NewConditions(Func<GameObject, BaseCondition> addCondition)
        {
            var go = NewObject("Conditions", null, false);
            addCondition(go);
            var container = go.AddComponent<ConditionsContainer>();
            go.SetActive(true);
            return container;
        }

        private void WalkTo(float x, float z = 0f, int frames = 1)
        {
            _character.position = new Vector3(x, 0f, z);
            EngineLoop.Frames(frames);
        }

        [Fact]
        public void OneAtOnce_NearestZoneIsOn_ProcessedEachFrame()
        {
            var a = NewTrigger("a", TriggerKind.OneAtOnce, 0f)._data;
            NewTrigger("b", TriggerKind.OneAtOnce, 2f);
            var processed = 0;
            TriggeringSystem.AddProcessHandler(a, () => processed++);

            // Zone a spans -3 to 3 and zone b spans -1 to 5. At -0.5 the nearer zone a is on and
            // is processed in each of the 3 frames. At 1.6, b is nearer (0.4 against 1.6), so a
            // goes off and b comes on. processed stays 3 because a is processed only while it is
            // on.
            WalkTo(-0.5f, frames: 3);
            WalkTo(1.6f);
            WalkTo(10f);

            Assert.Equal(new[] { "a on", "a off", "b on", "b off" }, _log);
            Assert.Equal(3, processed);
        }

        [Fact]
        public void ManyAtOnce_AllZonesOn_OnlyTheLeftOneTurnsOff()
        {
            var a = NewTrigger("a", TriggerKind.ManyAtOnce, 0f);
            var b = NewTrigger("b", TriggerKind.ManyAtOnce, 2f);
            var any = NewConditions(go => go.AddComponent<AnyTriggerCondition>().Set("_holders", new[] { a, b }));

            // ManyAtOnce lets both triggers be on together. At x = 4 only a (-3 to 3) goes off, so
            // the any-condition still holds. At 10 both are off and it fails.
            WalkTo(1f);
            Assert.True(a._data.LastState && b._data.LastState && any.AreRespected);
            WalkTo(4f);
            Assert.True(any.AreRespected);
            WalkTo(10f);

            Assert.Equal(new[] { "a on", "b on", "a off", "b off" }, _log);
            Assert.False(any.AreRespected);
        }

        [Theory]
        [InlineData(true, 0f, 0f, 0f, 180f, 180f, true)]
        [InlineData(true, 5f, 0f, 0f, 180f, 180f, false)]
        [InlineData(false, 5f, 0f, 0f, 180f, 180f, true)]
        [InlineData(false, 0f, -5f, 0f, 45f, 180f, false)]
        [InlineData(false, 0f, -5f, 180f, 180f, 45f, true)]
        [InlineData(false, 0f, -5f, 0f, 180f, 45f, false)]
        public void ZoneAndAngleLimits_DecideDetection(bool useZone, float x, float z, float yaw,
            float maxAngleToCharacter, float maxViewAngle, bool expected)
        {
            // The zone is a cube 2 wide at the origin. With the zone constraint on, x = 5 is
            // outside; with it off, distance stops mattering. At z = -5 the character is behind a
            // trigger facing +z, so the 45 degree limit to the character fails. With a 45 degree
            // view limit, only the trigger turned 180 degrees, facing the camera at z = -10,
            // passes.
            var data = NewTrigger("t", TriggerKind.OneAtOnce, 0f, 2f, d =>
            {
                d._useZoneConstraint = useZone;
                d._maxAngleToCharacter = maxAngleToCharacter;
                d._maxViewAngle = maxViewAngle;
                d._zone._transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            })._data;

            WalkTo(x, z);

            Assert.Equal(expected, data.LastState);
        }

        [Theory]
        [InlineData(false, 0f, 1f, true)]
        [InlineData(false, 0f, 0f, false)]
        [InlineData(true, 100f, 1f, true)]
        [InlineData(true, 300f, 1f, false)]
        public void UserAction_KeyOrNearTap_AfterMinDelay_ForOneFrame(bool tap, float offsetPixels, float wait, bool expected)
        {
            // With _minDelay 0.5, pressing E counts after the 1 s wait but not with no wait. A tap
            // 100 pixels from the trigger's screen point counts, while one 300 pixels away does
            // not. When the action counts, the condition holds for one frame and then drops, so
            // states reads true, false.
            ConfigModule.UpdateConfig(new InputConfig());
            NewObject("Input").AddComponent<InputModule>();
            var holder = NewTrigger("t", TriggerKind.UserAction, 0f);
            var action = NewConditions(go => go.AddComponent<TriggerUserActionCondition>().Set("_holder", holder).Set("_minDelay", 0.5f));
            var states = new List<bool>();
            action.OnStateChanged += () => states.Add(action.AreRespected);
            WalkTo(0f);
            EngineLoop.RunFor(wait);

            var key = tap ? KeyCode.Mouse0 : KeyCode.E;
            // The mouse is placed at the trigger's screen point, shifted right by offsetPixels.
            Input.mousePosition = _camera.WorldToScreenPoint(Vector3.zero) + Vector3.right * offsetPixels;
            Input.SetKey(key, true);
            EngineLoop.Frame();
            Input.SetKey(key, false);
            // The key is held for a single frame, and the two frames after it show the condition
            // dropping back.
            EngineLoop.Frames(2);

            Assert.Equal(expected ? new[] { true, false } : new bool[0], states);
        }

        [Fact]
        public void Hint_ShowsAfterDelayAboveTrigger_HidesWhenOff()
        {
            var holder = NewTrigger("t", TriggerKind.OneAtOnce, 3f);
            var prefab = NewObject("HintMarker", null, false);
            // The holder is off while TriggerHint is added and configured, so the hint starts with
            // its fields already set.
            holder.gameObject.SetActive(false);
            holder.gameObject.AddComponent<TriggerHint>()
                .Set("_holder", holder).Set("_prefab", prefab).Set("_delay", 0.5f).Set("_viewMode", 1).Set("_offset", 0.25f);
            holder.gameObject.SetActive(true);

            WalkTo(3f);
            // GameObject.Find sees only active objects, so the inactive prefab is not found and no
            // marker shows before the delay.
            Assert.Null(GameObject.Find("HintMarker"));
            EngineLoop.RunFor(1f);
            var marker = GameObject.Find("HintMarker");
            // The marker sits at the trigger's position, raised by _offset 0.25.
            Assert.Equal(new Vector3(3f, 0.25f, 0f), marker.transform.position);

            WalkTo(20f);
            // Leaving the zone turns the trigger off, and the marker is deactivated.
            Assert.False(marker.activeSelf);
        }
    }
}
