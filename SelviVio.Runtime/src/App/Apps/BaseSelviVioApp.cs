/*
 * Shared base for the app classes. It shows a full-screen loading popup, with progress read from
 * the content service, just before that service loads the next scene. It also passes a debug level
 * set in the inspector to the debug module.
 */
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.Core.Services.Content;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug.Model.Enumerations;

namespace SelviVio.Runtime.App.Apps
{
	public abstract class BaseSelviVioApp : BaseApp
	{
		[SerializeField] private DebugLevel _debugLevel;
	
		public static void LoadContentToNextScene()
		{
			ShowContentPopup();
			ContentService.LoadToNextScene();
		}

		protected static void ShowContentPopup()
		{
			// The progress getter is passed as a method group, so the popup reads current progress
			// rather than a snapshot taken at this call.
			Loading.Show("cmn.Loading...", ContentService.GetProgress, null, null, 5f, LoadingPopupSubview.Mode.Full);
		}

		/// <summary>
		/// Each derived app calls this early in its PrepareApp.
		/// </summary>
		protected void SetDebugLevel()
		{
			DebugModule.SetDebugLevel(_debugLevel);
		}
	}
}
