using JetBrains.Annotations;
using UnityEngine;
using QuickSaver;

namespace QuickCoord {
	/// <summary>
	/// Procedural grid structure.
	/// </summary>
	[Saveable]
	public struct Coord {
		/// <summary>
		/// X coordinate.
		/// </summary>
		[Save]
		public float x;

		/// <summary>
		/// Y coordinate.
		/// </summary>
		[Save]
		public float y;

		public Coord(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public Coord(Vector2 vector) {
			this.x = vector.x;
			this.y = vector.y;
		}

		public void Deconstruct(out float x, out float y) {
			x = this.x;
			y = this.y;
		}

		[Pure]
		public TileCoord ToTileCoord() {
			// Mathf.RoundToInt sends halves to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
			// Use ToTileCoordFloored where a tile should own the whole interval from its origin
			// upward.
			return new TileCoord(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
		}

		[Pure]
		public TileCoord ToTileCoordFloored() {
			// Flooring goes toward negative infinity, so -0.5 gives -1, not 0.
			return new TileCoord(Mathf.FloorToInt(x), Mathf.FloorToInt(y));
		}

		[Pure]
		public Vector2 ToVector2() {
			return new Vector2(x, y);
		}

		/// <summary>
		/// Returns the normal distance to another coordinate.
		/// </summary>
		/// <param name="coord">Another coordinate to which to determine a distance.</param>
		[Pure]
		public float DistanceTo(Coord coord) {
			return Mathf.Sqrt((x - coord.x)*(x - coord.x) + (y - coord.y)*(y - coord.y));
		}

		/// <summary>
		/// Returns the normal distance to another coordinate.
		/// </summary>
		/// <param name="coord">Another coordinate to which to determine a distance.</param>
		[Pure]
		public float DistanceTo(TileCoord coord) {
			return Mathf.Sqrt((x - coord.x)*(x - coord.x) + (y - coord.y)*(y - coord.y));
		}

		/// <summary>
		/// Moves this coordinates in direction an angle by a given amount.
		/// </summary>
		/// <param name="angle">Angle to move by, in radians.</param>
		/// <param name="distance">Amount to move by.</param>
		[Pure]
		public Coord MoveByAngle(float angle, float distance) {
			return new Coord(x + Mathf.Cos(angle)*distance, y + Mathf.Sin(angle)*distance);
		}

		/// <summary>
		/// Moves this coordinates in direction an angle by a given amount.
		/// </summary>
		/// <param name="angle">Angle to move by, in radians.</param>
		/// <param name="distanceX">Amount to move along the angle.</param>
		/// <param name="distanceY">Amount to move along the angle + 90 degrees.</param>
		[Pure]
		public Coord MoveByAngle(float angle, float distanceX, float distanceY) {
			// distanceY goes perpendicular to the angle, turned 90 degrees toward +y. With angle
			// 0, distanceX 2 and distanceY 1, the result moves by (2, 1).
			return new Coord(
				x + Mathf.Cos(angle)*distanceX + Mathf.Cos(angle + Mathf.PI/2)*distanceY,
				y + Mathf.Sin(angle)*distanceX + Mathf.Sin(angle + Mathf.PI/2)*distanceY
			);
		}

		/// <summary>
		/// Moves this coordinates in direction an angle by a given amount.
		/// </summary>
		/// <param name="angle">Angle to move by, in radians.</param>
		/// <param name="distanceX">Amount to move along the angle.</param>
		/// <param name="distanceY">Amount to move along the angle.</param>
		[Pure]
		public Coord MoveByAngleIndependent(float angle, float distanceX, float distanceY) {
			// Each axis gets its own distance, so unequal values stretch the step into an ellipse.
			// Equal values give the same result as MoveByAngle(angle, d).
			return new Coord(x + Mathf.Cos(angle)*distanceX, y + Mathf.Sin(angle)*distanceY);
		}

		[Pure]
		public Coord Normalized() {
			float magnitude = Mathf.Sqrt(x*x + y*y);
			// A zero vector has no direction, so it returns zero rather than dividing by zero and
			// yielding NaN.
			if (magnitude == 0) return new Coord(0, 0);
			float inversed = 1/magnitude;
			float normalizedX = x*inversed;
			float normalizedY = y*inversed;
			return new Coord(normalizedX, normalizedY);
		}

		[Pure]
		public Coord Absed() {
			// FullX and FullY round, so this returns the nearest whole position: (1.6, -2.3) gives
			// (2, -2).
			return new Coord(FullX, FullY);
		}

		[Pure]
		public Coord Fraction() {
			// This is the offset from the nearest tile centre, each part within [-0.5, 0.5]: (2.7,
			// 1.2) gives (-0.3, 0.2).
			return new Coord(x - FullX, y - FullY);
		}

		[Pure]
		public Coord Added(float addX, float addY) {
			return new Coord(x + addX, y + addY);
		}

		/// <summary>
		/// Returns this coord, but with magnitude equal or below <see cref="maxMagnitude"/>.
		/// </summary>
		/// <param name="maxMagnitude">Magnitude to aim for on initial.</param>
		[Pure]
		public Coord Mined(float maxMagnitude) {
			float magnitude = Magnitude();
			if (magnitude <= maxMagnitude) {
				return this;
			}
			// Scaling both parts keeps the direction. (3, 4) with a maximum of 2.5 gives scale 0.5
			// and (1.5, 2).
			float scale = maxMagnitude/magnitude;
			return new Coord(x*scale, y*scale);
		}

		/// <summary>
		/// Returns this coord, but with magnitude equal or above <see cref="minMagnitude"/>.
		/// </summary>
		/// <param name="minMagnitude">Magnitude to aim for on initial.</param>
		[Pure]
		public Coord Maxed(float minMagnitude) {
			float magnitude = Magnitude();
			if (magnitude >= minMagnitude) {
				return this;
			}
			// A zero vector has no direction to scale along, so it stays as it is.
			if (magnitude == 0) return this;
			// (0.3, 0.4) with a minimum of 1 gives scale 2 and (0.6, 0.8).
			float scale = minMagnitude/magnitude;
			return new Coord(x*scale, y*scale);
		}

		/// <summary>
		/// Checks whether the rounded-to-grid coords match the passed.
		/// </summary>
		[Pure]
		public bool MatchesWhole(int givenX, int givenY) {
			return Mathf.RoundToInt(x) == givenX && Mathf.RoundToInt(y) == givenY;
		}
		
		[Pure]
		public float Magnitude() {
			return Mathf.Sqrt(x*x + y*y);
		}

		public float Angle() {
			// Radians in [-pi, pi], measured from +x toward +y. This is the same convention as
			// MoveByAngle and FromAngle.
			return Mathf.Atan2(y, x);
		}

		[Pure]
		public float AngleTo(Coord coord) {
			return Mathf.Atan2(coord.y - y, coord.x - x);
		}

		[Pure]
		public bool NearCenter(float threshold = .2f) {
			// Measures the distance from the nearest tile centre, not from the origin.
			return Fraction().Magnitude() < threshold;
		}

		[Pure]
		public Coord HalfWayTo(Coord c) {
			return new Coord((x + c.x)/2, (y + c.y)/2);
		}

		[Pure]
		public Coord Towards(Coord c, float percent) {
			// Not clamped: percent 0 gives this, 1 gives c, and values outside 0..1 extrapolate.
			// LerpTo clamps instead.
			return new Coord(x + (c.x-x)*percent, y + (c.y-y)*percent);
		}

		[Pure]
		public Coord DirectionTowards(Coord targetCoord) {
			return (targetCoord - this).Normalized();
		}

		[Pure]
		public Coord RandomShift(float maxDistance) {
			// The distance is uniform, not the area, so shifted points crowd toward the centre.
			return MoveByAngle(Random.value*Mathf.PI*2, Random.Range(0, maxDistance));
		}

		[Pure]
		public Coord RandomShift(float minDistance, float maxDistance) {
			return MoveByAngle(Random.value*Mathf.PI*2, Random.Range(minDistance, maxDistance));
		}

		[Pure]
		public Coord Flipped() {
			return new Coord(-x, -y);
		}

		[Pure]
		public Coord XFlipped() {
			return new Coord(-x, y);
		}
		
		[Pure]
		public Coord YFlipped() {
			return new Coord(x, -y);
		}

		[Pure]
		public Coord Overshoot(Coord lastCoord, float timer, float deltaTime) {
			// The timer is expressed in frames and negated: timer 0.01 over deltaTime 0.02 gives
			// overshoot -0.5. A deltaTime of zero makes the factor infinite.
			return Overshoot(lastCoord, -(timer/deltaTime));
		}

		[Pure]
		public Coord Overshoot(Coord lastCoord, float overshoot) {
			// A negative overshoot carries past this point, away from lastCoord. A positive one
			// pulls back toward it. With last (0,0), this (1,0) and overshoot -0.5, the result is
			// (1.5,0).
			Coord change = (this - lastCoord)*overshoot;
			return this - change;
		}

		public int FullX => Mathf.RoundToInt(x);

		public int FullY => Mathf.RoundToInt(y);

		[Pure]
		public static Coord FromAngle(float angle, float magnitude = 1, bool verticalSquash = false) {
			// Squash halves only y, so the offsets trace an ellipse twice as wide as it is tall.
			return new Coord(Mathf.Cos(angle)*magnitude, Mathf.Sin(angle)*magnitude*(verticalSquash ? .5f : 1));
		}

		[Pure]
		public Coord RandomlyOffset(float maxAmount, bool verticalSquash = false) {
			return RandomlyOffset(0, maxAmount, verticalSquash);
		}

		[Pure]
		public Coord RandomlyOffset(float minAmount, float maxAmount, bool verticalSquash = false) {
			var angle = Random.Range(0, 2*Mathf.PI);
			var amount = Random.Range(minAmount, maxAmount);
			return this + FromAngle(angle, amount, verticalSquash);
		}
		
		#region Static operations

		[Pure]
		public static Coord operator +(Coord c1, Coord c2) {
			return new Coord(c1.x + c2.x, c1.y + c2.y);
		}
		
		[Pure]
		public static Coord operator -(Coord c1, Coord c2) {
			return new Coord(c1.x - c2.x, c1.y - c2.y);
		}

		[Pure]
		public static Coord operator +(Coord c, float n) {
			return new Coord(c.x + n, c.y + n);
		}
		
		[Pure]
		public static Coord operator -(Coord c, float n) {
			return new Coord(c.x - n, c.y - n);
		}

		[Pure]
		public static Coord operator *(Coord c, float n) {
			return new Coord(c.x*n, c.y*n);
		}

		[Pure]
		public static Coord operator /(Coord c, float n) {
			return new Coord(c.x/n, c.y/n);
		}

		[Pure]
		public Coord LerpTo(Coord target, float amount) {
			// Mathf.Lerp clamps amount to [0, 1], so this never passes target.
			return new Coord(Mathf.Lerp(x, target.x, amount), Mathf.Lerp(y, target.y, amount));
		}

		[Pure]
		public static Coord RandomInRange(float range = 1) {
			var random = Random.insideUnitCircle;
			// range acts as a diameter: range 1 gives points within 0.5 of the origin.
			return new Coord(random.x*range/2, random.y*range/2);
		}
		#endregion
	}
}
