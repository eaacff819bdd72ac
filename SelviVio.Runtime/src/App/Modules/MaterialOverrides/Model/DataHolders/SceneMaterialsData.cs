/*
 * Serializable list of id and material pairs that a scene registers so its materials can be
 * overridden by id.
 */
#nullable enable

using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Runtime.App.Modules.MaterialOverrides.Model.DataHolders
{
	[Serializable]
	public class SceneMaterialsData
	{
		public List<SceneMaterial> _sceneMaterials = new List<SceneMaterial>();

		[Serializable]
		public class SceneMaterial
		{
			public Material? _material;

			public string _id = string.Empty;
		}
	}
}
