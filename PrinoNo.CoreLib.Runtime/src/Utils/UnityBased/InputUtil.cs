/*
 * Static input queries that treat the left or right mouse button and a single touch as one
 * pointer, plus keyboard shortcut checks. The key checks pass cached Input method groups into
 * shared helpers. Although InputUtil derives from MonoBehaviour, every member is static.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public class InputUtil : MonoBehaviour
	{
		private static readonly Func<KeyCode, bool> FuncGetKeyDown = Input.GetKeyDown;
		private static readonly Func<KeyCode, bool> FuncGetKeyUp = Input.GetKeyUp;
		private static readonly Predicate<KeyCode> PredicateGetKey = Input.GetKey;

		/// <summary>
		/// The touch branch counts only when exactly one finger is down. A multi-touch gesture
		/// never reports a touch here.
		/// </summary>
		public static bool IsTouchBegan => Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began;
		public static bool IsTouchEnded => Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.touchCount == 1 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled);
		public static bool IsTouch => Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved;
		/// <summary>
		/// This requires an EventSystem in the scene. EventSystem.current is dereferenced without a
		/// check.
		/// </summary>
		public static bool IsPointerOverGameObject => EventSystem.current.IsPointerOverGameObject() || IsTouchOverGameObject();
		public static Vector2 TouchPosition => Input.touchCount == 1 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
		/// <summary>
		/// Divides by the screen size, so a point on screen maps into 0 to 1. For example, (960,
		/// 540) on a 1920x1080 screen gives (0.5, 0.5).
		/// </summary>
		public static Vector2 NormalizedTouchPosition => TouchPosition / new Vector2(Screen.width, Screen.height);

		public static bool IsKeysShortcutDown(params KeyCode[] keyCodes)
		{
			return IsKeysShortcut(keyCodes, FuncGetKeyDown);
		}

		public static bool IsKeysShortcutUp(params KeyCode[] keyCodes)
		{
			return IsKeysShortcut(keyCodes, FuncGetKeyUp);
		}

		public static bool IsAllKeys(params KeyCode[] keyCodes)
		{
			// An empty keyCodes returns true here, while IsAnyKey returns false.
			return Array.TrueForAll(keyCodes, PredicateGetKey);
		}

		public static bool IsAnyKey(params KeyCode[] keyCodes)
		{
			return Array.Exists(keyCodes, PredicateGetKey);
		}

		public static bool IsTouchOverGameObject()
		{
			int count = Input.touchCount;
			for (int i = 0; i < count; i++)
			{
				if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Each key must be held or have just changed state this frame, and at least one key must
		/// have the event this frame. For Ctrl+S, with Ctrl held and S pressed this frame, the
		/// result is true. With both held since earlier frames, it is false. An empty array gives
		/// false.
		/// </summary>
		private static bool IsKeysShortcut(KeyCode[] keyCodes, Func<KeyCode, bool> pressingFunc)
		{
			bool isPressed = false;

			foreach (KeyCode keyCode in keyCodes)
			{
				bool keyPressed = pressingFunc.Invoke(keyCode);

				if (Input.GetKey(keyCode) == false && keyPressed == false)
				{
					return false;
				}

				isPressed |= keyPressed;
			}

			return isPressed;
		}
	}
}
