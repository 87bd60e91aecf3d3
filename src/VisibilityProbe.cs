/*
 * Each physics step, marks its object visible when a player camera lies within farDist, the
 * collider's bounds are in that camera's frustum, and one random ray reaches the area unblocked;
 * Discovered then stays true.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class VisibilityProbe : MonoBehaviour 
{	
	public bool IsVisible;
	public bool Discovered;
	
	public Camera[] Cameras;
	
	public float farDist;
	
	public LayerMask RayMask;
	
	void Start () 
	{
		GameObject player = GameObject.FindWithTag(Tags.Player);
		Cameras = player.GetComponentsInChildren<Camera>();
		// Replaces any inspector value.
		farDist = 20;
	}
	
	void FixedUpdate () 
	{	
		float mindist = float.MaxValue;
		
		foreach (Camera camera in Cameras)
		{	
			float dist = (camera.transform.position - transform.position).sqrMagnitude;
			mindist = Mathf.Min(mindist, dist);
		}
		
		bool newIsVisible = false;
		
		// Squared distances avoid square roots: farDist 20 compares against 400.
		if (mindist <= farDist * farDist)
		{
			foreach (Camera camera in Cameras)
			{
				Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
				if (GeometryUtility.TestPlanesAABB(planes, collider.bounds) && CheckLoS(camera))
				{
					newIsVisible = true;
					break;
				}
			}
		}
		
		IsVisible = newIsVisible;

		if (!Discovered && IsVisible)
		{
			Discovered = true;
		}
	}
	
	private bool CheckLoS(Camera camera)
	{
		// A single random point per check, in a tile-sized footprint 0.2 to 3.3 above the probe,
		// so IsVisible can flicker between steps.
		for (int i = 0 ; i < 1 ; i++)
		{		
			Vector3 testPoint = transform.position;
			testPoint.y += Random.Range(0.2f, 3.3f);
			testPoint.x += Random.Range (-Map.Get().TileSize.x/2, Map.Get().TileSize.x/2);
			testPoint.z += Random.Range (-Map.Get().TileSize.y/2, Map.Get().TileSize.y/2);
			
			{
				RaycastHit hit;
				Vector3 toPoint = testPoint - camera.transform.position;
				float dist = toPoint.magnitude;
				toPoint /= dist;
				
				// A ray that hits nothing on RayMask before the point counts as clear sight.
				if (!Physics.Raycast(camera.transform.position, toPoint, out hit, dist, RayMask))
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
