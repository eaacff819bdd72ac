/*
 * Base for character features; derived features read the serialized _isMine flag.
 */
using UnityEngine;

namespace SelviVio.Runtime.App.Modules.Character.Components.Common.Features
{
	public abstract class BaseFeature : MonoBehaviour
	{
		[SerializeField]
		protected bool _isMine;
	}
}
