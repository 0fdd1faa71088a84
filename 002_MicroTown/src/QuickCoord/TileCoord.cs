/*
 * Integer grid position with hex-step, Chebyshev and Euclidean distances, bounds checks, value
 * equality, ordering and component-wise arithmetic. Equality and hashing both use the two fields,
 * so equal coordinates hash alike; mixed operators with Coord return a float Coord.
 */
using JetBrains.Annotations;
using UnityEngine;
using QuickSaver;

namespace QuickCoord {
	/// <summary>
	/// Discreet integer version of <see cref="Coord"/>.
	/// </summary>
	[Saveable]
	public struct TileCoord {
		[Save]
		public int x;
		
		[Save]
		public int y;

		public TileCoord(int x, int y) {
			this.x = x;
			this.y = y;
		}

		public void Deconstruct(out int x, out int y) {
			x = this.x;
			y = this.y;
		}

		[Pure]
		public Coord ToCoord() {
			return new Coord(x, y);
		}

		[Pure]
		public int TileDistanceTo(TileCoord coord) {
			int dx = coord.x - x;
			int dy = coord.y - y;
			// Hex step count is the largest of |dx|, |dy| and |dx - dy|, so each of the six
			// neighbour shifts counts as 1: from (0,0), (1,1) gives max(1,1,0) = 1 but (1,-1)
			// gives max(1,1,2) = 2.
			return Mathf.Max(Mathf.Abs(dx), Mathf.Max(Mathf.Abs(dy), Mathf.Abs(dx - dy)));
		}

		[Pure]
		public static int TileDistanceTo(int fromX, int fromY, int toX, int toY) {
			int dx = toX - fromX;
			int dy = toY - fromY;
			return Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy), Mathf.Abs(dx - dy));
		}
		
		[Pure]
		public float DistanceTo(Coord coord) {
			return Mathf.Sqrt((coord.x-x)*(coord.x-x) + (coord.y-y)*(coord.y-y));
		}

		[Pure]
		public int SquareDistanceTo(TileCoord coord) {
			// A diagonal counts as one step, so (0,0) to (3,1) gives 3.
			return Mathf.Max(Mathf.Abs(coord.x-x), Mathf.Abs(coord.y-y));
		}

		[Pure]
		public bool InBounds(int max) {
			// Lower bound inclusive, upper exclusive: InBounds(4) accepts 0 to 3 on both axes.
			return x >= 0 && y >= 0 && x < max && y < max;
		}
		
		[Pure]
		public bool InBounds(int min, int max) {
			return x >= min && y >= min && x < max && y < max;
		}
		
		[Pure]
		public bool InBounds(int minX, int minY, int maxX, int maxY) {
			return x >= minX && y >= minY && x < maxX && y < maxY;
		}
		
		[Pure]
		public TileCoord Added(int addX, int addY) {
			return new TileCoord(x + addX, y + addY);
		}

		#region Operations

		[Pure]
		public static bool operator ==(TileCoord c1, TileCoord c2) {
			return c1.x == c2.x && c1.y == c2.y;
		}
		
		[Pure]
		public static bool operator !=(TileCoord c1, TileCoord c2) {
			return c1.x != c2.x || c1.y != c2.y;
		}

		[Pure]
		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) return false;
			return obj is TileCoord && Equals((TileCoord) obj);
		}

		[Pure]
		public override int GetHashCode() {
			// Example: (1, 2) hashes to 10000 ^ 2 = 10002.
			return x*10000 ^ y;
		}

		[Pure]
		public bool Equals(TileCoord other) {
			return this == other;
		}

		[Pure]
		public static bool operator <(TileCoord c1, TileCoord c2) {
			// Orders by distance from the origin, breaking ties on x: (0,3) < (3,0) because both
			// have magnitude 3 and 0 < 3.
			return c1.Magnitude() < c2.Magnitude() || c1.Magnitude() == c2.Magnitude() && c1.x < c2.x;
		}

		[Pure]
		public float Magnitude() {
			return Mathf.Sqrt(x*x + y*y);
		}

		[Pure]
		public static bool operator >(TileCoord c1, TileCoord c2) {
			// Unlike <, this compares components: true when neither coordinate is smaller and at
			// least one is larger, so (2,1) > (1,1), but neither (2,0) > (0,2) nor the reverse
			// holds.
			return c1.x > c2.x && c1.y > c2.y || c1.x == c2.x && c1.y > c2.y || c1.x > c2.x && c1.y == c2.y;
		}

		[Pure]
		public static TileCoord operator +(TileCoord c1, TileCoord c2) {
			return new TileCoord(c1.x + c2.x, c1.y + c2.y);
		}
		
		[Pure]
		public static TileCoord operator -(TileCoord c1, TileCoord c2) {
			return new TileCoord(c1.x - c2.x, c1.y - c2.y);
		}

		[Pure]
		public static Coord operator +(TileCoord c1, Coord c2) {
			return new Coord(c1.x + c2.x, c1.y + c2.y);
		}
		
		[Pure]
		public static Coord operator -(TileCoord c1, Coord c2) {
			return new Coord(c1.x - c2.x, c1.y - c2.y);
		}
		
		[Pure]
		public static TileCoord operator +(TileCoord c, int n) {
			return new TileCoord(c.x + n, c.y + n);
		}
		
		[Pure]
		public static TileCoord operator -(TileCoord c, int n) {
			return new TileCoord(c.x - n, c.y - n);
		}
		
		[Pure]
		public static TileCoord operator *(TileCoord c, int n) {
			return new TileCoord(c.x*n, c.y*n);
		}

		/// <summary>
		/// Integer division operator. It is important to note that it also truncates.
		/// </summary>
		[Pure]
		public static TileCoord operator /(TileCoord c, int divider) {
			// Integer division truncates toward zero, so (-3, 5) / 2 gives (-1, 2); a divider of 0
			// throws DivideByZeroException.
			return new TileCoord(c.x / divider, c.y / divider);
		}
		#endregion
	}
}
