/*
 * Serializes with Unity's JsonUtility and runs the text through JsonNameAttribute.ModifyJson for
 * the target type. The flag is false after writing and true before reading.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class JsonUtil
	{
		public static string ToJson(object obj)
		{
			string json = JsonUtility.ToJson(obj, true);
			// This uses the runtime type of obj, so a derived instance is matched by its own type.
			// A null obj throws here.
			return JsonNameAttribute.ModifyJson(obj.GetType(), json, false);
		}

		public static T FromJson<T>(string json)
		{
			json = JsonNameAttribute.ModifyJson(typeof(T), json, true);
			return JsonUtility.FromJson<T>(json);
		}
	}
}
