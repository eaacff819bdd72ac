/*
 * Serializable LOD setup: distance thresholds, subgroups with an id, local sphere centre, radius
 * and one renderer list per LOD index, plus overrides of offset and radius scale keyed by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Modules.Lod.Model.Data
{
	[Serializable]
	public class DistanceLodData
	{
		[Serializable]
		public class Subgroup
		{
			[SerializeField] public string _id;
			[SerializeField] public Vector3 _localPosition;
			[SerializeField] public float _radius;
			/// <summary>
			/// Each index of this array is the LOD level whose renderers stay visible in that
			/// distance band.
			/// </summary>
			[SerializeField] public Renderers[] _indexedRenderers = Array.Empty<Renderers>();
		}

		[Serializable]
		public class Renderers
		{
			[SerializeField] public List<Renderer> _renderers = new();
		}

		[Serializable]
		public class PositionRadiusOverride
		{
			[SerializeField] public string _id;
			[SerializeField] public Vector3 _offset;
			[SerializeField] public float _radiusScale = 1;
		}

		[SerializeField] public int _editorPreviewLod;
		/// <summary>
		/// When true, the group skips late-update registration and its sphere positions stay fixed
		/// after Start.
		/// </summary>
		[SerializeField] public bool _isStatic = true;
		[SerializeField] public float[] _distances = Array.Empty<float>();
		[SerializeField] public List<Subgroup> _subgroups = new();
		[SerializeField] public List<PositionRadiusOverride> _positionRadiusOverrides = new();
	}
}
