/*
 * Applies server-shared material overrides to avatar and scene materials and can put the originals
 * back. Materials are found by string id in two maps. One is built from AvatarsModule's asset
 * arrays and the other from every registered SceneMaterialsData; a scene entry wins over an avatar
 * entry with the same id. Any change to avatars, registered scenes or the shared
 * MaterialOverridesData goes through EnsureMaterialOverrides. That method either waits for
 * override textures to load or reapplies at once. Each reapply first copies saved originals back
 * onto the used materials, then writes the overrides' values into those materials in place.
 */
#nullable enable

using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Model.Data;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Model.DataHolders;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Loading;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using UnityEngine;
using System.Linq;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Model.Utils;

namespace SelviVio.Runtime.App.Modules.MaterialOverrides
{
	public class MaterialOverridesModule : BaseMonoModule<MaterialOverridesModule>
	{
		/// <summary>
		/// Must match the DataId set in MaterialOverridesData's constructor, because the same id is
		/// used both to request and to read the shared record.
		/// </summary>
		private const int MaterialOverridesDataId = 6;
		private const float RequestRetryDelay = 5f;

		private static readonly Dictionary<string, Material?> AvatarsMaterialById = new Dictionary<string, Material?>();
		private static readonly Dictionary<Material, string> SceneIdByMaterial = new Dictionary<Material, string>();
		private static readonly Dictionary<string, Material?> SceneMaterialById = new Dictionary<string, Material?>();

		private static readonly List<SceneMaterialsData> SceneMaterials = new List<SceneMaterialsData>();

		/// <summary>
		/// Snapshots taken before each material's first override; entries are only ever added, so a
		/// reapply can restore from them.
		/// </summary>
		private static readonly Dictionary<string, Material> OriginalMaterialById = new Dictionary<string, Material>();

		private static MaterialOverridesData MaterialOverrides => GetMaterialOverrides();

		static MaterialOverridesModule()
		{
			AvatarsModule.OnAvatarsAssetsChanged += AvatarsAssetsHandler;

			SharedModel.DataEvents.AddHandler<MaterialOverridesData>(MaterialOverridesHandler);
		}

		protected void OnDisable()
		{
			// In the editor the saved originals are copied back onto the materials when this
			// module is disabled; builds skip this step.
			if (Application.isEditor)
			{
				RestoreOriginalMaterials();
			}
		}

		public static void Activate()
		{
			// Requests shared record 6, retrying every 5 seconds until it succeeds, then applies
			// whatever record is current now. A later arrival comes back through
			// MaterialOverridesHandler.
			CommunicationSystem.RequestSharedUntilSuccess<MaterialOverridesData>(MaterialOverridesDataId, RequestRetryDelay);

			ProcessAvatarsMaterials();

			EnsureMaterialOverrides();
		}

		private static MaterialOverridesData GetMaterialOverrides()
		{
			return SharedModel.GetOrInitServer<MaterialOverridesData>(MaterialOverridesDataId);
		}

		private static void ProcessAvatarsMaterials()
		{
			AvatarsMaterialById.Clear();

			if (AvatarsModule.AvatarsAssets != null)
			{
				string[] keys = AvatarsModule.AvatarsAssets._materialObjectsKeys;
				MaterialObject[] values = AvatarsModule.AvatarsAssets._materialObjects;

				// Keys and materials are paired by index: with 5 keys and 3 materials, only the
				// first 3 ids are mapped. A missing material object or data gives a null entry,
				// whose id is still listed by GetAvatarsMaterialsIds.
				int count = Mathf.Min(keys.Length, values.Length);

				for (int i = 0; i < count; i++)
				{
					AvatarsMaterialById[keys[i]] = values[i]?._data?._material;
				}
			}
		}

		public static void Register(SceneMaterialsData data)
		{
			SceneMaterials.EnsureAdded(data);

			ProcessSceneMaterials();
			EnsureMaterialOverrides();
		}

		public static void Unregister(SceneMaterialsData data)
		{
			SceneMaterials.Remove(data);

			ProcessSceneMaterials();
			EnsureMaterialOverrides();
		}

		private static void ProcessSceneMaterials()
		{
			SceneIdByMaterial.Clear();
			SceneMaterialById.Clear();

			// Both maps are rebuilt from scratch across all registered holders. When two entries
			// share an id or a material, the one enumerated later replaces the earlier one. Pairs
			// lacking an id or a material are skipped.
			foreach (SceneMaterialsData.SceneMaterial sceneMaterial in SceneMaterials.SelectMany(data => data._sceneMaterials))
			if (sceneMaterial._id != null && sceneMaterial._material != null)
			{
				SceneIdByMaterial[sceneMaterial._material] = sceneMaterial._id;
				SceneMaterialById[sceneMaterial._id] = sceneMaterial._material;
			}
		}

		public static IReadOnlyCollection<string> GetAvatarsMaterialsIds()
		{
			return AvatarsMaterialById.Keys;
		}

		public static IReadOnlyCollection<string> GetScenesMaterialsIds()
		{
			return SceneMaterialById.Keys;
		}

		public static Material? GetOriginalMaterial(string id, bool fallbackToUsed = false)
		{
			if (OriginalMaterialById.TryGetValue(id, out Material original))
			{
				return original;
			}

			if (!fallbackToUsed)
			{
				return null;
			}

			return GetUsedMaterial(id);
		}

		public static Material? GetUsedMaterial(string id)
		{
			if (SceneMaterialById.TryGetValue(id, out Material? materialFromScene))
			{
				return materialFromScene;
			}

			return AvatarsMaterialById.TryGetValue(id, out Material? materialFromAvatar) ? materialFromAvatar : null;
		}

		public static bool TryGetSceneMaterialId(Material material, out string id)
		{
			return SceneIdByMaterial.TryGetValue(material, out id);
		}

		private static void ApplyMaterialOverrides()
		{
			// Restoring first means that overrides removed from the record, or a record that has
			// been deactivated, leave the materials back at their originals.
			RestoreOriginalMaterials();

			if (MaterialOverrides.IsActive)
			{
				MaterialOverrides.Overrides.ForEach(ApplyMaterialOverride);
			}
		}

		private static void ApplyMaterialOverride(MaterialSerializedData data)
		{
			string id = data.Id;
			Material? material = GetUsedMaterial(data.Id);

			if (material != null)
			{
				// The snapshot is taken before the first SetForMaterial on this id and kept
				// afterwards, so later passes restore to the pre-override state.
				EnsureOriginalMaterialSaved(id, material);

				SetForMaterial(material, data);
			}
		}

		private static void EnsureOriginalMaterialSaved(string id, Material material)
		{
			if (!OriginalMaterialById.ContainsKey(id))
			{
				OriginalMaterialById[id] = material.InstantiateKeepName();
			}
		}

		private static void RestoreOriginalMaterials()
		{
			foreach (KeyValuePair<string, Material> pair in OriginalMaterialById)
			{
				RestoreOriginalMaterial(pair.Key, pair.Value);
			}
		}

		private static void RestoreOriginalMaterial(string id)
		{
			Material? original = GetOriginalMaterial(id);

			if (original != null)
			{
				RestoreOriginalMaterial(id, original);
			}
		}

		private static void RestoreOriginalMaterial(string id, Material original)
		{
			Material? material = GetUsedMaterial(id);

			if (material != null)
			{
				material.CopyPropertiesFromMaterial(original);
			}
		}

		public static void EnsureMaterialOverrides(bool toLoadTextures = true)
		{
			// Textures are waited for only when overrides are active and list at least one URL.
			// Otherwise the overrides are applied at once and any pending wait for
			// ApplyMaterialOverrides is stopped.
			if (toLoadTextures && MaterialOverrides.IsActive &&
			    MaterialOverrides.TextureUrls.Length > 0)
			{
				LoadOverrideTextures();

				// ApplyMaterialOverrides is handed to LoadingService as the callback for this URL
				// list instead of being run now.
				LoadingService.StartWaiting(MaterialOverrides.TextureUrls, ApplyMaterialOverrides);
			}
			else
			{
				ApplyMaterialOverrides();

				LoadingService.StopWaiting(ApplyMaterialOverrides);
			}
		}

		public static void LoadOverrideTextures()
		{
			byte[] features = MaterialOverrides.TextureFeatures;
			byte[] wrapModes = MaterialOverrides.WrapModes;
			string[] textureUrls = MaterialOverrides.TextureUrls;

			// Entry i of TextureFeatures and WrapModes describes URL i; each is read through
			// GetOrDefault and cast to its enum. Empty URLs are not loaded.
			for (int i = 0, c = textureUrls.Length; i < c; i++)
			{
				string url = textureUrls[i];

				TextureFeatures feature = (TextureFeatures)features.GetOrDefault(i);
				WrapModes wrapMode = (WrapModes)wrapModes.GetOrDefault(i);

				if (url.Length > 0)
				{
					LoadingService.Load(url, feature, wrapMode);
				}
			}
		}

		public static void PreviewMaterialOverride(MaterialSerializedData data)
		{
			RestoreOriginalMaterial(data.Id);

			ApplyMaterialOverride(data);
		}

		private static void AvatarsAssetsHandler()
		{
			ProcessAvatarsMaterials();

			EnsureMaterialOverrides();
		}

		private static void MaterialOverridesHandler(MaterialOverridesData data)
		{
			EnsureMaterialOverrides();
		}

		private static void SetForMaterial(Material material, MaterialSerializedData data)
		{
			Shader shader = material.shader;

			// Texture, offset and scale all use IndicesTexture. For each texture property,
			// ValuesTextureIndices holds one entry, while ValuesTextureOffset and
			// ValuesTextureScale hold two floats each.
			SetForMaterial(shader, data.IndicesColor, data.ValuesColor, GetColorFrom, material.SetColor);

			SetForMaterial(shader, data.IndicesFloat, data.ValuesFloat, GetFrom, material.SetFloat);
			SetForMaterial(shader, data.IndicesInt, data.ValuesInt, GetFrom, material.SetInt);

			SetForMaterial(shader, data.IndicesTexture, data.ValuesTextureIndices, GetTextureFrom, material.SetTexture);
			SetForMaterial(shader, data.IndicesTexture, data.ValuesTextureOffset, GetVector2From, material.SetTextureOffset);
			SetForMaterial(shader, data.IndicesTexture, data.ValuesTextureScale, GetVector2From, material.SetTextureScale);

			SetForMaterial(shader, data.IndicesVector, data.ValuesVector, GetVector4From, material.SetVector);
		}

		/// <summary>
		/// Position i in indices picks the shader property (through ShaderPropertiesUtil.GetId) and
		/// also the slot that func reads from values. For example, indices [3, 7] set the property
		/// at index 3 from slot 0 and the one at index 7 from slot 1.
		/// </summary>
		private static void SetForMaterial<T0, T1>(Shader shader, IReadOnlyList<int> indices, T0 values, Func<int, T0, T1> func, Action<int, T1> action)
		{
			for (int i = 0, c = indices.Count; i < c; i++)
			{
				int index = indices[i];
				int id = ShaderPropertiesUtil.GetId(shader, index);
				T1 value = func.Invoke(i, values);

				action.Invoke(id, value);
			}
		}

		private static Color GetColorFrom(int i, byte[] bytes)
		{
			// Colors are packed as four bytes each in RGBA order, so color 2 uses bytes 8 to 11.
			return new Color32(bytes[i * 4], bytes[i * 4 + 1], bytes[i * 4 + 2], bytes[i * 4 + 3]);
		}

		private static T GetFrom<T>(int i, T[] values)
		{
			return values[i];
		}

		private static Texture? GetTextureFrom(int i, short[] textureIndices)
		{
			string[] urls = MaterialOverrides.TextureUrls;
			short index = textureIndices[i];

			// The stored short indexes TextureUrls. An out-of-range index gives a null texture;
			// otherwise the result is whatever LoadingService has loaded for that URL.
			return urls.HasElementAt(index) ? LoadingService.GetLoaded(urls[index]) : null;
		}

		private static Vector2 GetVector2From(int i, float[] values)
		{
			// Two floats per entry, so entry 1 reads values 2 and 3.
			return new Vector2(values[i * 2], values[i * 2 + 1]);
		}

		private static Vector4 GetVector4From(int i, float[] values)
		{
			// Four floats per entry, so entry 1 reads values 4 to 7.
			return new Vector4(values[i * 4], values[i * 4 + 1], values[i * 4 + 2], values[i * 4 + 3]);
		}
	}
}
