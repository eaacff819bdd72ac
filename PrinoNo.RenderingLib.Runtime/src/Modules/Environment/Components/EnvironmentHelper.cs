/*
 * On each enable, copies serialized lighting settings into RenderSettings and the main camera: the
 * sun light, a custom reflection cubemap and its intensity, the camera clear flags, and the skybox
 * with its ambient intensity. Each setting is applied only when its field is set or enabled, and
 * unset fields leave the current global values alone.
 */
using UnityEngine;
using UnityEngine.Rendering;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;

namespace PrinoNo.RenderingLib.Runtime.Modules.Environment.Components
{
	public class EnvironmentHelper : MonoBehaviour
	{
		[SerializeField] private Light _lightSun;
		[SerializeField] private Material _materialSkybox;
		[SerializeField] private float _ambientIntensity = 1f;
		[SerializeField] private bool _toOverrideClearFlags = true;
		[SerializeField] private CameraClearFlags _clearFlags = CameraClearFlags.Skybox;
		[SerializeField] private bool _useSkyboxForReflection;
		[SerializeField] private Cubemap _customReflection;
		[SerializeField] private float _reflectionIntensity = 1f;

		private void OnEnable() {
			ApplyEnvironment();
		}

		private void ApplyEnvironment() {
			if (_lightSun != null) {
				RenderSettings.sun = _lightSun;
			}

			if (_customReflection != null) {
				RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
				RenderSettings.customReflection = _customReflection;
				RenderSettings.reflectionIntensity = _reflectionIntensity;
			}

			// The clear flags are skipped when the camera module reports no main camera.
			if (_toOverrideClearFlags && CamerasModule.TryGetMainCamera(out Camera camera)) {
				camera.clearFlags = _clearFlags;
			}

			// When this skybox is already active, ambient intensity, the GI update and the
			// reflection bake are all skipped.
			if (_materialSkybox != null && RenderSettings.skybox != _materialSkybox) {
				RenderSettings.skybox = _materialSkybox;
				RenderSettings.ambientIntensity = _ambientIntensity;
				DynamicGI.UpdateEnvironment();
				if (_useSkyboxForReflection) {
					// Outside play mode this switches reflections to Skybox, which replaces the
					// Custom mode set above.
					EnvironmentModule.BakeSkyboxToReflection();
				}
			}
		}
	}
}
