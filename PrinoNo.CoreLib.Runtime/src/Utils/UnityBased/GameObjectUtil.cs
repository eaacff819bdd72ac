/*
 * GameObject helpers: gathering components across many objects, reading a LOD index from a name,
 * changing active state with null checks, and destroying children or objects through
 * ObjectUtil.Destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class GameObjectUtil
	{
		private const string LodSuffix = "LOD";

		public static List<T> GetAllComponents<T>(IEnumerable<GameObject> gameObjects, bool includeChildren = true, bool includeInactive = true)
		{
			var result = new List<T>();

			foreach (GameObject go in gameObjects)
			{
				// With includeChildren, GetComponentsInChildren also returns the root's own
				// components.
				result.AddRange(includeChildren ? go.GetComponentsInChildren<T>(includeInactive) : go.GetComponents<T>());
			}

			return result;
		}

		/// <summary>
		/// Reads the number after the first "LOD", ignoring case. For example, "Tree_LOD2" gives 2.
		/// "Rock", "Mesh_LOD" and "Lod1_a" each give -1, because no text or no plain integer
		/// follows.
		/// </summary>
		public static int GetLodIndex(string name)
		{
			int lodSuffixIndex = name.IndexOf(LodSuffix, System.StringComparison.OrdinalIgnoreCase);
			string lodString = lodSuffixIndex >= 0 ? name.Substring(lodSuffixIndex + LodSuffix.Length) : string.Empty;

			return int.TryParse(lodString, out int lodIndex) ? lodIndex : -1;
		}

		public static bool IsActiveSelf(this GameObject gameObject)
		{
			return gameObject.activeSelf;
		}

		/// <summary>
		/// Calls SetActive only when activeSelf differs from state. A null GameObject is ignored.
		/// </summary>
		public static void EnsureState(this GameObject gameObject, bool state)
		{
			if (gameObject != null)
			{
				if (gameObject.activeSelf)
				{
					if (state == false)
					{
						gameObject.SetActive(false);
					}
				}
				else
				{
					if (state)
					{
						gameObject.SetActive(true);
					}
				}
			}
		}

		public static void SetState(this List<GameObject> gameObjects, bool state)
		{
			foreach (GameObject go in gameObjects)
			{
				if (go != null)
				{
					go.SetActive(state);
				}
			}
		}

		public static void DestroyChildren(this GameObject parent)
		{
			Transform tr = parent.transform;

			while (tr.childCount > 0)
			{
				// DestroyImmediate is needed here. Object.Destroy is deferred, so childCount would
				// not drop and this loop would never end.
				Object.DestroyImmediate(tr.GetChild(0).gameObject);
			}
		}

		public static void DestroyAndSetNull(ref GameObject gameObject)
		{
			ObjectUtil.Destroy(gameObject);
			gameObject = null;
		}

		public static void Destroy(GameObject gameObject)
		{
			ObjectUtil.Destroy(gameObject);
		}
	}
}
