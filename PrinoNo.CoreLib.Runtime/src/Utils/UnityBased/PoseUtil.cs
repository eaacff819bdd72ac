/*
 * Transform extensions that read and write Unity Pose values, in world space or local space. They
 * also copy a pose with an offset and point forward along a direction.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class PoseUtil
	{
		public static Pose GetPose(this Transform transform)
		{
			return new Pose(transform.position, transform.rotation);
		}

		public static void SetPose(this Transform transform, Pose pose)
		{
			transform.SetPositionAndRotation(pose.position, pose.rotation);
		}

		public static void CopyPose(this Transform copyTo, Transform copyFrom, bool copyOnlyPosition = false, Vector3 offset = default)
		{
			// The offset is added in world space and does not depend on copyFrom's rotation.
			Vector3 pos = copyFrom.position + offset;

			if (copyOnlyPosition)
			{
				copyTo.position = pos;
			}
			else
			{
				copyTo.SetPositionAndRotation(pos, copyFrom.rotation);
			}
		}

		public static void SetDirection(this Transform target, Vector3 direction, bool useReverse = false, float multiplierY = 1)
		{
			// A multiplierY of 0 flattens the direction onto the horizontal plane before it is
			// applied.
			direction.y *= multiplierY;
			target.forward = useReverse ? -direction : direction;
		}

		public static Pose GetLocalPose(Transform transform)
		{
			return new Pose(transform.localPosition, transform.localRotation);
		}

		/// <summary>
		/// Local counterpart to SetPose, setting the two local properties one after the other.
		/// </summary>
		public static void SetLocalPose(this Transform transform, Pose pose)
		{
			transform.localPosition = pose.position;
			transform.localRotation = pose.rotation;
		}
	}
}
