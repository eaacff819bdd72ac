/*
 * Unity property attribute holding a float Min and Max, which are 0 and 1 when built without
 * arguments.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Attributes
{
	public class MinMaxAttribute : PropertyAttribute
	{
		public float Min { get; set; }
		
		public float Max { get; set; }

		public MinMaxAttribute() : this(0f, 1f)
		{
		}
		
		public MinMaxAttribute(float min, float max) 
		{
			Min = min;
			Max = max;
		}
	}
}
