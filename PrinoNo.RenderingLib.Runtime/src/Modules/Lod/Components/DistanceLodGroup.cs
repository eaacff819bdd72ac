/*
 * Shows one level of detail per subgroup, chosen by camera distance, using a CullingGroup with one
 * bounding sphere per subgroup. Start applies the overrides, binds the main camera as the distance
 * reference, and sets the distance bands and sphere radii. The group's state-change callback then
 * records each subgroup's band and hides every renderer whose index differs from it. Non-static
 * groups register for late update so the spheres follow the transform, while static groups keep
 * the positions set in Start. A force-off flag hides all renderers and disables the group.
 */
using System;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.RenderingLib.Runtime.Modules.Lod.Model.Data;
using PrinoNo.RenderingLib.Runtime.Modules.Lod.Model.Utils;
using UnityEngine;
using Renderer = UnityEngine.Renderer;

namespace PrinoNo.RenderingLib.Runtime.Modules.Lod.Components
{
	public class DistanceLodGroup : MonoBehaviour, ILateUpdateLooped
	{
		[SerializeField] private DistanceLodData _data = new();

		private Transform _ownTransform;
		private CullingGroup _cullingGroup;
		private BoundingSphere[] _boundingSpheres = Array.Empty<BoundingSphere>();
		/// <summary>
		/// Holds the last distance band reported for each subgroup and is sized in InitData.
		/// </summary>
		private int[] _activeLod = Array.Empty<int>();

		private bool _forceRenderingOff;
		/// <summary>
		/// True between OnEnable and OnDisable. It guards the unregister call and any immediate
		/// reapply.
		/// </summary>
		private bool _wasEnabled;

		public void SetData(DistanceLodData data)
			=> _data = data;

		public DistanceLodData GetData() 
			=> _data;

		/// <summary>
		/// While enabled, this reapplies every subgroup at once using its last recorded band.
		/// Otherwise it only stores the flag, which OnEnable later reads to set the group state.
		/// </summary>
		public void ChangeForceRenderingOff(bool value)	{
			_forceRenderingOff = value;
			if (_wasEnabled) {
				_cullingGroup.enabled = !_forceRenderingOff;
				ApplyActiveLod();
			}
		}

		void ILateUpdateLooped.ProcessLateUpdate() {
			UpdatePositions();
		}

		private void Awake() {
			_cullingGroup = new CullingGroup();
			_cullingGroup.onStateChanged = CullingGroupHandler;
			_ownTransform = transform;
		}

		private void Start() {
			// The order matters. The subgroup count is read after ApplyOverrides, and the spheres
			// must exist before UpdatePositions writes to them.
			InitData();
			InitCamera();
			InitBoundingDistances();
			InitBoundingSpheres();
			UpdatePositions();
		}

		private void OnEnable() {
			_wasEnabled = true;
			_cullingGroup.enabled = !_forceRenderingOff;
			// Static groups never register, so their spheres stay where Start placed them.
			if (!_data._isStatic) {
				PlayerLoopModule.Add(this);
			}
		}

		private void OnDisable() {
			if (_wasEnabled) {
				_wasEnabled = false;
				_cullingGroup.enabled = false;
				if (!_data._isStatic) {
					PlayerLoopModule.Remove(this);
				}
			}
		}

		private void OnDestroy() {
			_cullingGroup?.Dispose();
		}

		private void InitData() {
			DistanceLodUtil.ApplyOverrides(_data);
			Array.Resize(ref _activeLod, _data._subgroups.Count);
		}

		private void InitCamera() {
			CameraData cameraData = CamerasModule.GetCameraData(CameraKind.Main);
			Camera camera = cameraData != null ? cameraData._camera : Camera.main;
			// When the camera module has no main camera data, this falls back to Camera.main. If
			// that is also null, reading its transform throws.
			Transform cameraTransform = cameraData != null ? cameraData._transform : camera.transform;
			_cullingGroup.targetCamera = camera;
			_cullingGroup.SetDistanceReferencePoint(cameraTransform);
		}

		private void InitBoundingDistances() {
			// With n distances there are n+1 bands. For distances {10, 30}, a sphere 5 away is in
			// band 0, one 20 away is in band 1, and one 50 away is in band 2.
			_cullingGroup.SetBoundingDistances(_data._distances);
		}

		private void InitBoundingSpheres() {
			int numGroups = _data._subgroups.Count;
			Array.Resize(ref _boundingSpheres, numGroups);
			// CullingGroup keeps a reference to this array rather than a copy, so the position
			// writes in UpdatePositions reach the group.
			_cullingGroup.SetBoundingSpheres(_boundingSpheres);
			_cullingGroup.SetBoundingSphereCount(numGroups);
			for (int i = 0; i < numGroups; i++) {
				_boundingSpheres[i].radius = _data._subgroups[i]._radius;
			}
		}

		private void UpdatePositions() {
			int numGroups = _data._subgroups.Count;
			for (int i = 0; i < numGroups; i++) {
				// TransformPoint applies the object's position, rotation and scale to each local
				// centre.
				_boundingSpheres[i].position = _ownTransform.TransformPoint(_data._subgroups[i]._localPosition);
			}
		}

		private void CullingGroupHandler(CullingGroupEvent sphere) {
			// currentDistance is the band index, and it is used directly as the LOD index.
			ChangeActiveLod(sphere.index, sphere.currentDistance);
		}

		private void ChangeActiveLod(int groupIndex, int lod) {
			DistanceLodData.Subgroup indexedSubgroup = _data._subgroups[groupIndex];
			_activeLod[groupIndex] = lod;
			ApplyActiveLod(indexedSubgroup, lod);
		}

		private void ApplyActiveLod() {
			int numGroups = _data._subgroups.Count;
			for (int i = 0; i < numGroups; i++) {
				// Subgroups beyond the recorded band array fall back to LOD 0.
				ApplyActiveLod(_data._subgroups[i], i < _activeLod.Length ? _activeLod[i] : 0);
			}
		}

		private void ApplyActiveLod(DistanceLodData.Subgroup subgroup, int lod) {
			for (int i = 0; i < subgroup._indexedRenderers.Length; i++) {
				DistanceLodData.Renderers indexedRenderers = subgroup._indexedRenderers[i];
				var renderers = indexedRenderers?._renderers;
				// Null or missing renderer lists are skipped.
				if (renderers == null) {
					continue;
				}

				foreach (Renderer renderer in renderers) {
					// A renderer is visible only when its index equals the band. With bands {10,
					// 30} and two renderer sets, band 2 hides both sets.
					renderer.forceRenderingOff = _forceRenderingOff || lod != i;
				}
			}
		}
	}
}
