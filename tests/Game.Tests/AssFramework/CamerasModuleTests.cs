/*
 * Tests the camera module's static API by building cameras and anchors in a simulated engine and
 * running frames. Each helper creates its object inactive, fills in the component data and only
 * then activates it, so the module sees complete data once the object is live. The tests cover how
 * Main anchors stack and fall back, the teleport threshold, field of view changes and reset, how
 * the main camera is found, and mode switching. Module settings and events are static, so tests
 * that change them undo the change in finally blocks.
 */
using Game.Tests.CoreLib;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Components;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using UnityEngine;
using Xunit;

namespace Game.Tests.AssFramework
{
    public class CamerasModuleTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a fresh "Modules"
        /// object that carries CamerasModule.
        /// </summary>
        public CamerasModuleTests() => NewObject("Modules").AddComponent<CamerasModule>();

        private static CameraData NewCamera(CameraKind kind, string tag = "Untagged")
        {
            // The third argument keeps the object inactive until _data is assigned below.
            var go = NewObject("Camera", null, false);
            go.tag = tag;
            var holder = go.AddComponent<CameraHolder>();
            holder._data = new CameraData { _cameraKind = kind, _camera = go.GetComponent<Camera>(), _transform = go.transform };
            go.SetActive(true);
            return holder._data;
        }

        private static Transform NewAnchor(CameraKind kind, Vector3 position)
        {
            var go = NewObject("Anchor", null, false);
            go.transform.position = position;
            // Set takes field names as strings and returns the anchor, so both fields are assigned
            // in one chain before activation.
            go.AddComponent<CameraAnchor>().Set("_cameraKind", kind).Set("_transform", go.transform);
            go.SetActive(true);
            return go.transform;
        }

        [Fact]
        public void LastAnchorWins_AndRemovalFallsBackToPreviousAnchor()
        {
            var camera = NewCamera(CameraKind.Main);
            var first = NewAnchor(CameraKind.Main, new Vector3(1, 0, 0));
            var second = NewAnchor(CameraKind.Main, new Vector3(5, 0, 0));
            // This Second-kind anchor at x=9 must never move the Main camera; the expected
            // positions stay at 5 and then 1.
            NewAnchor(CameraKind.Second, new Vector3(9, 0, 0));

            // After one frame the camera sits on the most recently added Main anchor, which is
            // second at x=5.
            EngineLoop.Frame();
            Assert.Equal(second.position, camera._transform.position);
            Assert.Same(second, CamerasModule.MainCameraAnchor);

            // Disabling the newest anchor makes the earlier one at x=1 current again on the next
            // frame.
            second.gameObject.SetActive(false);
            EngineLoop.Frame();
            Assert.Equal(first.position, camera._transform.position);
            Assert.Same(first, CamerasModule.MainCameraAnchor);

            first.gameObject.SetActive(false);
            // No frame runs before this check, so disabling the last Main anchor must clear the
            // anchored state at once.
            Assert.False(CamerasModule.IsMainCameraAnchored);
        }

        /// <summary>
        /// The threshold is 2, so a distance of 1 stays a normal move, 2 already counts as a
        /// teleport (the bound is inclusive) and 3 is a teleport.
        /// </summary>
        [Theory]
        [InlineData(1f, false)]
        [InlineData(2f, true)]
        [InlineData(3f, true)]
        public void MoveToAnchor_IsTeleportFromMinDistance(float distance, bool teleport)
        {
            CamerasModule.ChangeMinTeleportDistance(2);
            var camera = NewCamera(CameraKind.Main);
            NewAnchor(CameraKind.Main, new Vector3(0, 0, distance));
            try
            {
                EngineLoop.Frame();

                Assert.True(CamerasModule.WasPoseChanged(camera._camera));
                Assert.Equal(teleport, CamerasModule.WasTeleport(camera._camera));
            }
            finally
            {
                // The threshold is static, so it is reset here to keep later tests from inheriting
                // 2.
                CamerasModule.ChangeMinTeleportDistance(1);
            }
        }

        [Fact]
        public void FovChange_IsClampedAndAppliedInLateUpdate_AndResetRestoresStartFov()
        {
            var camera = NewCamera(CameraKind.Second);
            CameraData changed = null;
            void Handler(CameraData data) => changed = data;
            // The handler keeps the data sent with the event and is removed in finally because the
            // event is static.
            CamerasModule.OnCameraMatrixChanged += Handler;
            try
            {
                CamerasModule.ChangeCameraFov(CameraKind.Second, 50, 30, 90);
                // Right after the call the field of view is still the starting 60, so nothing is
                // applied before a frame runs.
                Assert.Equal(60f, camera._camera.fieldOfView);

                EngineLoop.Frame();
                Assert.Equal(90f, camera._camera.fieldOfView);
                Assert.Same(camera, changed);
                Assert.True(CamerasModule.WasFovChanged(camera._camera));

                CamerasModule.ResetCameraFov(CameraKind.Second);
                EngineLoop.Frame();
                // A reset followed by one frame brings the starting 60 back.
                Assert.Equal(60f, camera._camera.fieldOfView);
            }
            finally
            {
                CamerasModule.OnCameraMatrixChanged -= Handler;
            }
        }

        [Fact]
        public void MainCamera_IsTheRegisteredOne_OrFallsBackToTaggedCamera()
        {
            // With no camera created yet, there is no main camera.
            Assert.False(CamerasModule.TryGetMainCamera(out _));
            var tagged = NewCamera(CameraKind.Second, "MainCamera");
            // A Second-kind camera tagged "MainCamera" is returned when no Main-kind camera
            // exists.
            Assert.Same(tagged._camera, CamerasModule.GetMainCamera());

            var registered = NewCamera(CameraKind.Main);
            // Once a Main-kind camera exists it takes precedence over the tagged one.
            Assert.Same(registered._camera, CamerasModule.GetMainCamera());
        }

        [Fact]
        public void CurrentMode_ChangesAndReturnsToDefault()
        {
            int changes = 0;
            void Handler() => changes++;
            CamerasModule.OnCurrentModeChanged += Handler;
            try
            {
                CamerasModule.ChangeDefaultMode(CameraMode.Drone);
                CamerasModule.ChangeCurrentMode(CameraMode.SelfieB);
                Assert.True(CamerasModule.IsSelfieMode);

                CamerasModule.ChangeCurrentModeToDefault();
                Assert.True(CamerasModule.IsDroneMode);
                Assert.False(CamerasModule.IsPersonMode);
                // Three calls raise only two events, one for SelfieB and one for the return to
                // Drone, so ChangeDefaultMode raises none here.
                Assert.Equal(2, changes);
            }
            finally
            {
                CamerasModule.OnCurrentModeChanged -= Handler;
                // Restores PersonB as the default and current mode, because mode state outlives
                // the test.
                CamerasModule.ChangeDefaultMode(CameraMode.PersonB);
                CamerasModule.ChangeCurrentModeToDefault();
            }
        }
    }
}
