using System;
using System.Collections.Generic;
using Triangulator.Geometry;

namespace Triangulator {
	
	/// <summary>
	/// Incremental insertion: each point removes every triangle whose circumcircle holds it, then
	/// re-fans the hole from that point.
	/// </summary>
	public class Delauney
	{
		/// <summary> Triangulates the set of vertices into a Delauney triangulation. </summary>
		public static List <Geometry.Triangle> Triangulate (List <Geometry.Point> Vertex)
		{
			int vertexCount = Vertex.Count;
			if (vertexCount < 3)
				throw new ArgumentException ("Need at least three vertices for triangulation");
			
			// used to prevent infinite loops with invalid vertex data.
			// (such as when all vertices are coincident, or colinear, or too close together)
			int maxTriangleCount = 4 * vertexCount;
			
			// determine the maximum area the points encompass
			
			double xMin = Vertex[0].X;
			double yMin = Vertex[0].Y;
			double xMax = xMin;
			double yMax = yMin;
			
			for (int i = 1; i < vertexCount; i++)
			{
				if (Vertex[i].X < xMin) xMin = Vertex[i].X;
				if (Vertex[i].X > xMax) xMax = Vertex[i].X;
				if (Vertex[i].Y < yMin) yMin = Vertex[i].Y;
				if (Vertex[i].Y > yMax) yMax = Vertex[i].Y;
			}
			
			double dx = xMax - xMin;
			double dy = yMax - yMin;
			
			double deltaMax = (dx > dy) ? dx : dy;
			
			double midx = (xMax + xMin) * 0.5;
			double midy = (yMax + yMin) * 0.5;
			
			// create three temporary vertices to form the first temporary triangle
			// the triangle is large enough to completely contain the area containing the given vertices.
			
			Vertex.Add (new Geometry.Point (midx - (2 * deltaMax), midy - deltaMax));
			Vertex.Add(new Geometry.Point (midx, midy + (2 * deltaMax)));
			Vertex.Add(new Geometry.Point (midx + (2 * deltaMax), midy - deltaMax));
			
			// initialize the triangle list, add the first triangle
			
			List <Geometry.Triangle> triangleList = new List <Geometry.Triangle> ();
			// The super triangle's indices are vertexCount and up, so any index at or above
			// vertexCount marks a temporary point.
			triangleList.Add (new Geometry.Triangle(vertexCount, vertexCount + 1, vertexCount + 2));
			
			for (int c = 0; c < vertexCount; c++)
			{
				// edges to be added to the triangulation this pass
				List <Geometry.Edge> edgeBuffer = new List<Geometry.Edge> ();
				
				// for each known triangle in the triangulation
				for (int t = 0; t < triangleList.Count; t++)
				{
					// if the vertex[c] lies within the circumcircle of triangle[a]
					if (InCircle(Vertex[c], Vertex[triangleList[t].p1], Vertex[triangleList[t].p2], Vertex[triangleList[t].p3]))
					{
						// store the edges of, and remove that triangle.
						
						edgeBuffer.Add (new Geometry.Edge (triangleList[t].p1, triangleList[t].p2));
						edgeBuffer.Add (new Geometry.Edge (triangleList[t].p2, triangleList[t].p3));
						edgeBuffer.Add (new Geometry.Edge (triangleList[t].p3, triangleList[t].p1));
						
						triangleList.RemoveAt (t);
						// RemoveAt shifts the next triangle into slot t, so t is checked again.
						t--;
					}
				}
				
				if (c >= vertexCount)
					continue;
				
				// delete duplicate edges
				//  this leaves the edges of the enclosing polygon only
				
				for (int j = edgeBuffer.Count - 2; j >= 0; j--)
				{
					for (int k = edgeBuffer.Count - 1; k >= (j + 1); k--)
					{
						// if these two edges are coincident
						if (edgeBuffer[j].Equals (edgeBuffer[k]))
						{
							// remove from the end first
							
							edgeBuffer.RemoveAt (k);
							// k is always greater than j, so removing k first keeps index j
							// pointing at the same edge.
							edgeBuffer.RemoveAt (j);
							
							// k and j are invalidated at this point
							
							k--;
						}
						else
						{
							// move on, these edges are not coincident.
						}
					}
				}
				
				// add a new triangle for each edge of the polygon created by the now deleted triangles
				//  defined by vertex[c] and the edge
				// (include all of the vertices of the seeding edges)
				
				for (int j = 0; j < edgeBuffer.Count; j++)
				{
					// prevent infinite loops from bad data
					
					if (triangleList.Count >= maxTriangleCount)
						return triangleList;
					
					triangleList.Add (new Geometry.Triangle(edgeBuffer[j].p1, edgeBuffer[j].p2, c));
				}
				
				edgeBuffer.Clear ();
				edgeBuffer = null;
			}
			
			// remove all remaining triangles that touch a vertice of the supertriangle
			
			for (int t = triangleList.Count - 1; t >= 0; t--)
			{
				// Only triangles whose three indices all name original points are kept.
				if ((triangleList[t].p1 < vertexCount) && (triangleList[t].p2 < vertexCount) && (triangleList[t].p3 < vertexCount))
				{
					// no problem, triangle is drawn between three vertices in our original list
				}
				else
				{
					// this triangle contains a vertex from our super triangle, remove it
					
					triangleList.RemoveAt (t);
				}
			}
			
			// remove the temporary vertices for the super triangle
			Vertex.RemoveAt (Vertex.Count - 1);
			Vertex.RemoveAt (Vertex.Count - 1);
			Vertex.RemoveAt (Vertex.Count - 1);
			
			triangleList.TrimExcess ();
			return triangleList;
		}
		
		/// <summary> Triangulates the given points into a field of edges. </summary>
		public static void TriangulateEdges (List <Point> points, List <Pair <int, int> > edges)
		{
			edges.Clear ();
			
			// Triangulate adds to and removes from its list, so it works on a copy and the
			// caller's points stay untouched.
			List <Geometry.Point> copyPoints = new List <Geometry.Point> (points.Count);
			foreach (Point p in points)
				copyPoints.Add (new Geometry.Point (p.X, p.Y));
			
			List <Geometry.Triangle> triangles = Triangulate (copyPoints);
			
			foreach (Geometry.Triangle t in triangles)
			{
				// Indices are stored as (min, max) so an edge shared by two triangles compares
				// equal and is added once. Contains is a linear scan.
				Pair <int, int> pair1 = new Pair <int, int> (Math.Min (t.p1, t.p2), Math.Max (t.p1, t.p2));
				Pair <int, int> pair2 = new Pair <int, int> (Math.Min (t.p1, t.p3), Math.Max (t.p1, t.p3));
				Pair <int, int> pair3 = new Pair <int, int> (Math.Min (t.p2, t.p3), Math.Max (t.p2, t.p3));
				
				if (!edges.Contains (pair1))
					edges.Add (pair1);
				if (!edges.Contains (pair2))
					edges.Add (pair2);
				if (!edges.Contains (pair3))
					edges.Add (pair3);
			}
		}
		
		// tests if p lies within the circumcircle that is defined by p1, p2 and p3
		private static bool InCircle (Geometry.Point p, Geometry.Point p1, Geometry.Point p2, Geometry.Point p3)
		{
			//  if the points of the triangle are in clockwise order, the sign of
			//  the return of this function is inverted with respect to it being
			//  inside the circumcircle
			
			// NOTE: this limits this calculation to triangles that are defined in
			//  counter clockwise order. (since we always do this it is redundant
			//  to perform a clockwise test here)
			
			// We can save quite a bit of time if we're only testing colinearity
			// using the double epsilon, since so many points are horizontal and vertical.
			
			if (Math.Abs (p1.Y - p2.Y) < double.Epsilon && Math.Abs(p2.Y - p3.Y) < double.Epsilon)
				return false;
			
			double m1, m2, mx1, mx2, my1, my2;
			double xc, yc;
			
			// Check for coincident points
			
			if (Math.Abs (p2.Y - p1.Y) < double.Epsilon)
			{
				m2 = - (p3.X - p2.X) / (p3.Y - p2.Y);
				mx2 = (p2.X + p3.X) / 2.0;
				my2 = (p2.Y + p3.Y) / 2.0;
				xc = (p2.X + p1.X) / 2.0;
				yc = (m2 * (xc - mx2)) + my2;
			}
			else if (Math.Abs (p3.Y - p2.Y) < double.Epsilon)
			{
				m1 = - (p2.X - p1.X) / (p2.Y - p1.Y);
				mx1 = (p1.X + p2.X) / 2.0;
				my1 = (p1.Y + p2.Y) / 2.0;
				xc = (p3.X + p2.X) / 2.0;
				yc = (m1 * (xc - mx1)) + my1;
			}
			else
			{
				m1 = - (p2.X - p1.X) / (p2.Y - p1.Y);
				m2 = - (p3.X - p2.X) / (p3.Y - p2.Y);
				mx1 = (p1.X + p2.X) / 2.0;
				mx2 = (p2.X + p3.X) / 2.0;
				my1 = (p1.Y + p2.Y) / 2.0;
				my2 = (p2.Y + p3.Y) / 2.0;
				// The center is where the perpendicular bisectors of p1-p2 and p2-p3 meet.
				xc = (m1 * mx1 - m2 * mx2 + my2 - my1) / (m1 - m2);
				yc = (m1 * (xc - mx1)) + my1;
			}
			
			// use the distance formula twice, it was less code than
			//  reworking the above formula to compare a distance
			//  against two radii
			
			double dx = p2.X - xc;
			double dy = p2.Y - yc;
			double rsqr = dx * dx + dy * dy;
			
			dx = p.X - xc;
			dy = p.Y - yc;
			double drsqr = dx * dx + dy * dy;
			
			// A point exactly on the circle counts as inside.
			return (drsqr <= rsqr);
		}
	}
}
