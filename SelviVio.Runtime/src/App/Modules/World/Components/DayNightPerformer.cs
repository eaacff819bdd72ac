/*
 * Drives a day-night cycle from an hour of day. It rotates a day light and a night light and
 * switches the lights and object sets between day and night. It also blends light intensity,
 * ambient and reflection intensity, and a skybox copy between the night and day settings. The hour
 * comes from shared WeatherData: start hour plus elapsed server time times speed, wrapped to 24.
 * Each frame recomputes the hour and rotates the lights, but reapplies state only once the hour
 * has moved at least 0.01 since the last apply. Blending happens in the windows 8 to 9 and 19 to
 * 20.
 */
#nullable enable

using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.World.Model.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Firebase;
using UnityEngine;
using UnityEngine.Rendering;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Modules.Environment;

namespace SelviVio.Runtime.App.Modules.World.Components
{
	public class DayNightPerformer : MonoBehaviour
	{
		private const float UpHour = 8f;
		private const float DownHour = 20f;
		private const float Transition = 1f;
		private const float ApplyTickInHours = 0.01f;
		private const float Hours24 = 24f;
		private const float SecondsInHour = 3600f;
		private const int WeatherDataId = 3;

		[SerializeField]
		private Cubemap _customReflection = null!;
		[SerializeField]
		private Light _lightDay = null!;
		[SerializeField]
		private Light _lightNight = null!;
		[SerializeField]
		private Material? _materialSkyDay;
		[SerializeField]
		private Material? _materialSkyNight;

		[Range(0f, 24f)]
		[SerializeField]
		private float _hour = 12f;

		[SerializeField]
		private float _ambientIntensityDay = 1f;
		[SerializeField]
		private float _ambientIntensityNight = 1f;

		[SerializeField]
		private List<GameObject> _gameObjectsDay = new List<GameObject>();
		[SerializeField]
		private List<GameObject> _gameObjectsNight = new List<GameObject>();

		[SerializeField]
		private float _reflectionIntensityDay = 1f;
		[SerializeField]
		private float _reflectionIntensityNight = 1f;
		[SerializeField]
		private bool _toUpdateHourByTime = true;
		[SerializeField]
		private bool _useSkyboxForReflection = true;

		private float _intensityDay;

		private WeatherData _weather = new WeatherData();
		private Material _materialSkybox = null!;

		private Transform _transformLightDay = null!;
		private Transform _transformLightNight = null!;

		private bool _lastIsNightTime;
		/// <summary>
		/// Starts at float.MaxValue so the first ApplyHourIfNeed check passes.
		/// </summary>
		private float _lastHour = float.MaxValue;

		private void Awake()
		{
			_intensityDay = _intensityDay > 0f ? _intensityDay : _lightDay.intensity;

			_transformLightDay = _lightDay.transform;
			_transformLightNight = _lightNight.transform;
			// The skybox is a copy of the day material, so lerping it leaves the assigned day and
			// night materials unchanged.
			_materialSkybox = new Material(_materialSkyDay);

			_weather = SharedModel.GetOrInitServer<WeatherData>(WeatherDataId);
			// Later shared weather updates replace the cached record, and the next UpdateHour uses
			// them.
			SharedModel.DataEvents.AddHandler<WeatherData>(data => _weather = data);
		}

		private void OnEnable()
		{
			Activate();
		}

		private void Update()
		{
			UpdateHourIfNeed();
			ChangeAngles();
			ApplyHourIfNeed();
		}

		private void Activate()
		{
			if (CamerasModule.TryGetMainCamera(out Camera mainCamera))
			{
				mainCamera.clearFlags = CameraClearFlags.Skybox;
			}

			RenderSettings.skybox = _materialSkybox;

			UpdateHour();
			ApplyHour(true);
		}

		private void UpdateHourIfNeed()
		{
			if (_toUpdateHourByTime)
			{
				UpdateHour();
			}
		}

		private void UpdateHour()
		{
			float deltaFromServerTimeInHours = FirebaseService.GetDeltaFromServerTime(_weather.ServerTime) / SecondsInHour;
			// Start hour 10, 7200 seconds since server time (2 hours) and speed 3 give 10 + 6 =
			// 16.
			_hour = (_weather.StartHour + (deltaFromServerTimeInHours * _weather.Speed)) % Hours24;
		}

		private void ApplyHourIfNeed()
		{
			// 0.01 hours is 36 seconds of cycle time; smaller changes still rotate the lights but
			// skip the apply.
			if (Mathf.Abs(_lastHour - _hour) >= ApplyTickInHours)
			{
				ApplyHour(false);
			}
		}

		private void ApplyHour(bool forceDayNightChange)
		{
			_lastHour = _hour;

			// The day/night switch first snaps the values to 0 or 1, and the transition blend then
			// overrides them inside the windows, so this order matters.
			ChangeNightTimeStateIfNeed(forceDayNightChange);
			ApplyTransitionIfNeed();
		}

		private void ChangeAngles()
		{
			// Hour 8 gives 0 degrees and hour 14 gives 90, with the night light always 180 degrees
			// opposite.
			float angle = ((_hour - UpHour) * 360f) / Hours24;
			float angleNight = 180f + angle;

			_transformLightDay.localEulerAngles = angle * Vector3.right;
			_transformLightNight.localEulerAngles = angleNight * Vector3.right;
		}

		private void ApplyTransitionIfNeed()
		{
			if (IsTransitionTime(_hour))
			{
				ApplyTransition();
			}
		}

		private void ApplyTransition()
		{
			ApplyTransition(GetTransitionDayFactor(_hour));
		}

		private void ApplyTransition(float dayFactor)
		{
			_lightDay.intensity = _intensityDay * dayFactor;
			RenderSettings.ambientIntensity = Mathf.Lerp(_ambientIntensityNight, _ambientIntensityDay, dayFactor);
			RenderSettings.reflectionIntensity = Mathf.Lerp(_reflectionIntensityNight, _reflectionIntensityDay, dayFactor);

			// Environment lighting is refreshed after the skybox changes. Reflections then come
			// either from a skybox bake or from the custom cubemap when one is set.
			RenderSettings.skybox.Lerp(_materialSkyNight, _materialSkyDay, dayFactor);
			DynamicGI.UpdateEnvironment();

			if (_useSkyboxForReflection)
			{
				EnvironmentModule.BakeSkyboxToReflection();
			}
			else if (_customReflection != null)
			{
				RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
				RenderSettings.customReflection = _customReflection;
			}
		}

		private void ChangeNightTimeStateIfNeed(bool forceChange)
		{
			bool isNightTime = IsNightTime(_hour);

			// Non-short-circuit OR: the state changes when the night flag flips or when Activate
			// forces it.
			if ((isNightTime != _lastIsNightTime) | forceChange)
			{
				ChangeNightTimeState(isNightTime);
			}
		}

		private void ChangeNightTimeState(bool isNightTime)
		{
			_lightDay.enabled = !isNightTime;
			_lightNight.enabled = isNightTime;

			_lastIsNightTime = isNightTime;

			RenderSettings.sun = isNightTime ? _lightNight : _lightDay;

			_lightDay.gameObject.EnsureState(!isNightTime);
			_lightNight.gameObject.EnsureState(isNightTime);

			_gameObjectsDay.SetState(!isNightTime);
			_gameObjectsNight.SetState(isNightTime);

			ApplyTransition(isNightTime ? 0 : 1);
		}

		private static bool IsNightTime(float hour)
		{
			// Both bounds are exclusive, so exactly 8 and exactly 20 count as day.
			return hour < UpHour || hour > DownHour;
		}

		private static bool IsTransitionTime(float hour)
		{
			// Both windows include their ends: 8 to 9 and 19 to 20.
			return (hour >= UpHour && hour <= (UpHour + Transition))
				|| (hour >= (DownHour - Transition) && hour <= DownHour);
		}

		private static float GetTransitionDayFactor(float hour)
		{
			// The morning factor rises from 0 at 8 to 1 at 9 (8.5 gives 0.5). The evening factor
			// falls from 1 at 19 to 0 at 20 (19.25 gives 0.75).
			return (hour <= (UpHour + Transition) ? hour - UpHour : DownHour - hour) / Transition;
		}
	}
}
