/*
 * Random helpers built on UnityEngine.Random: list picks, weighted index choice, an in-place
 * shuffle and temporary seeding. They all share Unity's global random state, which StartSeed and
 * StopSeed save and restore.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using Random = UnityEngine.Random;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class RandomUtil
	{
		private static Random.State _stateBeforeSeed;

		public static T GetRandomFrom<T>(this IReadOnlyList<T> collection)
		{
			// Random.Range with ints excludes the upper bound, so every index from 0 to Count-1
			// can be chosen.
			return collection[Random.Range(0, collection.Count)];
		}

		/// <summary>
		/// Both bounds are clamped into the list, and the + 1 makes maxIndex inclusive. With Count
		/// 5, minIndex -2 and maxIndex 10, the pick comes from indices 0 to 4.
		/// </summary>
		public static T GetRandomFrom<T>(IList<T> collection, int minIndex, int maxIndex)
		{
			int len = collection.Count - 1;

			minIndex = Mathf.Clamp(minIndex, 0, len);
			maxIndex = Mathf.Clamp(maxIndex, 0, len);

			return collection[Random.Range(minIndex, maxIndex + 1)];
		}

		/// <summary>
		/// Walks the running total of the weights. For weights {1, 3}, the total is 4 and a roll of
		/// 0 gives index 0, while a roll from 1 to 3 gives index 1. When the total is 0, the roll
		/// is 0 and no entry matches, so the last index is returned.
		/// </summary>
		public static int GetRandomIndex(int[] probabilityWeights)
		{
			int sum = CollectionsUtil.Sum(probabilityWeights);
			int randomValue = Random.Range(0, sum);

			int value = 0;
			for (int i = 0; i < probabilityWeights.Length; i++)
			{
				value += probabilityWeights[i];

				if (randomValue < value)
				{
					return i;
				}
			}

			return probabilityWeights.Length - 1;
		}

		public static float GetRandomPlusMinus(float value)
		{
			// The float overload of Random.Range includes both -value and value.
			return Random.Range(-value, value);
		}

		public static Quaternion GetRandomRotationY()
		{
			return Quaternion.Euler(360f * Random.value * Vector3.up);
		}

		public static void Randomize<T>(this IList<T> collection)
		{
			for (int i = collection.Count - 1; i > 0; i--)
			{
				// The upper bound includes i, so an element may stay at i, which gives
				// Fisher-Yates permutations where every ordering is equally likely.
				int r = Random.Range(0, i + 1);
				(collection[i], collection[r]) = (collection[r], collection[i]);
			}
		}

		/// <summary>
		/// Only one saved state is kept. Calls must be paired with StopSeed, and a second StartSeed
		/// before StopSeed overwrites the state saved first.
		/// </summary>
		public static void StartSeed(int seed)
		{
			_stateBeforeSeed = Random.state;
			Random.InitState(seed);
		}

		public static void StopSeed()
		{
			Random.state = _stateBeforeSeed;
		}
	}
}
