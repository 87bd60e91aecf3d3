/*
 * Integer rectangle stored as four edges (min and max on each axis) rather than as an origin plus
 * a size. The constructors and Set turn left, top, width and height into edges, and the size
 * getters derive from them. Equality and hashing compare all four edges.
 */
using UnityEngine;

public struct IntRect {
	private int _xMin;
	private int _xMax;
	private int _yMin;
	private int _yMax;
	public IntRect(IntRect source) {
		_xMin = source.xMin;
		_xMax = source.xMax;
		_yMin = source.yMin;
		_yMax = source.yMax;
	}

	/// <summary>
	/// Example: (2, 3, 4, 5) stores xMin 2, xMax 6, yMin 3, yMax 8, so width reads back as 4 and
	/// height as 5.
	/// </summary>
	public IntRect(int left, int top, int width, int height) {
		_xMin = left;
		_yMin = top;
		_xMax = left + width;
		_yMax = top + height;
	}
	public int bottom {
		get {
			return _yMax;
		}
	}

	public int height {
		get {
			return _yMax - _yMin;
		}
		// Moves only the max edge; the min edge stays where it is.
		set {
			_yMax = _yMin + value;
		}
	}

	public int left {
		get {
			return _xMin;
		}
	}

	public int right {
		get {
			return _xMax;
		}
	}

	public int top {
		get {
			return _yMin;
		}
	}

	public int width {
		get {
			return _xMax - _xMin;
		}
		set {
			_xMax = _xMin + value;
		}
	}

	/// <summary>
	/// Setting x or xMin moves only the left edge and keeps the right one, so width changes: x
	/// going from 2 to 4 with xMax 6 leaves width 2.
	/// </summary>
	public int x {
		get {
			return _xMin;
		}
		set {
			_xMin = value;
		}
	}

	public int xMax {
		get {
			return _xMax;
		}
		set {
			_xMax = value;
		}
	}

	public int xMin {
		get {
			return _xMin;
		}
		set {
			_xMin = value;
		}
	}

	public int y {
		get {
			return _yMin;
		}
		set {
			_yMin = value;
		}
	}

	public int yMax {
		get {
			return _yMax;
		}
		set {
			_yMax = value;
		}
	}

	public int yMin {
		get {
			return _yMin;
		}
		set {
			_yMin = value;
		}
	}
	
	/// <summary>
	/// Any object that is not an IntRect is unequal; otherwise the == operator decides.
	/// </summary>
	public override bool Equals(object other) {
		if (!(other is IntRect))
		{
			return false;
		}
		return (IntRect)other == this;
	}
	
	/// <summary>
	/// Combines the edges in a fixed order with seed 17 and multiplier 23, so equal rectangles
	/// always hash alike, matching Equals.
	/// </summary>
	public override int GetHashCode() {
		int hash = 17;
		hash = hash * 23 + _xMin.GetHashCode();
		hash = hash * 23 + _yMin.GetHashCode();
		hash = hash * 23 + _xMax.GetHashCode();
		hash = hash * 23 + _yMax.GetHashCode();
		return hash;
	}

	public void Set(int left, int top, int width, int height) {
		_xMin = left;
		_yMin = top;
		_xMax = left + width;
		_yMax = top + height;
	}

	public static bool operator !=(IntRect lhs, IntRect rhs) {
		return lhs._xMin != rhs._xMin
			|| lhs._yMin != rhs._yMin
			|| lhs._xMax != rhs._xMax
			|| lhs._yMax != rhs._yMax;
	}

	public static bool operator ==(IntRect lhs, IntRect rhs) {
		return lhs._xMin == rhs._xMin
			&& lhs._yMin == rhs._yMin
			&& lhs._xMax == rhs._xMax
			&& lhs._yMax == rhs._yMax;
	}
}
