/*
 * Bundles a world position and rotation into one value-type pose.
 */
using UnityEngine;

public struct OVRPose
{
  public Vector3 position;
  public Quaternion orientation;
}
