/*
 * Empty Unity property attribute; only its type carries meaning.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Attributes
{
	public class Range01Attribute : PropertyAttribute
	{
	}
}
