/*
 * Plays a shared applause once the character model's applause count reaches a threshold: each
 * audio source plays in turn after a delay, and a flag keeps a second run from starting while one
 * plays.
 */
using System.Collections;
using UnityEngine;
using SelviVio.Runtime.App.Modules.Character.Model;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Character.Components.Common
{
	public class CommonApplausePerformer : MonoBehaviour
	{
		[SerializeField]
		private AudioSource[] _audioSources = { };
		[SerializeField]
		private float[] _delays = { 1.0f, 1.5f };
		[SerializeField]
		private int _numApplauseForCommon = 1;
		
		private bool _isApplauseNow;

		private void OnEnable()
		{
			_isApplauseNow = false;
			CharacterModel.OnNumApplauseChanged += NumApplauseHandler;
		}
		
		private void OnDisable()
		{
			CharacterModel.OnNumApplauseChanged -= NumApplauseHandler;
		}
		
		private void NumApplauseHandler()
		{
			if (_isApplauseNow)
				return;

			if (CharacterModel.NumApplause < _numApplauseForCommon)
				return;

			StartCoroutine(ClappingRoutine());
		}

		private IEnumerator ClappingRoutine()
		{
			_isApplauseNow = true;

			for (int i = 0; i < _audioSources.Length; i++)
			{
				// Delays repeat cyclically; with the defaults 1.0 and 1.5, three sources wait 1.0,
				// 1.5 and 1.0 seconds.
				yield return CoroutinesUtil.GetWaitForSeconds(_delays[i % _delays.Length]);
				_audioSources[i].Play();
			}

			_isApplauseNow = false;
		}
	}
}
