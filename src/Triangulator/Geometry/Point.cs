/*
 * Mutable 2D point with double coordinates, plus a generic subclass that carries one extra
 * attribute.
 */
using System;

namespace Triangulator.Geometry
{	
	public class Point
	{
		protected double _X, _Y;

		public Point(double x, double y)
		{
			_X = x;
			_Y = y;
		}

		public double X
		{
			get { return _X; }
			set { _X = value; }
		}

		public double Y
		{
			get { return _Y; }
			set { _Y = value; }
		}

		/// <summary>
		/// Compares coordinates exactly, with no tolerance.
		/// </summary>
		public bool Equals2D(Point other)
		{
			return (X == other.X && Y == other.Y);
		}
	}
	
	public class Point<T> : Point
	{
		T _attr;
		
		public Point (double x, double y, T attribute)
			: base(x, y)
		{
			_attr = attribute;
		}
		
		/// <summary>
		/// Attribute falls back to default(T), such as null or 0.
		/// </summary>
		public Point (double x, double y)
			: this(x, y, default(T))
		{}

		public T Attribute
		{
			get { return _attr; }
			set { _attr = value; }
		}
	}
}
