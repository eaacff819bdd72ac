/*
 * Byte enum of five encodings, from 0 for JpgQuality25 to 4 for Png.
 */
namespace PrinoNo.CoreLib.Runtime.Enumerations
{
	public enum TextureEncoding : byte
	{
		JpgQuality25,
		JpgQuality50,
		JpgQuality75,
		JpgQuality100,
		Png
	}
}
