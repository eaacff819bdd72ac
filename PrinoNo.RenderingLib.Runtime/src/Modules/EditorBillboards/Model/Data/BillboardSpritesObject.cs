/*
 * A ScriptableObject that holds sprite atlases and shared angle and state counts.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;

namespace PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Model.Data
{
	public class BillboardSpritesObject : ScriptableObject
	{
		[Serializable]
		public class Mesh
		{
			public string _id;
			public float _linearDepthOffset;
			public int _materialIndex;
			public string _name;
			public Sprite[] _sprites = Array.Empty<Sprite>();
		}

		public int _numAngles;
		public int _numStates;
		public SpriteAtlas[] _spriteAtlases;
		public Mesh[] _meshes = Array.Empty<Mesh>();
	}
}
