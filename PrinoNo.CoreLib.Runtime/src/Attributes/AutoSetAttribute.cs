using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Attributes
{
	/// <summary>
	/// Attribute <c>AutoSetAttribute</c> is used to instantiate missing reference of component for fields which has no target component attached.
	/// Invoke <c>ProcessAutoSet()</c> method to automatically set all fields with instantiated reference which target value is null.
	/// Doesn't work for array nor <c>List</c>.
	/// </summary>
	public class AutoSetAttribute : PropertyAttribute
	{
		private static readonly Type GameObjectType = typeof(GameObject);

		/// <summary>
		/// Fills only marked fields whose value is null on each call; GameObject fields
		/// receive the owner itself, and others are taken from the object or added to it.
		/// </summary>
		public static void ProcessAutoSet(Component component)
		{
			const System.Reflection.BindingFlags flags =
				System.Reflection.BindingFlags.Public | 
				System.Reflection.BindingFlags.NonPublic | 
				System.Reflection.BindingFlags.Instance |
				System.Reflection.BindingFlags.DeclaredOnly;

			// DeclaredOnly limits the search to fields declared on the runtime type of component.
			var autoSetEntries = Utils.DotnetOnlyBased.AttributesUtil.GetAllWith<AutoSetAttribute>(
				component,
				flags);

			var gameObject = component.gameObject;
			foreach (var (field, instance, _) in autoSetEntries)
			{
				if ((field.GetValue(instance) as UnityEngine.Object) != null) continue;
				var fieldType = field.FieldType;
				var componentToSet = fieldType == GameObjectType ? (UnityEngine.Object)gameObject : gameObject.GetOrAddComponent(fieldType);
				field.SetValue(instance, componentToSet);
			}
		}
	}
}
