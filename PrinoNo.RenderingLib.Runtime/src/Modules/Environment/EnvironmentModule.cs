/*
 * Static helpers that find the main directional light and bake the current skybox into a custom
 * reflection cubemap. On the first bake it lazily creates a realtime probe that is refreshed by
 * script and kept across scene loads, along with a matching cubemap. It then runs a coroutine on
 * the module instance that renders the probe, waits for it to finish, copies the result and
 * installs it. Outside play mode it only switches reflections to the skybox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;
using UnityEngine.Rendering;

namespace PrinoNo.RenderingLib.Runtime.Modules.Environment
{
	public class EnvironmentModule : BaseMonoModule<EnvironmentModule>
	{
		private const int DefaultReflectionResolution = 128;

		/// <summary>
		/// A light counts only when it is directional and its component is enabled.
		/// </summary>
		private static readonly Func<Light, bool> FuncDirectionalLight = l => l.type == LightType.Directional && l.enabled;
		private static readonly Func<Light, float> FuncIntensity = l => l.intensity;

		private static Coroutine _coroutine;

		private static ReflectionProbe ReflectionProbe { get; set; }
		private static Cubemap Reflection { get; set; }

		public static void BakeSkyboxToReflection() {
			if (!Application.isPlaying) {
				RenderSettings.defaultReflectionMode = DefaultReflectionMode.Skybox;
				return;
			}

			if (ReflectionProbe == null) {
				InitReflectionProbe();
			}

			if (Reflection == null) {
				TextureFormat format = ReflectionProbe.hdr ? TextureFormat.RGBAHalf : TextureFormat.RGBA32;
				// The cubemap is created once with a mip chain, sized from the probe resolution
				// (128) and HDR when the probe is.
				Reflection = new Cubemap(ReflectionProbe.resolution, format, true);
			}

			// Any bake still running is stopped so two routines never copy into the cubemap at
			// once.
			CoroutinesUtil.StopIfNotNull(ref _coroutine, EnvironmentModule.Instance);
			_coroutine = EnvironmentModule.Instance.StartCoroutine(ReflectionProbeRoutine());
		}

		public static IEnumerable<Light> GetActiveDirectional() {
			return UnityEngine.Object.FindObjectsOfType<Light>().Where(FuncDirectionalLight);
		}

		public static Light GetMainLight() {
			Light mainLight = RenderSettings.sun;
			// Unity's null check, so a destroyed sun light counts as unset here.
			if (mainLight == null) {
				// Picks the brightest enabled directional light, or null if there is none.
				mainLight = GetActiveDirectional().OrderByDescending(FuncIntensity).FirstOrDefault();
			}

			return mainLight;
		}

		private static void InitReflectionProbe() {
			ReflectionProbe = new GameObject("ReflectionProbe").AddComponent<ReflectionProbe>();
			ReflectionProbe.enabled = false;
			// A culling mask of 0 renders no objects, so the probe captures only the skybox
			// through its clear flags.
			ReflectionProbe.cullingMask = 0;
			ReflectionProbe.resolution = DefaultReflectionResolution;
			ReflectionProbe.clearFlags = ReflectionProbeClearFlags.Skybox;
			ReflectionProbe.mode = ReflectionProbeMode.Realtime;
			ReflectionProbe.refreshMode = ReflectionProbeRefreshMode.ViaScripting;
			ReflectionProbe.timeSlicingMode = ReflectionProbeTimeSlicingMode.NoTimeSlicing;
			UnityEngine.Object.DontDestroyOnLoad(ReflectionProbe.gameObject);
		}

		private static IEnumerator ReflectionProbeRoutine() {
			ReflectionProbe.enabled = true;
			int renderId = ReflectionProbe.RenderProbe();
			yield return new WaitUntil(() => ReflectionProbe.IsFinishedRendering(renderId));
			// Without GPU support for copying render textures, the reflection settings stay as
			// they were.
			if ((SystemInfo.copyTextureSupport & CopyTextureSupport.RTToTexture) > 0) {
				Graphics.CopyTexture(ReflectionProbe.texture, Reflection);
				RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
				RenderSettings.customReflection = Reflection;
			}

			// The probe is disabled again so it does no work between bakes.
			ReflectionProbe.enabled = false;
		}
	}
}
