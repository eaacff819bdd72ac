/*
 * Raycast helpers: checking whether hits belong to a GameObject's hierarchy, testing layer mask
 * bits, and a shared hit array.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class PhysicsUtil
	{
		/// <summary>
		/// A shared, fixed array of 100 hits that non-allocating physics queries can fill. Every
		/// user shares this one array.
		/// </summary>
		public static readonly RaycastHit[] Results = new RaycastHit[100];

		public static bool IsHitBoundTo(RaycastHit hit, GameObject gameObject)
		{
			// Transform.IsChildOf also returns true when the hit is on the GameObject itself.
			return hit.collider.gameObject.transform.IsChildOf(gameObject.transform);
		}

		/// <summary>
		/// Only the first numHits entries are read. This lets the same array be reused with the
		/// count that a non-allocating query returns.
		/// </summary>
		public static bool IsHitsBoundTo(RaycastHit[] hits, int numHits, GameObject gameObject)
		{
			for (int i = 0; i < numHits; i++)
			{
				if (IsHitBoundTo(hits[i], gameObject))
				{
					return true;
				}
			}

			return false;
		}

		public static bool Contains(LayerMask layerMask, int layer)
		{
			// The OR leaves the mask unchanged only when the bit is already set. Layer 3 is bit 8.
			return layerMask == (layerMask | GetLayerMask(layer));
		}

		public static LayerMask GetLayerMask(int layer)
		{
			return 1 << layer;
		}
	}
}
