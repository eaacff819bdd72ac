/*
 * Float and angle helpers. These cover wrapping and clamping Euler angles, stepping through
 * integer ranges in either direction, raising to small integer powers, and rounding to a step.
 */
using System;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class MathUtil
	{
		public static bool Approximately(float a, float b, float step)
		{
			return Mathf.Abs(a - b) < step;
		}

		/// <summary>
		/// Clamps around the midpoint of min and max. For min -30 and max 30, an angle of 50 gives
		/// a delta of -50 and becomes 30. An angle of 300 gives a delta of 60 and becomes -30,
		/// which wraps to 330.
		/// </summary>
		public static float ClampEulerAngle0360(float angle, float min, float max)
		{
			float offset = (max + min) / 2;
			float range = (max - min) / 2;
			float delta = Mathf.DeltaAngle(angle, offset);

			if (Mathf.Abs(delta) > range)
			{
				angle = delta > 0 ? min : max;
			}

			return ClampEulerAngle0360(angle);
		}

		public static float ClampEulerAngle0360(float angle)
		{
			// C# % keeps the sign of the dividend, so negative remainders are shifted by 360. For
			// example, 370 gives 10 and -30 gives 330.
			return angle % 360 + (angle >= 0 ? 0 : 360);
		}

		public static float ClampEulerAngle180(float angle)
		{
			float value = ClampEulerAngle0360(angle);
			// Maps into the signed range. For example, 270 gives -90, while 180 stays 180.
			return value > 180 ? value - 360 : value;
		}

		public static float EulerAngleBetween(float a, float b)
		{
			a = ClampEulerAngle0360(a);
			b = ClampEulerAngle0360(b);
			// For example, 10 and 350 differ by 340, which is folded to 20.
			float angleBetween = Mathf.Abs(a - b);
			return angleBetween > 180 ? 360 - angleBetween : angleBetween;
		}

		public static float GetClockwiseEuler0360(Vector2 direction)
		{
			// Vector2.Angle is unsigned, from 0 to 180, so x decides the side. (1, 0) gives 90 and
			// (-1, 0) gives 270, measured clockwise from up.
			float angle = Vector2.Angle(Vector2.up, direction);
			return direction.x >= 0 ? angle : 360 - angle;
		}

		public static int GetStep(int begin, int end)
		{
			return end < begin ? -1 : 1;
		}

		public static int GetStepsNum(int begin, int end)
		{
			return Mathf.Abs(end - begin) + 1;
		}

		/// <summary>
		/// For begin 5 and end 2, the step is -1 and GetStepsNum is 4, so index steps 0 to 3 give
		/// 5, 4, 3, 2.
		/// </summary>
		public static int GetValue(int begin, int end, int indexStep)
		{
			int step = GetStep(begin, end);
			return begin + indexStep * step;
		}

		/// <summary>
		/// This multiplies pow times, and pow 0 returns 1.
		/// </summary>
		public static float PowFast(float value, byte pow)
		{
			float result = 1;

			for (int i = 0; i < pow; i++)
			{
				result *= value;
			}

			return result;
		}

		public static float Round(this float value, float step)
		{
			// Math.Round uses banker's rounding by default. With step 0.25, 1.3 gives 1.25, but
			// 0.625 (2.5 steps) gives 0.5.
			return (float) (step * Math.Round(value / step));
		}

		public static Vector3 Round(Vector3 value, float step)
		{
			value.x = Round(value.x, step);
			value.y = Round(value.y, step);
			value.z = Round(value.z, step);
			return value;
		}

		public static Vector3 RoundHalf(Vector3 value)
		{
			// Rounds each component to the nearest 0.001.
			return Round(value, 0.001f);
		}

		public static Vector4 RoundHalf(Vector4 value)
		{
			return Round(value, 0.001f);
		}

		private static Vector4 Round(Vector4 value, float step)
		{
			value.x = Round(value.x, step);
			value.y = Round(value.y, step);
			value.z = Round(value.z, step);
			value.w = Round(value.w, step);
			return value;
		}
	}
}
