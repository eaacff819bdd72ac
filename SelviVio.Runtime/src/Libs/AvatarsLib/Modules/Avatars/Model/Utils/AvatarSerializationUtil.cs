/*
 * Converts an avatar customization to a compact byte array and back. Serialize and Deserialize
 * walk the same fixed sequence: blend shapes, prefab index, eight item lists, colors per special
 * kind, then colors per item id. Each item is stored either by its _id or by its position in the
 * matching source array, depending on Mode. Deserialize threads a single read position through
 * every helper by ref, so the read order must stay identical to the write order. Serialization
 * reuses one static buffer.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Utils
{
	public static class AvatarSerializationUtil
	{
		#region Nested Types

		/// <summary>
		/// Ids stores each item's _id through BytesUtil's int form. Indices stores the item's
		/// position in its source array as a short, so it only decodes correctly if both ends hold
		/// those arrays in the same order.
		/// </summary>
		private enum Mode
		{
			Ids,
			Indices
		}

		#endregion

		#region Public Methods

		public static void DeserializeByIds(AvatarCustomizationData customization, AvatarCustomizerData customizer,
			byte[] bytes)
		{
			Deserialize(customization, customizer, bytes, Mode.Ids);
		}

		public static void DeserializeByIndices(AvatarCustomizationData customization, AvatarCustomizerData customizer,
			byte[] bytes)
		{
			Deserialize(customization, customizer, bytes, Mode.Indices);
		}

		public static byte[] SerializeByIds(AvatarCustomizationData customization,
			AvatarCustomizerData customizer)
		{
			return Serialize(customization, customizer, Mode.Ids);
		}

		public static byte[] SerializeByIndices(AvatarCustomizationData customization,
			AvatarCustomizerData customizer)
		{
			return Serialize(customization, customizer, Mode.Indices);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Items are appended to whatever the customization's collections already hold. Body pieces
		/// and heads resolve against customization.GroupBodyPieces and GroupHeads rather than the
		/// shared assets, so in Indices mode those arrays must match the ones used when writing.
		/// </summary>
		private static void Deserialize(AvatarCustomizationData customization, AvatarCustomizerData customizer,
			byte[] bytes, Mode mode)
		{
			var assets = customizer.AvatarsAssets;
			var pos = 0;

			DeserializeBlendShapes(customization, bytes, ref pos);
			DeserializePrefabIndex(customization, bytes, ref pos);
			DeserializeItems(customization.BodyGroups, assets._bodyGroups, mode, bytes, ref pos);
			DeserializeItems(customization.BodyPieces, customization.GroupBodyPieces, mode, bytes, ref pos);
			DeserializeItems(customization.Clothes, assets._clothes, mode, bytes, ref pos);
			DeserializeItems(customization.Eyes, assets._eyes, mode, bytes, ref pos);
			DeserializeItems(customization.Haircuts, assets._haircuts, mode, bytes, ref pos);
			DeserializeItems(customization.Heads, customization.GroupHeads, mode, bytes, ref pos);
			DeserializeItems(customization.Nails, assets._nails, mode, bytes, ref pos);
			DeserializeItems(customization.PredefinedAvatars, assets._predefinedAvatars, mode, bytes, ref pos);
			DeserializeColorBySpecialKind(customization, bytes, ref pos);
			DeserializeColorsByItemId(customization, bytes, ref pos);
		}

		/// <summary>
		/// Starts from the default blend shapes, then overwrites the first length entries with
		/// stored values. Values beyond the array's length are still read, which keeps the position
		/// aligned, but they are dropped.
		/// </summary>
		private static void DeserializeBlendShapes(AvatarCustomizationData customization, byte[] bytes, ref int pos)
		{
			var defaultBlendShapes = AvatarsConstants.DefaultBlendShape;
			Array.Copy(defaultBlendShapes, customization.BlendShapes, AvatarsConstants.NumBlendShapes);

			var length = DeserializeByte(bytes, ref pos);
			for (var i = 0; i < length; i++)
			{
				var index = DeserializeByte(bytes, ref pos);
				if (customization.BlendShapes.Length > i)
				{
					customization.BlendShapes[i] = index;
				}
			}

			// An empty blend shape block marks the avatar as using the defaults. This mirrors
			// SerializeBlendShapes, which writes length 0 when UseBlendShapes is false.
			customization.UseBlendShapes = length > 0;
		}

		/// <summary>
		/// Advances the position even past the end of the data and yields 0 there. For example,
		/// with 3 bytes and pos 3, pos becomes 4, 3 &gt;= 4 fails, and the result is 0. Truncated
		/// input therefore decodes as zero counts instead of throwing.
		/// </summary>
		private static byte DeserializeByte(byte[] bytes, ref int pos)
		{
			pos += 1;
			return bytes.Length >= pos ? bytes[pos - 1] : (byte)0;
		}

		/// <summary>
		/// A color is taken only when all four channel bytes are present. Otherwise it falls back
		/// to opaque white. Either way the position moves by 4.
		/// </summary>
		private static Color32 DeserializeColor(byte[] bytes, ref int pos)
		{
			var color = new Color32(255, 255, 255, 255);
			var isValid = bytes.Length >= pos + 4;

			color.r = isValid ? bytes[pos + 0] : (byte)255;
			color.g = isValid ? bytes[pos + 1] : (byte)255;
			color.b = isValid ? bytes[pos + 2] : (byte)255;
			color.a = isValid ? bytes[pos + 3] : (byte)255;

			pos += 4;

			return color;
		}

		/// <summary>
		/// Each entry is a kind byte followed by an RGBA color. A repeated kind overwrites the
		/// earlier value in the dictionary.
		/// </summary>
		private static void DeserializeColorBySpecialKind(AvatarCustomizationData customization, byte[] bytes,
			ref int pos)
		{
			var count = DeserializeByte(bytes, ref pos);

			for (var i = 0; i < count; i++)
			{
				var index = DeserializeByte(bytes, ref pos);
				var color = DeserializeColor(bytes, ref pos);
				var kind = (ColorizeKind)index;
				customization.ColorBySpecialKind[kind] = color;
			}
		}

		/// <summary>
		/// Each entry is the item id, a color count byte, then that many RGBA colors. The Color32
		/// values are converted to Color as they are stored in the pooled array, and a repeated id
		/// replaces the earlier array.
		/// </summary>
		private static void DeserializeColorsByItemId(AvatarCustomizationData customization, byte[] bytes, ref int pos)
		{
			var count = DeserializeByte(bytes, ref pos);

			for (var i = 0; i < count; i++)
			{
				var itemId = BytesUtil.DeserializeInt(bytes, ref pos);
				var colorsCount = DeserializeByte(bytes, ref pos);
				var colors = PoolArrays<Color>.Get(colorsCount);

				for (var j = 0; j < colorsCount; j++)
				{
					colors[j] = DeserializeColor(bytes, ref pos);
				}

				customization.ColorsByItemId[itemId] = colors;
			}
		}

		/// <summary>
		/// In Ids mode the first asset with a matching _id is added, and an unknown id is skipped
		/// after its bytes are consumed. In Indices mode a negative or out-of-range index is
		/// skipped, which covers the -1 written for items missing from their array.
		/// </summary>
		private static void DeserializeItem<T>(ICollection<T> items, T[] all, Mode mode, byte[] bytes, ref int pos)
			where T : AvatarsAssetsData.BaseItemData
		{
			if (mode == Mode.Ids)
			{
				var id = BytesUtil.DeserializeInt(bytes, ref pos);

				foreach (var it in all)
				{
					if (it._id != id)
					{
						continue;
					}

					items.Add(it);
					break;
				}
			}
			else
			{
				var index = BytesUtil.DeserializeShort(bytes, ref pos);

				if (index >= 0 && all.Length > index)
				{
					items.Add(all[index]);
				}
			}
		}

		private static void DeserializeItems<T>(ICollection<T> items, T[] all, Mode mode, byte[] bytes, ref int pos)
			where T : AvatarsAssetsData.BaseItemData
		{
			var count = DeserializeByte(bytes, ref pos);

			for (var i = 0; i < count; i++)
			{
				DeserializeItem(items, all, mode, bytes, ref pos);
			}
		}

		private static void DeserializePrefabIndex(AvatarCustomizationData customization, byte[] bytes, ref int pos)
		{
			customization.PrefabIndex = BytesUtil.DeserializeShort(bytes, ref pos);
		}

		/// <summary>
		/// The shared buffer is cleared first so each call returns only its own bytes. ToArray
		/// copies the contents, so the returned array is not affected when the buffer is reused by
		/// the next call.
		/// </summary>
		private static byte[] Serialize(AvatarCustomizationData customization,
			AvatarCustomizerData customizer, Mode mode)
		{
			BytesBuffer.Clear();

			SerializeBlendShapes(BytesBuffer, customization);
			// Prefab index is written directly, matching DeserializePrefabIndex's read at the same
			// point in the sequence.
			BytesUtil.SerializeShort(BytesBuffer, customization.PrefabIndex);
			SerializeItems(BytesBuffer, customization.BodyGroups, customization, customizer, mode);
			SerializeItems(BytesBuffer, customization.BodyPieces, customization, customizer, mode);
			// Clothes are enumerated through AllElems here, while Deserialize adds them to the
			// Clothes collection itself.
			SerializeItems(BytesBuffer, customization.Clothes.AllElems, customization, customizer, mode);
			SerializeItems(BytesBuffer, customization.Eyes, customization, customizer, mode);
			SerializeItems(BytesBuffer, customization.Haircuts, customization, customizer, mode);
			SerializeItems(BytesBuffer, customization.Heads, customization, customizer, mode);
			SerializeItems(BytesBuffer, customization.Nails, customization, customizer, mode);
			SerializeItems(BytesBuffer, customization.PredefinedAvatars, customization, customizer, mode);
			SerializeColorBySpecialKind(BytesBuffer, customization);
			SerializeColorsByItemId(BytesBuffer, customization);

			return BytesBuffer.ToArray();
		}

		/// <summary>
		/// When blend shapes are disabled, only a zero length byte is written. The length is cast
		/// to byte, so it wraps above 255.
		/// </summary>
		private static void SerializeBlendShapes(List<byte> bytes, AvatarCustomizationData customization)
		{
			var blendShapes = customization.UseBlendShapes ? customization.BlendShapes : Array.Empty<byte>();
			SerializeByte(bytes, (byte)blendShapes.Length);
			bytes.AddRange(blendShapes);
		}

		private static void SerializeByte(ICollection<byte> bytes, byte value)
		{
			bytes.Add(value);
		}

		/// <summary>
		/// The implicit Color to Color32 conversion clamps each channel to 0–1 and scales it to
		/// 0–255, so a channel of 1.0 is written as 255.
		/// </summary>
		private static void SerializeColor(ICollection<byte> bytes, Color color)
		{
			Color32 color32 = color;
			bytes.Add(color32.r);
			bytes.Add(color32.g);
			bytes.Add(color32.b);
			bytes.Add(color32.a);
		}

		/// <summary>
		/// The count and each ColorizeKind key are cast to byte, matching the single-byte reads in
		/// DeserializeColorBySpecialKind.
		/// </summary>
		private static void SerializeColorBySpecialKind(ICollection<byte> bytes, AvatarCustomizationData customization)
		{
			SerializeByte(bytes, (byte)customization.ColorBySpecialKind.Count);

			foreach (var pair in customization.ColorBySpecialKind)
			{
				SerializeByte(bytes, (byte)pair.Key);
				SerializeColor(bytes, pair.Value);
			}
		}

		private static void SerializeColorsByItemId(List<byte> bytes, AvatarCustomizationData customization)
		{
			SerializeByte(bytes, (byte)customization.ColorsByItemId.Count);

			foreach (var pair in customization.ColorsByItemId)
			{
				var colors = pair.Value;
				var itemId = pair.Key;

				BytesUtil.SerializeInt(bytes, itemId);
				SerializeByte(bytes, (byte)colors.Length);

				foreach (var color in colors)
				{
					SerializeColor(bytes, color);
				}
			}
		}

		private static void SerializeItem<T>(List<byte> bytes, T item, AvatarCustomizationData customization,
			AvatarCustomizerData customizer, Mode mode) where T : AvatarsAssetsData.BaseItemData
		{
			if (mode == Mode.Ids)
			{
				BytesUtil.SerializeInt(bytes, item._id);
			}
			else
			{
				SerializeItemIndex(bytes, item, customization, customizer.AvatarsAssets);
			}
		}

		/// <summary>
		/// Picks the lookup array from the item's runtime type. Body pieces and heads are looked up
		/// in the customization's group arrays and all other items in the shared assets. An item
		/// not found gets -1 from Array.IndexOf, and an unmatched type writes 0.
		/// </summary>
		private static void SerializeItemIndex<T>(List<byte> bytes, T item, AvatarCustomizationData customization,
			AvatarsAssetsData assets) where T : AvatarsAssetsData.BaseItemData
		{
			var index = item switch
			{
				AvatarsAssetsData.BodyGroupData itemData => Array.IndexOf(assets._bodyGroups, itemData),
				AvatarsAssetsData.BodyPieceData itemData => Array.IndexOf(customization.GroupBodyPieces, itemData),
				AvatarsAssetsData.ClothingData itemData => Array.IndexOf(assets._clothes, itemData),
				AvatarsAssetsData.EyesData itemData => Array.IndexOf(assets._eyes, itemData),
				AvatarsAssetsData.HaircutData itemData => Array.IndexOf(assets._haircuts, itemData),
				AvatarsAssetsData.HeadData itemData => Array.IndexOf(customization.GroupHeads, itemData),
				AvatarsAssetsData.NailsData itemData => Array.IndexOf(assets._nails, itemData),
				AvatarsAssetsData.PredefinedAvatarData itemData => Array.IndexOf(assets._predefinedAvatars, itemData),
				_ => 0
			};

			BytesUtil.SerializeShort(bytes, (short)index);
		}

		/// <summary>
		/// The count is written as a byte, so a list of 256 items would be recorded as 0 while all
		/// of its items are still written.
		/// </summary>
		private static void SerializeItems<T>(List<byte> bytes, IReadOnlyCollection<T> items,
			AvatarCustomizationData customization, AvatarCustomizerData customizer, Mode mode)
			where T : AvatarsAssetsData.BaseItemData
		{
			SerializeByte(bytes, (byte)items.Count);

			foreach (var item in items)
			{
				SerializeItem(bytes, item, customization, customizer, mode);
			}
		}

		#endregion

		#region Private Types & Data

		/// <summary>
		/// Reused by every Serialize call to avoid a fresh list per call. Its contents are valid
		/// only until the next Serialize call starts.
		/// </summary>
		private static readonly List<byte> BytesBuffer = new List<byte>();

		#endregion
	}
}
