/*
 * Wraps delegate calls so that one throwing handler is logged instead of propagating. When a call
 * throws, HandleException logs the error and then calls each delegate of the invocation list again
 * on its own, each inside its own try. The collection overloads copy the delegates into the shared
 * Buffer and call each through SafeInvoke(Action). The "AndClear" variants empty the source list
 * only after every callback has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Data;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class ActionsUtil
	{
		private const string FormatException = "Exception {0} was during re-invoke. Stack trace: {1}";
		private const string MessageException = "Exception was during invocation. Will re-invoke using invocation list";

		/// <summary>
		/// Shared scratch list, filled then drained by SafeInvokeBuffer. It is copied and cleared
		/// before the callbacks run, so a callback may re-enter SafeInvoke with a collection.
		/// </summary>
		private static readonly List<Action> Buffer = new List<Action>();

		/// <summary>
		/// These cached selectors choose which callback of a SuccessFailActions the private
		/// SafeInvokeAndClear reads. Keeping them in fields means no new delegate is made on each
		/// call.
		/// </summary>
		private static readonly Func<SuccessFailActions, Action> FuncActionFail = (a) => a.OnFail;
		private static readonly Func<SuccessFailActions, Action> FuncActionSuccess = (a) => a.OnSuccess;

		/// <summary>
		/// Does nothing when result is true. On false it removes callback from callbacks before
		/// running onFail, so the failed entry is already gone if onFail looks at the collection.
		/// </summary>
		public static void HandleResult<T>(this bool result, ICollection<T> callbacks, T callback, Action onFail)
		{
			if (result == false)
			{
				callbacks.Remove(callback);
				SafeInvoke(onFail);
			}
		}

		public static void SafeInvokeAndClear(this List<Action> actions)
		{
			SafeInvoke(actions);
			actions.Clear();
		}

		/// <summary>
		/// Takes a snapshot of actions first, so the caller's collection can change while the
		/// callbacks run.
		/// </summary>
		public static void SafeInvoke(IEnumerable<Action> actions)
		{
			Buffer.AddRange(actions);
			SafeInvokeBuffer();
		}

		public static void SafeInvokeFailAndClear(this List<SuccessFailActions> actions)
		{
			SafeInvokeAndClear(actions, FuncActionFail);
		}

		public static void SafeInvokeSuccessAndClear(this List<SuccessFailActions> actions)
		{
			SafeInvokeAndClear(actions, FuncActionSuccess);
		}

		public static void SafeInvoke(this Action action)
		{
			try
			{
				// A null action is skipped without error, through the null-conditional call.
				action?.Invoke();
			}
			catch (Exception)
			{
				// The exception object is dropped here. Only the messages of the re-invoke pass
				// reach the log.
				HandleException(action);
			}
		}

		public static void SafeInvoke<T>(this Action<T> action, T t)
		{
			try
			{
				action?.Invoke(t);
			}
			catch (Exception)
			{
				HandleException(action, t);
			}
		}

		public static void SafeInvoke<T0, T1>(this Action<T0, T1> action, T0 t0, T1 t1)
		{
			try
			{
				action?.Invoke(t0, t1);
			}
			catch (Exception)
			{
				HandleException(action, t0, t1);
			}
		}

		public static void SafeInvoke<T0, T1, T2>(this Action<T0, T1, T2> action, T0 t0, T1 t1, T2 t2)
		{
			try
			{
				action?.Invoke(t0, t1, t2);
			}
			catch (Exception)
			{
				HandleException(action, t0, t1, t2);
			}
		}

		private static void HandleException(Action action)
		{
			HandleException(action, d => ((Action)d)?.Invoke());
		}

		private static void HandleException<T>(Action<T> action, T t)
		{
			HandleException(action, d => ((Action<T>)d)?.Invoke(t));
		}

		private static void HandleException<T0, T1>(Action<T0, T1> action, T0 t0, T1 t1)
		{
			HandleException(action, d => ((Action<T0, T1>)d)?.Invoke(t0, t1));
		}

		private static void HandleException<T0, T1, T2>(Action<T0, T1, T2> action, T0 t0, T1 t1, T2 t2)
		{
			HandleException(action, d => ((Action<T0, T1, T2>)d)?.Invoke(t0, t1, t2));
		}

		/// <summary>
		/// Every delegate in multicast's invocation list is called again through action, including
		/// any that already ran before the throw. A second failure is logged with its message and
		/// stack trace, and the loop moves on to the next delegate.
		/// </summary>
		private static void HandleException(Delegate multicast, Action<Delegate> action)
		{
			Debug.LogError(MessageException);

			Delegate[] list = multicast.GetInvocationList();

			foreach (Delegate d in list)
			{
				try
				{
					action(d);
				}
				catch (Exception e)
				{
					Debug.LogError(string.Format(FormatException, e.Message, e.StackTrace));
				}
			}
		}

		private static void SafeInvokeAndClear(ICollection<SuccessFailActions> actions, Func<SuccessFailActions, Action> funcAction)
		{
			// A null OnSuccess or OnFail is still added. SafeInvoke(Action) later skips it.
			foreach (SuccessFailActions action in actions)
			{
				Action a = funcAction(action);

				Buffer.Add(a);
			}

			SafeInvokeBuffer();
			actions.Clear();
		}

		private static void SafeInvokeBuffer()
		{
			// Copying to an array and clearing before the loop lets a callback call SafeInvoke
			// again without changing the array being looped over.
			Action[] snapshot = Buffer.ToArray();
			Buffer.Clear();

			foreach (Action action in snapshot)
			{
				SafeInvoke(action);
			}
		}
	}
}
