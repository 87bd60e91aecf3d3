/*
 * Undirected edge between two vertex indices; two edges are equal whichever order their endpoints
 * are given in.
 */
using System;

namespace Triangulator.Geometry
{
	public class Edge : IEquatable<Edge>
	{		
		public Edge (int point1, int point2)
		{
			p1 = point1;
			p2 = point2;
		}
		
		public Edge () : this(0, 0) { }
		
		public bool Equals(Edge other)
		{
			return (p1 == other.p2 && p2 == other.p1 || p1 == other.p1 && p2 == other.p2);
		}
		
		public int p1;
		public int p2;
	}
}
