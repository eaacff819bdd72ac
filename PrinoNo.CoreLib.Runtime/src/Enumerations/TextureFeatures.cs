/*
 * Byte bit flags, one bit each; Transparent | CompressedHq equals 5.
 */
using System;

namespace PrinoNo.CoreLib.Runtime.Enumerations
{
	[Flags]
	public enum TextureFeatures : byte
	{
		None = 0,
		Transparent = 1,
		Normal = 2,
		CompressedHq = 4,
		CompressedLq = 8,
		Uncompressed = 16
	}
}
