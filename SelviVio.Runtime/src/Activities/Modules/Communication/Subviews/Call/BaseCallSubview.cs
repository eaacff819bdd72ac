/*
 * Base for call popups that Escape cannot close. Each enable schedules Hide after _duration, which
 * is 10 unless changed in the Inspector.
 */
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Call
{
	public abstract class BaseCallSubview : BasePopupSubview
	{
		[SerializeField] private float _duration = 10;

		protected override bool UseEscapeForHide => false;


		#region UNITY EVENTS

		protected override void OnEnable()
		{
			base.OnEnable();

			CoroutinesUtil.CallAfter(_duration, this, Hide);
		}

		#endregion
	}
}
