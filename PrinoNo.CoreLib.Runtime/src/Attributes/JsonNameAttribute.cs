/*
 * Renames JSON keys between a type's field names and the names set by JsonNameAttribute on those
 * fields. ModifyJson first gathers name pairs by walking the type, its base types and the types of
 * its non-primitive fields. It then swaps the quoted names by plain text replacement, and reverse
 * flips the direction.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using PrinoNo.CoreLib.Runtime.Constants;

namespace PrinoNo.CoreLib.Runtime.Attributes
{
	[AttributeUsage(AttributeTargets.Field)]
	public class JsonNameAttribute : Attribute
	{
		private class FieldJsonName
		{
			public string FieldName { get; }

			public string JsonName { get; }

			public FieldJsonName(string fieldName, string jsonName)
			{
				FieldName = fieldName;
				JsonName = jsonName;
			}
		}
		
		public string Name { get; }

		public JsonNameAttribute(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Example: a field _score marked [JsonName("score")] gives the pair "_score"/"score" with
		/// quotes; with reverse false every quoted "_score" in the text becomes "score", and with
		/// reverse true the other way round. Pairs are applied one after another on the same
		/// builder.
		/// </summary>
		public static string ModifyJson(Type type, string json, bool reverse)
		{
			var fieldJsonNames = GetFieldJsonNames(type);
			var builder = new StringBuilder(json);
			
			fieldJsonNames.ForEach(f =>
			{
				var fieldName = reverse ? f.JsonName : f.FieldName;
				var jsonName = reverse ? f.FieldName : f.JsonName;
				builder.Replace(fieldName, jsonName);
			});

			return builder.ToString();
		}
		
		private static List<FieldJsonName> GetFieldJsonNames(Type type)
		{
			var fieldJsonNames = new List<FieldJsonName>();
			
			GetFieldJsonNames(type, fieldJsonNames);

			return fieldJsonNames;
		}
		
		/// <summary>
		/// Recurses into every non-primitive field type, including string and its bases; each
		/// type is visited once.
		/// </summary>
		private static void GetFieldJsonNames(
			Type type, 
			ICollection<FieldJsonName> fieldJsonNames)
		{
			GetFieldJsonNames(type, fieldJsonNames, new HashSet<Type>());
		}

		private static void GetFieldJsonNames(
			Type type, 
			ICollection<FieldJsonName> fieldJsonNames,
			ISet<Type> visited)
		{
			// visited.Add is false for a type already seen, which stops cycles such as a field of
			// its own type; the loop then climbs BaseType until null.
			while (type != null && visited.Add(type))
			{
				foreach (var field in type.GetFields(CoreLibBindingFlags.Fields))
				{
					var fieldType = field.FieldType;
					if (field.GetCustomAttribute<JsonNameAttribute>(true) is { } jsonName)
					{
						// Quotes are part of the match, so only whole quoted names change, not a
						// substring inside a longer name.
						var fieldName = $"\"{field.Name}\"";
						var jsonNameString = $"\"{jsonName.Name}\"";
						var fieldJsonName = new FieldJsonName(fieldName, jsonNameString);
						fieldJsonNames.Add(fieldJsonName);
					}

					if (!fieldType.IsPrimitive)
					{
						GetFieldJsonNames(fieldType, fieldJsonNames, visited);
					}
				}

				type = type.BaseType;
			}
		}
	}
}
