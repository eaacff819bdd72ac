/*
 * Extension helpers to enable or disable Behaviours, to activate or deactivate the GameObjects of
 * Components, and to fetch a component or add it when absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class ComponentUtil
	{
		public static void SetState(this Behaviour behaviour, bool enabled)
		{
			// This uses Unity's overloaded equality, so a destroyed Behaviour is skipped as well
			// as a null one.
			if (behaviour != null)
			{
				behaviour.enabled = enabled;
			}
		}

		/// <summary>
		/// There is no null check per element, unlike the single-Behaviour overload.
		/// </summary>
		public static void SetState<T>(this IEnumerable<T> behaviours, bool enabled) where T : Behaviour
		{
			foreach (T behaviour in behaviours)
			{
				behaviour.enabled = enabled;
			}
		}

		public static void SetGameObjectsState<T>(this IEnumerable<T> components, bool state) where T : Component
		{
			foreach (T component in components)
			{
				component.gameObject.SetActive(state);
			}
		}

		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
		{
			// Nothing is added when a component of type T, or of a type derived from it, already
			// exists.
			if (gameObject.TryGetComponent<T>(out var component) == false)
			{
				return gameObject.AddComponent<T>();
			}

			return component;
		}

		public static Component GetOrAddComponent(this GameObject gameObject, Type type)
		{
			if (gameObject.TryGetComponent(type, out var component) == false)
			{
				return gameObject.AddComponent(type);
			}

			return component;
		}
	}
}
