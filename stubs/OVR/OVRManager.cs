// Stands in for the headset SDK's OVRManager and its display (OVR): recentring resets the tracked
// head pose and is counted, so that a run can show it.
using UnityEngine;

public static class OVRManager
{
    public static readonly OVRDisplay display = new OVRDisplay();
}

public class OVRDisplay
{
    public int recenterCount;
    public Quaternion trackedOrientation = Quaternion.identity;

    public void RecenterPose()
    {
        trackedOrientation = Quaternion.identity;
        recenterCount++;
        Debug.Log("headset recentred");
    }
}
