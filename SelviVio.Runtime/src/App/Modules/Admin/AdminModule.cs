/*
 * Renders 128x128 material thumbnails by placing a colliderless quad far below the scene and
 * baking it with a downward orthographic camera. Thumbnails come from a texture pool and are
 * cached per material: GetThumbnail bakes only new entries unless asked to re-bake, changing the
 * lighting factor re-bakes every cached one, and releasing returns all textures to the pool. It
 * also raises an event asking for the admin view.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.RenderingLib.Runtime.Modules.Environment;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.RenderingLib.Runtime.Model;
using System;
using System.Collections.Generic;

namespace SelviVio.Runtime.App.Modules.Admin
{
	public class AdminModule : BaseModule<AdminModule>
	{
		public static event Action OnWantShowAdmin = () => { };
		public static float BakingLighting { get; private set; } = 1;

		private const float OrthographicSize = 0.5f;
		private const int ThumbnailSize = 128;
		
		private static readonly Vector3 BakingCameraPosition = Vector3.down * 10000f;
		private static readonly Quaternion BakingCameraRotation = Quaternion.LookRotation(Vector3.down);
		private static readonly Pose BakingCameraPose = new Pose(BakingCameraPosition, BakingCameraRotation);
		private static readonly Dictionary<Material, Texture2D> ThumbnailByMaterial = new Dictionary<Material, Texture2D>();
		
		private static Renderer _rendererBakingQuad;
		
		private static Renderer RendererBakingQuad
		{
			get
			{
				// Unity's null check also catches a destroyed quad, so the quad is recreated on
				// demand.
				if (_rendererBakingQuad == null)
				{
					_rendererBakingQuad = CreateBakingQuad();
				}

				return _rendererBakingQuad;
			}
		}
		
		public static void ChangeBakingLighting(float value)
		{
			BakingLighting = value;

			foreach (var item in ThumbnailByMaterial)
			{
				BakeThumbnail(item.Key, item.Value);
			}
		}
		
		public static Texture2D GetThumbnail(Material material, bool reBake = false)
		{
			var thumbnail = GetOrAddThumbnail(material, out var wasAdded);

			if (wasAdded || reBake)
			{
				BakeThumbnail(material, thumbnail);
			}

			return thumbnail;
		}
		
		public static void DispatchWantShowAdmin()
		{
			OnWantShowAdmin();
		}
		
		public static void ReleaseBakedThumbnails()
		{
			foreach (var item in ThumbnailByMaterial)
			{
				PoolTextures.Release(item.Value);
			}

			ThumbnailByMaterial.Clear();
		}

		private static void BakeThumbnail(Material material, Texture2D thumbnail)
		{
			var rendererBakingQuad = RendererBakingQuad;
			var bakingQuadTransform = rendererBakingQuad.transform;
			var light = EnvironmentModule.GetMainLight();
			var lightIntensity = light != null ? light.intensity : 1f;
			// The main light is scaled by the baking factor only for the render and restored
			// afterwards, e.g. intensity 2 and factor 0.5 bake at 1; with no main light, 1 is used
			// and nothing is changed.
			var chosenIntensity = lightIntensity * BakingLighting;
			
			SetIntensity(light, chosenIntensity);

			// The quad sits one unit along the camera's forward, at y = -10001, with the camera's
			// rotation.
			bakingQuadTransform.position = BakingCameraPosition + BakingCameraPose.forward;
			bakingQuadTransform.rotation = BakingCameraRotation;
			
			rendererBakingQuad.sharedMaterial = material;
			rendererBakingQuad.enabled = true;
			
			CamerasModule.BakeTo(thumbnail, BakingCameraPose, OrthographicSize, RenderingModel.QualityAa);
			
			// The quad is hidden and its material cleared after each bake, so it is not drawn
			// outside baking.
			rendererBakingQuad.enabled = false;
			rendererBakingQuad.sharedMaterial = null;
			
			SetIntensity(light, lightIntensity);
		}
		
		private static Renderer CreateBakingQuad()
		{
			var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
			var collider = go.GetComponent<Collider>();
			var renderer = go.GetComponent<Renderer>();

			// The quad's collider is removed; only its renderer is used.
			UnityEngine.Object.Destroy(collider);

			return renderer;
		}
		
		private static Texture2D GetOrAddThumbnail(Material material, out bool wasAdded)
		{
			ThumbnailByMaterial.TryGetValue(material, out var thumbnail);
			// A missing entry, or a destroyed texture, which Unity compares as null, counts as
			// new, so a pooled texture is taken and cached.
			wasAdded = thumbnail == null;

			if (wasAdded)
			{
				thumbnail = PoolTextures.Get(ThumbnailSize, ThumbnailSize, TextureFormat.ARGB32, false);
				ThumbnailByMaterial[material] = thumbnail;
			}

			return thumbnail;
		}

		private static void SetIntensity(Light light, float intensity)
		{
			if (light != null)
			{
				light.intensity = intensity;
			}
		}
	}
}
