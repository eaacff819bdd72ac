/*
 * Keeps a shared static registry of cameras and camera anchors, grouped by CameraKind, and drives
 * them once per frame. Cameras and anchors add and remove themselves through the Register and
 * Add/Remove methods. Each LateUpdate moves every registered camera to the pose of the last anchor
 * of its kind and applies any stored target FOV. It records per-camera flags for pose change, FOV
 * change and teleport, and raises OnCameraMatrixChanged when the pose or FOV changed. FOV requests
 * only store a target, so a new FOV shows up on the camera in the next LateUpdate.
 */
using System;
using System.Collections.Generic;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Cameras
{
	public class CamerasModule : BaseMonoModule<CamerasModule>
	{
		/// <summary>
		/// Fallback for ResetCameraFov when no start FOV was recorded for the kind.
		/// </summary>
		private const float DefaultFov = 60f;

		public static Transform CurrentExtraAnchor { get; private set; }
		public static Vector3 CurrentExtraAnchorMaxOffset { get; private set; }
		public static bool IsDroneMode => CurrentMode == CameraMode.Drone;
		public static bool IsEyeMode => CurrentMode == CameraMode.Eye;
		public static bool IsMainCameraAnchored => MainCameraAnchor != null;
		public static bool IsPersonMode => CurrentMode is CameraMode.PersonA or CameraMode.PersonB;
		public static bool IsSelfieMode => CurrentMode is CameraMode.SelfieA or CameraMode.SelfieB;
		public static Transform MainCameraAnchor { get; private set; }

		/// <summary>
		/// These per-camera flags are written during LateUpdate and read by the WasPoseChanged,
		/// WasFovChanged and WasTeleport helpers.
		/// </summary>
		private static readonly Dictionary<Camera, bool> PoseChangedByCamera = new Dictionary<Camera, bool>();
		private static readonly Dictionary<Camera, bool> FovChangedByCamera = new Dictionary<Camera, bool>();
		private static readonly Dictionary<Camera, bool> WasTeleportByCamera = new Dictionary<Camera, bool>();
		private static readonly Dictionary<CameraKind, float> StartFovByKind = new Dictionary<CameraKind, float>();
		/// <summary>
		/// The target stays stored after it is applied, so any other change to fieldOfView is
		/// overwritten again in the next LateUpdate.
		/// </summary>
		private static readonly Dictionary<CameraKind, float> TargetFovByKind = new Dictionary<CameraKind, float>();
		/// <summary>
		/// Lists keep insertion order, and the last element is the anchor a camera follows.
		/// </summary>
		private static readonly Dictionary<CameraKind, List<Transform>> AnchorsByKind = new Dictionary<CameraKind, List<Transform>>();
		/// <summary>
		/// Holds one entry per kind, so a later registration with the same kind replaces the lookup
		/// while both entries stay in CamerasData.
		/// </summary>
		private static readonly Dictionary<CameraKind, CameraData> CameraByKind = new Dictionary<CameraKind, CameraData>();
		private static readonly List<CameraData> CamerasData = new List<CameraData>();

		/// <summary>
		/// The empty default handlers let these events be invoked with no subscribers without a
		/// null check.
		/// </summary>
		public static event Action<CameraData> OnCameraMatrixChanged = _ => { };
		public static event Action OnCurrentModeChanged = () => { };
		public static event Action OnDefaultModeChanged = () => { };

		public static CameraMode CurrentMode { get; private set; } = CameraMode.PersonB;
		private static CameraMode DefaultMode { get; set; } = CameraMode.PersonB;
		private static float MinTeleportDistance { get; set; } = 1;

		/// <summary>
		/// Requires a registered Second camera; otherwise GetCameraData returns null and the field
		/// access throws. The camera is left orthographic, disabled and at the given pose.
		/// </summary>
		public static void BakeTo(Texture2D texture, Pose cameraPose, float orthographicSize, int antiAliasing)
		{
			var cameraData = GetCameraData(CameraKind.Second);
			Camera camera = cameraData._camera;
			Transform cameraTransform = cameraData._transform;

			int width = texture.width;
			int height = texture.height;
			var renderTexture = RenderTexture.GetTemporary(width, height, 32);

			cameraTransform.SetPose(cameraPose);
			renderTexture.antiAliasing = antiAliasing;
			camera.orthographic = true;
			camera.orthographicSize = orthographicSize;
			camera.targetTexture = renderTexture;
			// A value of -1 sets every layer bit, so all layers are rendered.
			camera.cullingMask = -1;
			camera.enabled = true;
			camera.Render();
			// The target is detached before the temporary texture is released, so the camera does
			// not keep a released texture.
			camera.targetTexture = null;
			camera.enabled = false;
			renderTexture.Copy(texture);
			RenderTexture.ReleaseTemporary(renderTexture);
		}

		/// <summary>
		/// Records the camera's current FOV as the start FOV, which ResetCameraFov later restores.
		/// </summary>
		public static void RegisterCamera(CameraData data)
		{
			CameraByKind[data._cameraKind] = data;
			CamerasData.Add(data);
			StartFovByKind[data._cameraKind] = data._camera.fieldOfView;
		}

		/// <summary>
		/// The start and target FOV entries for the kind are kept after this.
		/// </summary>
		public static void UnregisterCamera(CameraData data)
		{
			CameraByKind.Remove(data._cameraKind);
			CamerasData.Remove(data);
		}

		/// <summary>
		/// Falls back to Camera.main, which can be null.
		/// </summary>
		public static Camera GetMainCamera() => TryGetCameraData(CameraKind.Main, out CameraData mainCameraData)
			? mainCameraData._camera
			: Camera.main;

		public static bool TryGetMainCamera(out Camera camera)
		{
			camera = GetMainCamera();
			return camera != null;
		}

		public static CameraData GetCameraData(CameraKind kind)
		{
			TryGetCameraData(kind, out CameraData cameraData);
			return cameraData;
		}

		public static bool TryGetCameraData(CameraKind kind, out CameraData cameraData)
		{
			cameraData = CameraByKind.GetOrNull(kind);
			return cameraData != null;
		}

		/// <summary>
		/// Only Main anchors replace MainCameraAnchor, and the newest one wins.
		/// </summary>
		public static void AddCameraAnchor(CameraKind kind, Transform anchor)
		{
			GetAnchors(kind).Add(anchor);

			MainCameraAnchor = kind == CameraKind.Main ? anchor : MainCameraAnchor;
		}

		/// <summary>
		/// Falls back to the most recently added remaining Main anchor. For example, after adding A
		/// then B and removing B, the anchor is A; with none left it is null.
		/// </summary>
		public static void RemoveCameraAnchor(CameraKind kind, Transform anchor)
		{
			var anchors = GetAnchors(kind);
			anchors.Remove(anchor);

			if (kind == CameraKind.Main)
			{
				MainCameraAnchor = anchors.Count > 0
					? anchors.GetLast()
					: null;
			}
		}

		/// <summary>
		/// Each entry's x and y are taken as screen pixels, and z is overwritten with the distance.
		/// Results are written back in place as world points.
		/// </summary>
		public static void CalculateWorldCorners(Camera camera, float distanceFromCamera, Vector3[] corners)
		{
			for (int i = 0; i < corners.Length; i++)
			{
				corners[i].z = distanceFromCamera;
				corners[i] = camera.ScreenToWorldPoint(corners[i]);
			}
		}

		/// <summary>
		/// The values are only stored here and are read by other code.
		/// </summary>
		public static void ChangeExtraAnchor(Transform anchor, Vector3 maxOffset)
		{
			CurrentExtraAnchor = anchor;
			CurrentExtraAnchorMaxOffset = maxOffset;
		}

		public static void ChangeMinTeleportDistance(float value) => MinTeleportDistance = value;

		/// <summary>
		/// The event fires even when the mode is unchanged.
		/// </summary>
		public static void ChangeCurrentMode(CameraMode mode)
		{
			CurrentMode = mode;
			OnCurrentModeChanged();
		}

		public static void ChangeDefaultMode(CameraMode mode)
		{
			DefaultMode = mode;
			OnDefaultModeChanged();
		}

		public static void ChangeCurrentModeToDefault() => ChangeCurrentMode(DefaultMode);

		/// <summary>
		/// The delta applies to the camera's current FOV, not to a pending target. For example, at
		/// FOV 60 two calls in one frame with +10 and +5 and a max of 65 store 65 and then 65, not
		/// 75.
		/// </summary>
		public static void ChangeCameraFov(CameraKind kind, float deltaFov, float min, float max)
		{
			if (TryGetCameraData(kind, out CameraData cameraData) == false)
				return;

			float newFov = Mathf.Clamp(cameraData._camera.fieldOfView + deltaFov, min, max);
			TargetFovByKind[cameraData._cameraKind] = newFov;
		}

		/// <summary>
		/// Sets an absolute FOV without clamping, and does nothing if the kind is not registered.
		/// </summary>
		public static void ResetCameraFov(CameraKind kind)
		{
			float startFov = StartFovByKind.TryGetValue(kind, out float fov)
				? fov
				: DefaultFov;

			ChangeCameraFov(kind, startFov);
		}

		/// <summary>
		/// These return false until LateUpdate has written an entry, and afterwards reflect the
		/// latest frame.
		/// </summary>
		public static bool WasPoseChanged(Camera c) => PoseChangedByCamera.ContainsKey(c) && PoseChangedByCamera[c];
		public static bool WasFovChanged(Camera c) => FovChangedByCamera.ContainsKey(c) && FovChangedByCamera[c];
		public static bool WasTeleport(Camera c) => WasTeleportByCamera.ContainsKey(c) && WasTeleportByCamera[c];
		private static void ChangeCameraFov(CameraKind kind, float fov)
		{
			if (TryGetCameraData(kind, out CameraData cameraData) == false)
				return;

			TargetFovByKind[cameraData._cameraKind] = fov;
		}

		private static List<Transform> GetAnchors(CameraKind kind) => AnchorsByKind.GetOrAddNew(kind);

		/// <summary>
		/// Handlers must not register or unregister cameras, because changing CamerasData during
		/// the foreach throws.
		/// </summary>
		private static void ProcessCameras()
		{
			foreach (var cameraData in CamerasData)
			{
				ProcessCameraPose(cameraData, out bool poseChanged);
				ProcessCameraFov(cameraData, out bool fovChanged);

				if (poseChanged || fovChanged)
					OnCameraMatrixChanged(cameraData);
			}
		}

		/// <summary>
		/// A camera with no anchors of its kind keeps its pose, and its flags keep their earlier
		/// values.
		/// </summary>
		private static void ProcessCameraPose(CameraData cameraData, out bool poseChanged)
		{
			poseChanged = false;

			var anchors = GetAnchors(cameraData._cameraKind);
			if (anchors.Count > 0)
			{
				Transform cameraTransform = cameraData._transform;

				var targetPose = anchors.GetLast().GetPose();
				var currentPose = cameraTransform.GetPose();

				// Comparing squared values avoids a square root. For example, with a threshold of
				// 1, a 0.5 move gives 0.25, which is not a teleport.
				float distance = (targetPose.position - currentPose.position).sqrMagnitude;

				poseChanged = currentPose != targetPose;
				PoseChangedByCamera[cameraData._camera] = poseChanged;
				// With MinTeleportDistance at 0, even a zero move counts as a teleport every
				// frame.
				WasTeleportByCamera[cameraData._camera] = distance >= MinTeleportDistance * MinTeleportDistance;

				if (poseChanged)
				{
					cameraTransform.SetPose(targetPose);
				}
			}
		}

		private static void ProcessCameraFov(CameraData cameraData, out bool fovChanged)
		{
			const float epsilon = 0.00001F;
			fovChanged = false;
			if (TargetFovByKind.TryGetValue(cameraData._cameraKind, out float fov))
			{
				float deltaFov = fov - cameraData._camera.fieldOfView;
				// Comparing the squared delta to 1e-5 ignores differences below about 0.0032
				// degrees.
				fovChanged = deltaFov * deltaFov > epsilon;

				FovChangedByCamera[cameraData._camera] = fovChanged;

				if (fovChanged)
				{
					cameraData._camera.fieldOfView = fov;
				}
			}
		}

		#region Unity Methods

		/// <summary>
		/// Runs after Update, so anchors moved in Update are followed in the same frame.
		/// </summary>
		private void LateUpdate() => ProcessCameras();

		#endregion
	}
}
