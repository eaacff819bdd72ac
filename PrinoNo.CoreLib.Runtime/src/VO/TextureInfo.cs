/*
 * An immutable pair of a TextureFeatures value and a WrapModes value, set only through the
 * constructor.
 */
using PrinoNo.CoreLib.Runtime.Enumerations;

namespace PrinoNo.CoreLib.Runtime.VO
{
	public readonly struct TextureInfo
	{
		public readonly TextureFeatures Features;
		public readonly WrapModes WrapModes;

		public TextureInfo(TextureFeatures features, WrapModes wrapModes)
		{
			Features = features;
			WrapModes = wrapModes;
		}
	}
}
