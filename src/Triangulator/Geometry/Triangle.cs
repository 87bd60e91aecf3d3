/*
 * Triangle held as three indices into a vertex list, not as coordinates.
 */
namespace Triangulator.Geometry
{
	public struct Triangle
	{
		public Triangle (int point1, int point2, int point3)
		{
			p1 = point1;
			p2 = point2;
			p3 = point3;
		}
		
		public int p1;
		public int p2;
		public int p3;
	}
}
