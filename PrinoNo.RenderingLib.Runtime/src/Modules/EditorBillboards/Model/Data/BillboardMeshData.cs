/*
 * A serializable record of bake settings: camera size and height, depth offset, material index,
 * and angle and state counts.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Data;

namespace PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Model.Data
{
	[Serializable]
	public class BillboardMeshData
	{
		public float _cameraSize;
		public float _cameraY;
		public float _linearDepthOffset;
		public int _materialIndex;
		public int _numAngles;
		public int _numStates;
		/// <summary>
		/// This array has a single slot, and that slot starts null.
		/// </summary>
		public SerializableList<Sprite>[] _allSprites = new SerializableList<Sprite>[1];
	}
}
