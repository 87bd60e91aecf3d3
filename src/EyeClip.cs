using UnityEngine;

public class EyeClip : MonoBehaviour {
    public Transform originRef;
    public LayerMask collisionMask;
    public float clippingFactor;

	// Update is called once per frame
	void Update () {
        Vector3 globPos = transform.position;
        Vector3 origin = originRef.position;
        clippingFactor = 0.0f;
        Clip(origin, globPos, 0.15f, collisionMask, out clippingFactor);
	}

    /// <summary>
    /// Casts from origin toward curPos. clippingFactor is 1 when the wall, minus the radius, is
    /// nearer than curPos, and fades to 0 across the next 0.2 units.
    /// </summary>
    public static Vector3 Clip(Vector3 origin, Vector3 curPos, float radius, LayerMask mask, out float clippingFactor)
    {
        clippingFactor = 0.0f;
        Vector3 dir = curPos - origin;
        float mag = dir.magnitude;
        // Dividing by mag when origin equals curPos gives a NaN direction.
        dir /= mag;
        RaycastHit rayhit;
        if (Physics.Raycast(origin, dir, out rayhit, Mathf.Infinity, mask))
        {
            // Hit somewhere. Place camera outside wall, together with radius
            float hitmag = (rayhit.point - origin).magnitude;
            // Subtract radius, so we don't clip
            float wanted_mag = hitmag - radius;
            if (wanted_mag < mag)
            {
                // Hit collider
                clippingFactor = 1.0f;
                return origin + dir * (wanted_mag);
            }
            // Check if we should lerp the camera
            if (wanted_mag - mag <= 0.2f)
            {
                clippingFactor = Mathf.Lerp(1.0f, 0.0f, (wanted_mag - mag) / (0.2f));
                // Squaring makes the fade fall off faster. For example, a gap of 0.1 gives a lerp
                // of 0.5, which becomes 0.25.
                clippingFactor = clippingFactor * clippingFactor;
            }
        }
        return curPos;
    }
}
