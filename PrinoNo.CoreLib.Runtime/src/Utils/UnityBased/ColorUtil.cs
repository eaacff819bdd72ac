/*
 * Unpacks Unity's Color.RGBToHSV into a Vector3.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class ColorUtil
	{
		public static Vector3 RgbToHsv(Color rgb)
		{
			Color.RGBToHSV(rgb, out float h, out float s, out float v);
			// The vector holds hue in x, saturation in y and value in z. Unity gives each of these
			// in the 0 to 1 range.
			return new Vector3(h, s, v);
		}
	}
}
