/*
 * File extension strings; most include the leading dot, while the WithoutDot names hold the same
 * text without it.
 */
namespace PrinoNo.CoreLib.Runtime.Constants
{
	public static class CoreLibExtensions
	{
		public const string Anim = ".anim";
		public const string App = ".app";
		public const string Asset = ".asset";
		public const string Bundle = ".bundle";
		public const string Controller = ".controller";
		public const string Fbx = ".fbx";
		public const string Jpg = ".jpg";
		public const string Json = ".json";
		public const string M3U8 = ".m3u8";
		public const string Mat = ".mat";
		public const string Mesh = ".mesh";
		public const string Mp3 = ".mp3";
		public const string Mp4 = ".mp4";
		public const string Plist = ".plist";
		public const string Pkg = ".pkg";
		public const string Png = ".png";
		public const string Psd = ".psd";
		public const string Sh = ".sh";
		public const string Svg = ".svg";
		public const string Tiff = ".tiff";
		public const string Txt = ".txt";
		/// <summary>
		/// Same text as Txt without the dot, for APIs that take a bare extension.
		/// </summary>
		public const string TxtWithoutDot = "txt";
		public const string Wav = ".wav";
		public const string Zip = ".zip";
		
		public const string AnimWithoutDot = "anim";
		public const string AssetWithoutDot = "asset";
		public const string MeshWithoutDot = "mesh";
		
		/// <summary>
		/// These two are private, so unlike the public WithoutDot names above they cannot be used
		/// outside this class.
		/// </summary>
		private const string ControllerWithoutDot = "controller";
		private const string FbxWithoutDot = "fbx";
	}
}
