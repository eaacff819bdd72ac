/*
 * Applause shown while active: enabling plays one random clip and raises the shared applause
 * count, and disabling lowers it, so the count follows active applause.
 */
using UnityEngine;
using System.Collections.Generic;

using SelviVio.Runtime.App.Modules.Character.Model;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Character.Components.Common.Features
{
	public class ApplauseFeature : AutoDeactivateFeature
	{
		[SerializeField]
		private List<AudioSource> _audioSources;

		protected override void OnEnable()
		{
			base.OnEnable();
			_audioSources.GetRandomFrom().Play();
			CharacterModel.IncrementNumApplause();
		}

		private void OnDisable()
		{
			CharacterModel.DecrementNumApplause();
		}
	}
}
