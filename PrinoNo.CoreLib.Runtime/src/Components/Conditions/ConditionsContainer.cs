using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Components.Conditions
{
	/// <summary>
	/// Component <c>ConditionsContainer</c> is used to evaluate if all conditions given into this container are respected or not.
	/// If <c>_conditions</c> list is empty, will be fetched as all attached components inheriting from <c>BaseCondition</c>.
	/// <c>AreRespected</c> is a boolean flag and <c>OnStateChanged</c> is a system event, allowing responding to condition changes.
	/// <c>Mode</c> defines how to consider states of given conditions.
	/// <c>_toCheckWhenInactive</c> allows to check conditions when game object is inactive.
	/// </summary>
	/// <seealso cref="BaseCondition"/>
	/// <seealso cref="Mode"/>
	[AddComponentMenu(AddComponentMenuPath.Root + nameof(ConditionsContainer))]
	public sealed class ConditionsContainer : MonoBehaviour
	{
		#region UI
		
		private enum Mode
		{
			AllNeedRespected,
			AnyNeedRespected,
			AllNeedNotRespected,
			AnyNeedNotRespected
		}
		
		[Header("If conditions list empty, will be init by GetComponents<BaseCondition>")]
		[SerializeField] 
		private List<BaseCondition> _conditions = new();
		
		[SerializeField]
		private Mode _mode;
		
		[SerializeField]
		private bool _toCheckWhenInactive;

		#endregion
		
		
		
		public bool AreRespected
		{
			get;
			private set;
		}

		private bool WereConditionsActivated
		{
			get;
			set;
		}
		
		public event Action OnStateChanged = () => { };
		
		
		private void Awake()
		{
			InitConditions();
		}

		private void OnEnable()
		{
			EnsureConditionsActivated();
			
			UpdateState();
		}

		private void OnDisable()
		{
			// With _toCheckWhenInactive set, handlers stay attached while disabled, so
			// AreRespected keeps tracking and events keep firing; OnDestroy still detaches them.
			if (!_toCheckWhenInactive)
			{
				EnsureConditionsDeactivated();
			}
		}

		private void OnDestroy()
		{
			EnsureConditionsDeactivated();
		}

		/// <summary>
		/// Fills only an empty list; conditions assigned in the Inspector are kept as they are.
		/// </summary>
		private void InitConditions()
		{
			if (_conditions.Count == 0)
			{
				GetComponents(_conditions);
			}
		}
		
		/// <summary>
		/// The flag keeps handlers from being added twice when OnEnable runs again after an
		/// OnDisable that kept them attached.
		/// </summary>
		private void EnsureConditionsActivated()
		{
			if (!WereConditionsActivated)
			{
				foreach (var condition in _conditions)
				{
					condition.AddHandlers();
					// Each condition refreshes its state before this container subscribes, so that
					// refresh cannot trigger UpdateState mid-loop.
					condition.UpdateState();
					condition.OnStateChanged += UpdateState;
				}

				WereConditionsActivated = true;
			}
		}
		
		private void EnsureConditionsDeactivated()
		{
			if (WereConditionsActivated)
			{
				foreach (var condition in _conditions)
				{
					condition.RemoveHandlers();
					condition.OnStateChanged -= UpdateState;
				}

				WereConditionsActivated = false;
			}
		}
		
		private void UpdateState()
		{
			// AreRespected starts false, so a first result of false raises no event; listeners
			// must read AreRespected themselves at start.
			var toNotify = AreConditionsRespected();
			
			if (AreRespected != toNotify)
			{
				AreRespected = toNotify;
				OnStateChanged?.Invoke();
			}
		}
		
		private bool AreConditionsRespected()
		{
			var totalCount = _conditions.Count;
			var respectedCount = _conditions.Count(FuncIsRespected);

			// With no conditions, AllNeedRespected and AllNeedNotRespected hold, and the Any modes
			// also hold through the explicit empty check, so an empty container always reports
			// true.
			var toRespect = _mode switch
			{
				Mode.AllNeedRespected => respectedCount == totalCount,
				Mode.AnyNeedRespected => totalCount == 0 || respectedCount > 0,
				Mode.AllNeedNotRespected => respectedCount == 0,
				Mode.AnyNeedNotRespected => totalCount == 0 || respectedCount < totalCount,
				_ => true,
			};

			return toRespect;
		}
		
		private static readonly Func<BaseCondition, bool> FuncIsRespected = c => c.IsRespected;
	}
}
