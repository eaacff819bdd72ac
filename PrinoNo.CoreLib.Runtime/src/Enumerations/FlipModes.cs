/*
 * Byte bit flags; Horizontal | Vertical combines to 3.
 */
using System;

namespace PrinoNo.CoreLib.Runtime.Enumerations
{
	[Flags]
	public enum FlipModes : byte
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2
	}
}
