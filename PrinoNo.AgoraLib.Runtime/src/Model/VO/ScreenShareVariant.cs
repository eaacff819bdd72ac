/*
 * Immutable screen-share source: flip modes, id, name and thumbnail, stored as passed by the
 * constructor.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Enumerations;


namespace PrinoNo.AgoraLib.Runtime.Model.VO
{
	public readonly struct ScreenShareVariant
	{
		public readonly FlipModes FlipModes;
		public readonly long      Id;
		public readonly string    Name;

		/// <summary>
		/// Texture2D is a reference type, so every copy of this struct shares one texture object.
		/// </summary>
		public readonly Texture2D TextureThumb;

		public ScreenShareVariant( FlipModes flipModes, long id, string name, Texture2D thumb ) {
			FlipModes    = flipModes;
			Id           = id;
			Name         = name;
			TextureThumb = thumb;
		}
	}
}
