/*
 * Byte flags with one clamp and one mirror bit per axis; ClampUV is 3, MirrorUV is 24.
 */
using System;

namespace PrinoNo.CoreLib.Runtime.Enumerations
{
	[Flags]
	public enum WrapModes : byte
	{
		Default = 0,
		
		ClampU = 1, 
		ClampV = 2, 
		ClampW = 4, 
		MirrorU = 8, 
		MirrorV = 16, 
		MirrorW = 32,
		
		ClampUV = ClampU | ClampV,
		MirrorUV = MirrorU | MirrorV
	}
}
