/*
 * Static 2D geometry and scene helpers. Point-to-segment projection is the shared core: the path
 * search and squared-distance helpers call it and keep different parts of its result. The other
 * helpers stand alone: direction interpolation, circle–rectangle overlap, slope ratios, segment
 * intersection, a frustum test against the player's cameras and a self-destroying positional
 * sound.
 */
using UnityEngine;
using System;

public class Utils
{
	/// <summary>
	/// Uses the dot product as the cosine of the angle, so the result follows the arc only for
	/// unit-length inputs; f = 0 yields from and f = 1 yields to.
	/// </summary>
	public static Vector2 Slerp ( Vector2 from, Vector2 to, float f)
	{
		if( from == to ) return from;
		float d = Vector2.Dot(from, to);
		
		// The upper bound keeps Acos defined; the lower bound keeps Sin(angle) nonzero, e.g.
		// opposite vectors give d = -0.999, angle about 3.097, denom about 0.045.
		d = Mathf.Clamp (d, -0.999f, 1); // Floating point precision
		double angle = Math.Acos( d );
		if( angle == 0.0 ) return from;
		
		double denom = Math.Sin( angle );
		return (float)(Math.Sin( ( 1 - f ) * angle) / denom ) * from + (float)(Math.Sin(f * angle) / denom) * to;
	}

	/// <summary>
	/// The clamped centre is the rectangle's nearest point; a centre inside gives distance zero,
	/// and the strict comparison rejects a circle that only touches an edge.
	/// </summary>
	public static bool IntersectCircleRectangle( Vector2 circleCenter, float circleRadius, Rect rect ) {
		Vector2 closestPoint = Vector2.zero;
		closestPoint.x = Mathf.Clamp( circleCenter.x, rect.x, rect.xMax );
		closestPoint.y = Mathf.Clamp( circleCenter.y, rect.y, rect.yMax );
		     
		float distSq = (circleCenter - closestPoint).SqrMagnitude();

		return distSq < ( circleRadius*circleRadius );
	}

	// Returns closest point on segment 
	public static Vector2 ProjectPointOnSegment( Vector2 vPoint, Vector2 vStart, Vector2 vEnd ) {
		float f;
		return ProjectPointOnSegment( vPoint, vStart, vEnd, out f );
	}
	
	/// <summary>
	/// f is left unclamped: start (0,0), end (4,0) and point (1,3) give f = 0.25 and return (1,0);
	/// point (6,1) gives f = 1.5 and returns the end.
	/// </summary>
	public static Vector2 ProjectPointOnSegment( Vector2 vPoint, Vector2 vStart, Vector2 vEnd, out float f ) {
		Vector2 vSegment = vEnd - vStart;
		float segLengthSq = vSegment.SqrMagnitude ();
		
		// A segment of zero length projects every point onto its start.
		f = segLengthSq > 0 ? Vector2.Dot( vSegment, vPoint - vStart ) / segLengthSq : 0;		
		if( f <= 0 ) {
			return vStart;
		}
		if( f >= 1.0f ) {
			return vEnd;
		}
		return vStart + f * vSegment;
	}
	
	// Returns index of closest segment in path
	public static int ClosestSegmentInPath( System.Collections.Generic.List<Vector2> path, Vector2 vPoint ) {
		float f;

		Vector2 vProj;
		
		return ClosestSegmentInPath( path, vPoint, out vProj, out f );
	}
	
	public static int ClosestSegmentInPath( System.Collections.Generic.List<Vector2> path, Vector2 vPoint, out Vector2 vProjection ) {
		float f;

		return ClosestSegmentInPath( path, vPoint, out vProjection, out f );
	}
	
	public static int ClosestSegmentInPath( System.Collections.Generic.List<Vector2> path, Vector2 vPoint, out float f ) {
		Vector2 vProj;
		
		return ClosestSegmentInPath( path, vPoint, out vProj, out f );
	}
	
	/// <summary>
	/// Returns i for the nearest segment path[i]..path[i+1] plus its projection and f; a path with
	/// fewer than two points returns 0 with vProjection = vPoint and f = 0.
	/// </summary>
	public static int ClosestSegmentInPath( System.Collections.Generic.List<Vector2> path, Vector2 vPoint, out Vector2 vProjection, out float f ) {				
		vProjection = vPoint;
		f = 0;
		
		if( path.Count < 2 ) return 0;
		
		float closestDist = float.MaxValue;
		int closestIndex = 0;
		for( int i=0; i < path.Count-1; ++i ) {
			Vector2 vStart = path[i];
			Vector2 vEnd = path[i+1];

			float curF;
			Vector2 proj = ProjectPointOnSegment( vPoint, vStart, vEnd, out curF );
			float dist = (vPoint - proj).SqrMagnitude ();
			
			// With <= a later segment wins ties, so a point nearest a shared vertex goes to the
			// segment starting there.
			if( dist <= closestDist )
			{							
				closestIndex = i;
				closestDist = dist;
				f = curF;
				vProjection = proj;
			}
		}
		return closestIndex;
	}
	
	public static float DistanceToSegmentSq( Vector2 vPoint, Vector2 vStart, Vector2 vEnd ) {
		float f;
		Vector2 proj = ProjectPointOnSegment( vPoint, vStart, vEnd, out f );
		return (vPoint - proj).SqrMagnitude ();
	}
	
	/// <summary>
	/// dx over dy; GetSlopeInv is dy over dx. A zero denominator gives infinity, or NaN if both
	/// differences are zero.
	/// </summary>
	public static float GetSlope( float fX1, float fY1, float fX2, float fY2 ) {
		return ( fX1 - fX2 ) / ( fY1 - fY2 );
	}
	
	public static float GetSlopeInv( float fX1, float fY1, float fX2, float fY2 ) {
		return ( fY1 - fY2 ) / ( fX1 - fX2 );
	}

	public static float GetSlope( float fX1, float fY1, float fX2, float fY2, bool bInvert ) {
		if( bInvert ) {
			return GetSlopeInv( fX1, fY1, fX2, fY2 );
		}
		return GetSlope( fX1, fY1, fX2, fY2 );
	}
	
	// Returns intersection point between two segments, or none if they don't intersect
	public static bool SegmentIntersect( ref Vector2 vStart, ref Vector2 vEnd, ref Vector2 vStart2, ref Vector2 vEnd2, out Vector2 vIntersection )
	{		
		vIntersection = Vector2.zero;
		Vector2 r = vEnd - vStart;
		Vector2 s = vEnd2 - vStart2;
		
		float denominator = r.x*s.y-r.y*s.x;
		if( denominator == 0 ) return false;
		
		Vector2 qp = vStart2 - vStart;
		float t = qp.x * s.y - qp.y * s.x;
		t /= denominator;
		if( t < 0 || t > 1 ) return false;
		
		float u = qp.x*r.y-qp.y*r.x;
		u /= denominator;		
		if( u < 0 || u > 1 ) return false;
		
		r.x *= t;
		r.y *= t;
		vIntersection = vStart + r;

		return true;
	}

	// Assumes that vS = vEnd2 - vStart2
	public static bool SegmentIntersect( ref Vector2 vStart, ref Vector2 vEnd, ref Vector2 vStart2, ref Vector2 vEnd2, ref Vector2 vS, out Vector2 vIntersection )
	{		
		vIntersection = Vector2.zero;
		Vector2 r = vEnd - vStart;
		
		float denominator = r.x*vS.y-r.y*vS.x;
		if( denominator == 0 ) return false;
		
		Vector2 qp = vStart2 - vStart;
		float t = qp.x * vS.y - qp.y * vS.x;
		t /= denominator;
		if( t < 0 || t > 1 ) return false;
		
		float u = qp.x*r.y-qp.y*r.x;
		u /= denominator;		
		if( u < 0 || u > 1 ) return false;
		
		r.x *= t;
		r.y *= t;
		vIntersection = vStart + r;

		return true;
	}
    
	/// <summary>
	/// True if the bounds touch any player camera's frustum; occlusion is not checked.
	/// </summary>
	public static bool CheckBoundsInFrustrum(Bounds bounds)
	{
		Camera[] cameras = GameObject.FindWithTag(Tags.Player).GetComponentsInChildren<Camera>();
		foreach (Camera camera in cameras)
		{
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
			if (GeometryUtility.TestPlanesAABB(planes, bounds))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The returned source lives only until the temporary object is destroyed after clip.length
	/// seconds.
	/// </summary>
	public static AudioSource PlayClipAt( AudioClip clip, Vector3 pos, float minDistance, float maxDistance, float spread = 0, AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic)
	{
		GameObject tempGO = new GameObject("TempAudio"); // create the temp object
		tempGO.transform.position = pos; // set its position
		AudioSource aSource = tempGO.AddComponent("AudioSource") as AudioSource; // add an audio source
		aSource.clip = clip; // define the clip
		aSource.rolloffMode = rolloffMode;
		aSource.minDistance = minDistance;
		aSource.maxDistance = maxDistance;
		aSource.spread = spread;
		aSource.Play(); // start the sound
		UnityEngine.Object.Destroy(tempGO, clip.length); // destroy object after clip duration
		return aSource; // return the added aSource
	}
}
