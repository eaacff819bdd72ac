/*
 * Starts delayed actions as coroutines on a MonoBehaviour that the caller passes in, and caches
 * WaitForSeconds objects by delay. Every scheduling method first checks that the holder is active
 * and enabled. When it is not, the action is dropped without notice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class CoroutinesUtil
	{
		/// <summary>
		/// Exposes the singleton Instance of MonoSingleton publicly, so callers without their own
		/// MonoBehaviour can get a coroutine host through DefaultHolder.
		/// </summary>
		public sealed class Holder : MonoSingleton<Holder>
		{
			public static Holder InstancePublic => Instance;
		}

		/// <summary>
		/// Each distinct delay value adds one entry, and entries are never removed. Keys are
		/// matched by exact float equality, so 0.1f and 0.1000001f get separate entries.
		/// </summary>
		private static readonly Dictionary<float, WaitForSeconds> WaitForSecondsByTime = new Dictionary<float, WaitForSeconds>();

		public static Holder DefaultHolder => Holder.InstancePublic;

		public static WaitForSeconds GetWaitForSeconds(float delay)
		{
			if (WaitForSecondsByTime.ContainsKey(delay) == false)
			{
				WaitForSecondsByTime[delay] = new WaitForSeconds(delay);
			}

			return WaitForSecondsByTime[delay];
		}

		public static void CallAfter(float delay, MonoBehaviour coroutineHolder, Action action)
		{
			if (coroutineHolder.isActiveAndEnabled)
			{
				coroutineHolder.StartCoroutine(CallAfterCoroutine(delay, action));
			}
		}

		public static void CallNextFrame(this MonoBehaviour coroutineHolder, Action action)
		{
			CallAfterFrames(coroutineHolder, action, 1);
		}

		/// <summary>
		/// StartCoroutine runs the coroutine at once up to its first yield. With numFrames at 0 or
		/// below, the action therefore runs before this method returns.
		/// </summary>
		public static void CallAfterFrames(this MonoBehaviour coroutineHolder, Action action, int numFrames = 3)
		{
			if (coroutineHolder.isActiveAndEnabled)
			{
				coroutineHolder.StartCoroutine(CallAfterFramesCoroutine(action, numFrames));
			}
		}

		public static void ShowAndHide(float delay, MonoBehaviour coroutineHolder, GameObject gameObject)
		{
			if (coroutineHolder.isActiveAndEnabled)
			{
				gameObject.SetActive(true);
				// The GameObject is shown right away. The hide step waits on the same holder, so
				// it never runs if that coroutine is stopped or the holder is disabled first.
				CallAfter(delay, coroutineHolder, () => { gameObject.SetActive(false); });
			}
		}

		/// <summary>
		/// Takes the field by ref so it is reset to null after stopping. A second call then does
		/// nothing.
		/// </summary>
		public static void StopIfNotNull(ref Coroutine coroutine, MonoBehaviour coroutineHolder)
		{
			if (coroutine != null)
			{
				coroutineHolder.StopCoroutine(coroutine);
				coroutine = null;
			}
		}

		private static IEnumerator CallAfterCoroutine(float delay, Action action)
		{
			yield return GetWaitForSeconds(delay);
			action.Invoke();
		}

		private static IEnumerator CallAfterFramesCoroutine(Action action, int numFrames)
		{
			for (var i = 0; i < numFrames; i++)
			{
				yield return null;
			}

			action.Invoke();
		}
	}
}
