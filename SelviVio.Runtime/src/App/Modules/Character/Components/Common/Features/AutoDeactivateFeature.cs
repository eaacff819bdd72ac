/*
 * Deactivates its own game object a set number of seconds after enabling, only when the _isMine
 * flag is set. SetDuration affects the next enable, not a pending one.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Character.Components.Common.Features
{
	public class AutoDeactivateFeature : BaseFeature
	{
		[SerializeField]
		private float _duration = 5.0f;

		public void SetDuration(float value)
		{
			_duration = value;
		}
		
		protected virtual void OnEnable()
		{
			if (!_isMine)
			{
				return;
			}
			
			CoroutinesUtil.CallAfter(_duration, this, Deactivate);
		}

		private void Deactivate()
		{
			gameObject.SetActive(false);
		}
	}
}
