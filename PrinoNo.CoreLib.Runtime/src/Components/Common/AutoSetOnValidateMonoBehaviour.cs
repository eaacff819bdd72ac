using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;

namespace PrinoNo.CoreLib.Runtime.Components.Common
{
	/// <summary>
	/// Extension of <c>MonoBehaviour</c> with overridden <c>OnValidate()</c> method which calls <c>AutoSet.ProcessAutoSet()</c>.
	/// </summary>
	public class AutoSetOnValidateMonoBehaviour : MonoBehaviour
	{
#if UNITY_EDITOR
		private void OnValidate()
		{
			AutoSetAttribute.ProcessAutoSet(this);
		}
#endif
	}
}
