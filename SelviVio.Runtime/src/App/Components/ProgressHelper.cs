/*
 * Spins a circle graphic as an endless progress indicator: while enabled, a DOTween tween fills
 * its angle from 0 to 360 over the duration and loops, and disabling kills every tween targeting
 * the circle.
 */
using UnityEngine;
using DG.Tweening;
using PrinoNo.UILib.Runtime.Components.Graphics;

namespace SelviVio.Runtime.App.Components
{
	public class ProgressHelper : MonoBehaviour
	{
		[SerializeField]
		private float _duration = 5f;
		[SerializeField]
		private BaseCircleGraphic _circleProgress;
		[SerializeField]
		private LoopType _loopType;
		[SerializeField]
		private bool _tweenAngleStart = true;

		public void SetDuration(float duration)
		{
			_duration = duration;

			if (enabled)
			{
				RestartTween();
			}
		}
		
		private void OnEnable()
		{
			RestartTween();
		}
		
		private void OnDisable()
		{
			_circleProgress.DOKill();
		}

		private float GetTweenValue()
		{
			return _circleProgress.AngleFill;
		}
		
		private void RestartTween()
		{
			_circleProgress.AngleFill = 0f;
			// Killing first keeps a single tween on the circle, since each tween is targeted at
			// it.
			_circleProgress.DOKill();
			DOTween.To(GetTweenValue, SetTweenValue, 360f, _duration).SetTarget(_circleProgress)
				.SetLoops(-1, _loopType);
		}

		private void SetTweenValue(float x)
		{
			_circleProgress.AngleFill = x;

			if (_tweenAngleStart)
			{
				_circleProgress.AngleStart = x;
			}
		}
	}
}
