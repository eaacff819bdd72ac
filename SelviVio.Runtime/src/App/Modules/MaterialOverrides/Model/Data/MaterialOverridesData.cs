/*
 * Firestore-serialized shared record of material overrides. IsActive switches all overrides on or
 * off. TextureUrls, TextureFeatures and WrapModes are parallel by index, and overrides refer to a
 * texture by its position in TextureUrls. The constructor fixes DataId to 6, the id
 * MaterialOverridesModule requests.
 */
#nullable enable

using System;
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.Runtime.App.Modules.MaterialOverrides.Model.Data
{
	[FirestoreData]
	public class MaterialOverridesData : ServerSharedData
	{
		private const int MaterialOverridesDataId = 6;

		public MaterialOverridesData()
		{
			DataId = MaterialOverridesDataId;
		}

		[FirestoreProperty]
		public bool IsActive { get; set; } = false;

		[FirestoreProperty]
		public List<MaterialSerializedData> Overrides { get; set; } = new List<MaterialSerializedData>();

		[FirestoreProperty]
		public byte[] TextureFeatures { get; set; } = SerializedData.DummyByteArray;

		[FirestoreProperty]
		public string[] TextureUrls { get; set; } = Array.Empty<string>();

		[FirestoreProperty]
		public byte[] WrapModes { get; set; } = SerializedData.DummyByteArray;
	}
}
