/*
 * Verifies that EnvironmentHelper copies its settings into RenderSettings and the main camera when
 * its object is enabled. It also checks that values are left alone when the same skybox is already
 * active or an override is off. RenderSettings is global, so it is reset before and after each
 * test.
 */
using System;
using System.Reflection;
using PrinoNo.RenderingLib.Runtime.Modules.Environment.Components;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Game.Tests.RenderingLib
{
    public class EnvironmentHelperTests : EngineTest, IDisposable
    {
        private readonly Camera _camera;
        private readonly Material _skybox = new Material(Shader.Find("Skybox/Test"));

        public EnvironmentHelperTests()
        {
            ResetRenderSettings();
            var cameraObject = NewObject("Camera");
            cameraObject.tag = "MainCamera";
            _camera = cameraObject.AddComponent<Camera>();
            // default is 0, not Skybox (1), so a switch to Skybox shows up in the assertions.
            _camera.clearFlags = default;
        }

        /// <summary>
        /// Restores the global render settings before calling Dispose, so values set by one test do
        /// not reach the next.
        /// </summary>
        void IDisposable.Dispose()
        {
            ResetRenderSettings();
            Dispose();
        }

        private static void ResetRenderSettings()
        {
            RenderSettings.sun = null;
            RenderSettings.skybox = null;
            RenderSettings.ambientIntensity = 1f;
            RenderSettings.defaultReflectionMode = DefaultReflectionMode.Skybox;
            RenderSettings.customReflection = null;
            RenderSettings.reflectionIntensity = 1f;
        }

        /// <summary>
        /// Takes name and value pairs, with private field names at even positions, and sets them on
        /// the helper while its object is inactive so they are in place when activation applies
        /// them. An odd count throws when reading i + 1.
        /// </summary>
        private static GameObject Helper(params object[] fieldsAndValues)
        {
            var gameObject = NewObject("Environment", active: false);
            var helper = gameObject.AddComponent<EnvironmentHelper>();
            for (var i = 0; i < fieldsAndValues.Length; i += 2)
                typeof(EnvironmentHelper).GetField((string)fieldsAndValues[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(helper, fieldsAndValues[i + 1]);
            return gameObject;
        }

        [Fact]
        public void EnablingAppliesTheSceneEnvironment()
        {
            var sun = NewObject("Sun").AddComponent<Light>();
            var cubemap = new Cubemap(16, TextureFormat.RGBA32, false);
            var helper = Helper("_lightSun", sun, "_materialSkybox", _skybox, "_ambientIntensity", 0.4f,
                "_customReflection", cubemap, "_reflectionIntensity", 0.6f);

            // Enabling applies every setting together: sun, skybox, ambient intensity, camera
            // clearing to Skybox, and a custom reflection with its intensity.
            helper.SetActive(true);

            Assert.Same(sun, RenderSettings.sun);
            Assert.Same(_skybox, RenderSettings.skybox);
            Assert.Equal(0.4f, RenderSettings.ambientIntensity);
            Assert.Equal(CameraClearFlags.Skybox, _camera.clearFlags);
            Assert.Equal(DefaultReflectionMode.Custom, RenderSettings.defaultReflectionMode);
            Assert.Same(cubemap, RenderSettings.customReflection);
            Assert.Equal(0.6f, RenderSettings.reflectionIntensity);
        }

        [Fact]
        public void ActiveSkyboxAndUnsetOverridesAreLeftAsTheyAre()
        {
            // With the helper's skybox already active, ambient intensity stays 0.9 rather than
            // 0.4. With the clear-flag override off the camera keeps 0, and with no custom
            // reflection the mode stays Skybox.
            RenderSettings.skybox = _skybox;
            RenderSettings.ambientIntensity = 0.9f;
            var helper = Helper("_materialSkybox", _skybox, "_ambientIntensity", 0.4f, "_toOverrideClearFlags", false);

            helper.SetActive(true);

            Assert.Equal(0.9f, RenderSettings.ambientIntensity);
            Assert.Equal(default(CameraClearFlags), _camera.clearFlags);
            Assert.Equal(DefaultReflectionMode.Skybox, RenderSettings.defaultReflectionMode);
        }
    }
}
