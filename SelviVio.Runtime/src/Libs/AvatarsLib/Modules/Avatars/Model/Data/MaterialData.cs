/*
 * Pairs a material with its colouring settings, three slots by default, and can clone both into a
 * new instance.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
	[Serializable]
	public class MaterialData
	{
		public bool _canUseDetails = true;
		public Material _material;

		[Serializable] public class ColoringData
		{
			[UnityEngine.Serialization.FormerlySerializedAs("_colorApplyingKinds")] 
			public Enumerations.ColorizeKind[] _colorizeKinds = new Enumerations.ColorizeKind[3];
			public Color[] _defaultColors = new Color[3];
			public Vector3[] _hsvMaxRanges = new Vector3[3];
			public Vector3[] _hsvMinRanges = new Vector3[3];

			/// <summary>
			/// Copies as many elements as each destination array holds, three by default, into the
			/// existing arrays. If a source array is shorter, Array.Copy throws an
			/// ArgumentException.
			/// </summary>
			public void SetFrom(ColoringData source)
			{
				Array.Copy(source._colorizeKinds, _colorizeKinds, _colorizeKinds.Length);
				Array.Copy(source._defaultColors, _defaultColors, _defaultColors.Length);
				Array.Copy(source._hsvMaxRanges, _hsvMaxRanges, _hsvMaxRanges.Length);
				Array.Copy(source._hsvMinRanges, _hsvMinRanges, _hsvMinRanges.Length);
			}
		}

		public ColoringData _coloring = new ColoringData();

		public static MaterialData Clone(MaterialData source)
		{
			MaterialData result = new MaterialData
			{
				_canUseDetails = source._canUseDetails,
				_material = source._material.InstantiateKeepName(),
			};
			// The clone keeps its own ColoringData arrays and only receives values, so later edits
			// to the clone leave the source's arrays untouched.
			result._coloring.SetFrom(source._coloring);
			return result;
		}
	}
}
