/*
 * Subviews that change input handling while enabled. OnEnable pushes their UI mode, unless it is
 * Hud, and optionally a None spin mode onto InputModule stacks keyed by their GameObject.
 * OnDisable pops both and raises OnHide. Escape hides the subview only while its UI mode is the
 * current one.
 */
using System;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Core.Subviews
{
	public abstract class BaseAffectsInputSubview : BaseSubview
	{
		public event Action OnHide = () => { };

		protected abstract UIMode UIMode { get; }
		
		protected abstract bool ToChangeSpinMode { get; }

		protected virtual bool UseEscapeForHide => true;

		/// <summary>
		/// Static and shared by all subviews, so one Escape press hides at most one subview per
		/// frame.
		/// </summary>
		private static int _escapeHideFrame = -1;

		private bool IsSuitableUIMode => InputModule.UIMode == UIMode;

		protected virtual void OnEnable()
		{
			if (UIMode != UIMode.Hud)
			{
				InputModule.PushToUIModes(UIMode, gameObject);
			}
			if (ToChangeSpinMode)
			{
				InputModule.PushToSpinModes(SpinMode.None, gameObject);
			}
		}

		protected virtual void Update()
		{
			if (IsSuitableUIMode)
			{
				ProcessKeysInput();
			}
		}

		protected virtual void OnDisable()
		{
			if (UIMode != UIMode.Hud)
			{
				InputModule.PopFromUIModes(gameObject);
			}
			if (ToChangeSpinMode)
			{
				InputModule.PopFromSpinModes(gameObject);
			}
			OnHide.Invoke();
		}

		protected virtual void ProcessKeysInput()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && UseEscapeForHide && _escapeHideFrame != Time.frameCount)
			{
				_escapeHideFrame = Time.frameCount;
				Hide();
			}
		}
	}
}
