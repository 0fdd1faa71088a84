/*
 * Converts grid offsets into visual offsets on a hex layout, either from one named shift direction
 * or from a pair of grid amounts, and every overload returns a new Coord without changing the
 * source.
 */
using JetBrains.Annotations;

namespace QuickCoord {
	public static class CoordHexExtensions {
		
		[PublicAPI, Pure]
		public static Coord HexShiftVisual(this Coord source, HexShiftDirection shift, float amount) {
			// Each named shift matches the pair form below: Up equals amounts (0, amount), Down
			// (0, -amount), Right (2*amount, 0) and Left (-2*amount, 0), while any other enum
			// value throws.
			switch (shift) {
				case HexShiftDirection.Up:
					return new Coord(source.x - amount/2, source.y + amount/2);
				case HexShiftDirection.Right:
					return new Coord(source.x + amount, source.y + amount);
				case HexShiftDirection.Down:
					return new Coord(source.x + amount/2, source.y - amount/2);
				case HexShiftDirection.Left:
					return new Coord(source.x - amount, source.y - amount);
				default:
					throw new System.ArgumentOutOfRangeException(nameof(shift), shift, null);
			}
		}
		
		[PublicAPI, Pure]
		public static Coord HexShiftVisual(this Coord source, Coord amount) {
			return new Coord(source.x + (amount.x - amount.y)/2, source.y + (amount.x + amount.y)/2);
		}
		
		[PublicAPI, Pure]
		public static Coord HexShiftVisual(this Coord source, UnityEngine.Vector2 amount) {
			return new Coord(source.x + (amount.x - amount.y)/2, source.y + (amount.x + amount.y)/2);
		}
		
		[PublicAPI, Pure]
		public static Coord HexShiftVisual(this Coord source, float amountX, float amountY) {
			return new Coord(source.x + (amountX - amountY)/2, source.y + (amountX + amountY)/2);
		}
	}
}
