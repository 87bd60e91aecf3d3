/*
 * Moves the minimap along an arc around the X axis at a fixed distance, tilting it according to
 * the viewer's pitch. It drops to HideMapAngle when Hide is set or the view ray hits a
 * MinimapHider within 3 units. The motion is smoothed every frame.
 */
using UnityEngine;

public class MinimapPosition : MonoBehaviour {
	public Transform LookDirection;
	public float MinLookAngle = 30;
    public float MaxLookAngle = 45;
    public float MinMapAngle = 28.5f;
    public float MaxMapAngle = 49;
    public float HideMapAngle = 79;
    public float MapDistance = 0.52f;

    public LayerMask HiderMask;
    public bool Hide;

	float MinLookCos;
	float MaxLookCos;

	// Use this for initialization
	void Start () {
		MinLookCos = Mathf.Cos(MinLookAngle * Mathf.Deg2Rad);
		MaxLookCos = Mathf.Cos(MaxLookAngle * Mathf.Deg2Rad);
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 vRight = Vector3.Cross(LookDirection.forward, LookDirection.up);
		Vector3 vProj = Vector3.Cross(Vector3.up, vRight);
		vProj.Normalize();

		// vProj is the look direction flattened onto the horizontal plane, so this dot product is
		// the cosine of the pitch. That cosine is the same looking up or down, which is why upward
		// looks are reset below.
		float fCosAngle = Vector3.Dot(LookDirection.forward, vProj);

		// With a 30° minimum and a 45° maximum, a 37.5° pitch gives about 0.46, so the map angle
		// lands near 39.6°.
		float fSelect = Mathf.Clamp((fCosAngle - MinLookCos) / (MaxLookCos - MinLookCos), 0, 1);

        // If we're going up, reset to minimum
        if (LookDirection.forward.y > 0)
            fSelect = 0;

        float mapAngle;

        bool Hidden = CheckHider();
        if (!Hidden)
        {
            mapAngle = Mathf.LerpAngle(MaxMapAngle, MinMapAngle, fSelect);
        }
        else
        {
            // Hide
            mapAngle = HideMapAngle;
        }

		Vector3 vMapPos = Vector3.forward * MapDistance;
        vMapPos = Quaternion.AngleAxis(mapAngle, Vector3.right) * vMapPos;

		// Each frame the map covers a fixed fraction (4·deltaTime) of the remaining distance.
		transform.localPosition = Vector3.Slerp(transform.localPosition, vMapPos, Time.deltaTime * 4.0f);
	}

    bool CheckHider()
    {
        if (Hide)
            return true;

        // Check if looking towards the minimap
        RaycastHit info;
        bool bHit = Physics.Raycast(LookDirection.transform.position, LookDirection.transform.forward, out info, 3, HiderMask);
        if (bHit)
        {
            MinimapHider hider = info.collider.gameObject.GetComponent<MinimapHider>();
            if (hider != null)
                return true;
        }
        
        return false;
    }
}
