/*
 * Builds the flat render description of an avatar from its customization. SetFrom clears the
 * visualization's lists, then appends the data of each visible item, one entry per material slot.
 * A predefined avatar replaces the individually chosen parts. For each slot it works out three
 * colors from special-kind colors, per-item colors and defaults, and records separate colors only
 * when one of them differs from the default.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using static SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data.MaterialData;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Utils
{
	public static class AvatarVisualizationUtil
	{
		#region Constants

		/// <summary>
		/// Number of colors handled per coloring. Each coloring's _defaultColors and _colorizeKinds
		/// must have at least this many entries.
		/// </summary>
		private const int BILLBOARD_COLORS_LENGTH = 3;

		#endregion

		#region Public Methods

		public static void ResetVisualization(AvatarVisualizationData data)
		{
			data.BillboardCustomFrags.Clear();
			data.BillboardParts.Clear();
			data.OwnColors.Clear();
			data.MaterialDataIndices.Clear();
			data.MeshesDataIndices.Clear();
			data.UseOwnMaterials.Clear();
		}

		public static void SetFrom(AvatarVisualizationData data,
			AvatarCustomizationData customization) // NOTE: clears before assignment
		{
			ResetVisualization(data);
			AddFrom(data, customization);
		}

		#endregion

		#region Private Methods

		private static void AddFrom(AvatarVisualizationData data,
			AvatarCustomizationData customization)
		{
			// The blend shape array is assigned by reference, not copied.
			data.BlendShapes = customization.UseBlendShapes ? customization.BlendShapes : System.Array.Empty<byte>();
			data.PrefabIndex = customization.PrefabIndex;

			// Only the listed parts are added. Eyes and nails are not added as items; they only
			// redirect material indices in CorrectIndexIfNeed.
			if (customization.PredefinedAvatars.Count > 0)
			{
				AddItems(data, customization, customization.PredefinedAvatars);
			}
			else
			{
				AddItems(data, customization, customization.BodyPieces);
				AddItems(data, customization, customization.Clothes.AllElems);
				AddItems(data, customization, customization.Haircuts);
				AddItems(data, customization, customization.Heads);
			}
		}

		private static void AddItem<T>(AvatarVisualizationData data,
			AvatarCustomizationData customization, T item) where T : AvatarsAssetsData.BaseAvatarItemData
		{
			var itemColorizers = item._colorings;
			var itemColorizerKinds = item._customColorizeKinds;
			var itemMaterialDataIndices = item._materialDataIndices;
			customization.ColorsByItemId.TryGetValue(item._id, out var itemColors);
			data.BillboardParts.AddRange(item._billboardParts);
			data.MeshesDataIndices.AddRange(item._meshesDataIndices);

			// _colorings is read in step with _materialDataIndices, so it must be at least as
			// long.
			for (var i = 0; i < itemMaterialDataIndices.Length; i++)
			{
				var usingColorizer = itemColorizers[i];
				var itemMaterialDataIndex = itemMaterialDataIndices[i];
				var useOwnMaterial = false;

				// Nails are corrected after eyes, so a coloring containing both kinds ends up with
				// the nails material index.
				CorrectIndexIfNeed(ref itemMaterialDataIndex, usingColorizer, ColorizeKind.Eyes, customization.Eyes);
				CorrectIndexIfNeed(ref itemMaterialDataIndex, usingColorizer, ColorizeKind.Nails, customization.Nails);

				for (var j = 0; j < BILLBOARD_COLORS_LENGTH; j++)
				{
					var defaultColor = usingColorizer._defaultColors[j];
					var curColor = defaultColor;
					var kind = usingColorizer._colorizeKinds[j];

					// Kinds at or above Skin take a special-kind color when one is set. Otherwise
					// the per-item colors are matched by the kind's position in
					// _customColorizeKinds.
					if (kind >= ColorizeKind.Skin &&
					    customization.ColorBySpecialKind.TryGetValue(kind, out var specialColor))
					{
						curColor = specialColor;
					}
					else if (itemColors != null)
					{
						var itemColorIndex = System.Array.IndexOf(itemColorizerKinds, kind);

						if (itemColorIndex >= 0 && itemColorIndex < itemColors.Length)
						{
							curColor = itemColors[itemColorIndex];
						}
					}

					// A slot needs its own material once any of its three colors differs from the
					// default.
					useOwnMaterial = useOwnMaterial || curColor != defaultColor;
					ColorsBuffer[j] = curColor;
				}

				data.MaterialDataIndices.Add(itemMaterialDataIndex);
				data.UseOwnMaterials.Add(useOwnMaterial);

				if (!useOwnMaterial)
				{
					continue;
				}

				// OwnColors gets three entries only for flagged slots, so readers must walk
				// UseOwnMaterials to find offsets. For flags false, true, true, OwnColors has 6
				// entries: slot 1 at 0–2 and slot 2 at 3–5.
				data.OwnColors.AddRange(ColorsBuffer);
			}
		}

		private static void AddItems<T>(AvatarVisualizationData data,
			AvatarCustomizationData customization, IEnumerable<T> items) where T : AvatarsAssetsData.BaseAvatarItemData
		{
			foreach (var item in items)
			{
				AddItem(data, customization, item);
			}
		}

		private static bool Contains(ColoringData coloring, ColorizeKind kind)
		{
			return System.Array.IndexOf(coloring._colorizeKinds, kind) >= 0;
		}

		/// <summary>
		/// When the coloring uses the given kind and at least one such item is chosen, the slot
		/// takes the first chosen item's first material index.
		/// </summary>
		private static void CorrectIndexIfNeed<T>(ref short index, ColoringData coloring,
			ColorizeKind kind, IReadOnlyList<T> items) where T : AvatarsAssetsData.BaseAvatarItemData
		{
			if (items.Count <= 0 || !Contains(coloring, kind))
			{
				return;
			}

			index = items[0]._materialDataIndices[0];
		}

		#endregion

		#region Private Types & Data

		/// <summary>
		/// Scratch colors for one slot. AddRange copies the Color values out, so the buffer can be
		/// overwritten for the next slot.
		/// </summary>
		private static readonly Color[] ColorsBuffer = new Color[BILLBOARD_COLORS_LENGTH];

		#endregion
	}
}
