/*
 * Read-only platform checks built on Application.platform, plus an IsQuitting flag. A handler on
 * Application.quitting sets that flag, and the handler is added by the static constructor.
 */
using UnityEngine;
using RuntimePlatform = UnityEngine.RuntimePlatform;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class ApplicationUtil
	{
		public static bool IsMobile => IsIOS || IsAndroid;
		public static bool IsDesktop => IsWin || IsOSX;
		/// <summary>
		/// These compare the value the app is running on. In the Editor, Application.platform
		/// reports an editor platform, so the player checks here return false there.
		/// </summary>
		public static bool IsAndroid => CompilationPlatform == RuntimePlatform.Android;
		public static bool IsIOS => CompilationPlatform == RuntimePlatform.IPhonePlayer;
		public static bool IsOSX => CompilationPlatform == RuntimePlatform.OSXPlayer;
		public static bool IsWeb => CompilationPlatform == RuntimePlatform.WebGLPlayer;
		public static bool IsWebBuild => IsWeb && Application.isEditor == false;
		public static bool IsWin => CompilationPlatform == RuntimePlatform.WindowsPlayer;
		public static RuntimePlatform CompilationPlatform => Application.platform;
		public static bool IsQuitting { get; private set; }

		static ApplicationUtil()
		{
			// The static constructor runs on first use of any member of the class. Quitting is
			// seen only if the class was touched before the app quits.
			Application.quitting += () => { IsQuitting = true; };
		}

		public static void ChangePlayingMode(bool value)
		{
		}
	}
}
