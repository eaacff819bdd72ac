/*
 * Destroys Unity objects in a way that works both in edit mode and in play mode. It also clones
 * objects without the "(Clone)" suffix that Instantiate adds.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class ObjectUtil
	{
		public static void Destroy(this Object obj)
		{
			// Unity's overloaded != also skips objects that are already destroyed.
			if (obj != null)
			{
				// Object.Destroy cannot be used in the Editor outside play mode, so immediate
				// destruction is used there instead.
				if (Application.isEditor == true && Application.isPlaying == false)
				{
					Object.DestroyImmediate(obj);
				}
				else
				{
					Object.Destroy(obj);
				}
			}
		}

		public static T InstantiateKeepName<T>(this T obj) where T : Object
		{
			T instance = Object.Instantiate(obj);
			instance.name = obj.name;
			return instance;
		}

		/// <summary>
		/// The result has the same length and order as objs.
		/// </summary>
		public static T[] InstantiateKeepName<T>(T[] objs) where T : Object
		{
			var arr = new T[objs.Length];

			for (int i = 0; i < objs.Length; i++)
			{
				arr[i] = InstantiateKeepName(objs[i]);
			}

			return arr;
		}
	}
}
