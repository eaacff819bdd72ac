/*
 * Caches hashed Animator parameter IDs for the player and action state parameters, so callers
 * avoid hashing the strings each time.
 */
using UnityEngine;

namespace SelviVio.Runtime.App.Constants
{
	public static class AnimatorId
	{
		private const string PlayerState = "PlayerState";
		private const string ActionState = "ActionState";
			
		public static readonly int PlayerStateId = Animator.StringToHash(PlayerState);
		public static readonly int ActionStateId = Animator.StringToHash(ActionState);
	}
}
