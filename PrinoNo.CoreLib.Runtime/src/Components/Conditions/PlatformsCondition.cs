using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Conditions
{
	/// <summary>
	/// Condition which checks if current platform contains in list of given platforms.
	/// </summary>
	/// <item>
	/// <description>Usage: Load Ad ID for Android or iOS only.</description>
	/// </item>
	public class PlatformsCondition : BaseCondition
	{
		[SerializeField]
		private bool _useCompilationPlatform = true;
		
		[SerializeField]
		private List<RuntimePlatform> _targetPlatforms;

		/// <summary>
		/// Platform never changes at runtime, so no handlers are needed.
		/// </summary>
		protected override void AddHandlersImpl()
		{
		}
		
		protected override void RemoveHandlersImpl()
		{
		}
		
		/// <summary>
		/// The target list is read on every check; an unassigned list throws here.
		/// </summary>
		protected override bool IsConditionRespected()
		{
			var currentPlatform = _useCompilationPlatform
				? ApplicationUtil.CompilationPlatform
				: Application.platform;
			
			return _targetPlatforms.Contains(currentPlatform);
		}
	}
}
