/// <summary>
/// A cell position on the map grid: X is the column, Y the row.
/// </summary>
public struct Point {
	public int X;
	public int Y;

	public Point(int x, int y) {
		X = x;
		Y = y;
	}

	public static Point operator +(Point a, Point b) {
		return new Point(a.X + b.X, a.Y + b.Y);
	}

	public static bool operator ==(Point a, Point b) {
		return a.X == b.X && a.Y == b.Y;
	}

	public static bool operator !=(Point a, Point b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		return obj is Point && (Point)obj == this;
	}

	public override int GetHashCode() {
		return X * 397 ^ Y;
	}
}
