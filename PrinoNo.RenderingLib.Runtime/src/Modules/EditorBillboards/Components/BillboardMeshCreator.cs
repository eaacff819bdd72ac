/*
 * Holds the settings for baking a renderer into billboard images, such as angle count, camera size
 * and height, depth offset, animation states, sub-mesh flags and texture size. It also keeps a
 * cache of baked textures and an asset to save into.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Model.Data;
using Renderer = UnityEngine.Renderer;

namespace PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Components
{
	public sealed class BillboardMeshCreator : MonoBehaviour
	{
		[Serializable]
		public class State
		{
			public int _layer;
			public float _normalizedTime = 1f;
			public string _stateName = string.Empty;
		}

		public class BakedTextures
		{
			/// <summary>
			/// There is one slot per mode and only mode 0 exists, so any other index throws
			/// IndexOutOfRangeException.
			/// </summary>
			private readonly List<Texture2D>[] _all = new List<Texture2D>[1];

			public List<Texture2D> GetTextures(int mode) {
				// The list is created on first access and then reused.
				return _all[mode] ??= new List<Texture2D>();
			}

			public void Prepare(int numToBake) {
				int numModes = 1;
				for (int i = 0; i < numModes; i++) {
					List<Texture2D> textures = GetTextures(i);
					// On a size mismatch the list is replaced with one of numToBake null slots, so
					// Prepare(4) on an empty list gives four empty entries to fill.
					if (numToBake != textures.Count) {
						textures = new List<Texture2D>(new Texture2D[numToBake]);
						_all[i] = textures;
					}
				}
			}
		}

		[Range(1, 16)] public int _numAngles = 6;
		[HideInInspector] public int _mainMaterialIndex;
		public float _cameraSize = 1.1f;
		public float _cameraY = 1f;
		[Range(-0.1f, 0.1f)] public float _linearDepthOffset;

		[HideInInspector] public int _previewStepAngle;
		[HideInInspector] public int _previewState;
		[HideInInspector] public int _preparedState = -1;
		[HideInInspector] public State[] _states = { new() };

		public Renderer _renderer;
		public Renderer _rendererBlocker;
		[HideInInspector] public bool[] _useSubMeshes = { true };
		public int _textureSize = 256;

		[HideInInspector] public BillboardMeshObject _objectToSave;
		public BakedTextures Baked { get; } = new();
	}
}
