/*
 * Moves a TileCoord to neighbouring tiles by Direction, using the same (dx, dy) steps that
 * DirectionUtils pairs with each direction. The single-step, scaled and chained overloads all
 * return new values; Direction.None leaves the position as it is and any other unknown value
 * throws.
 */
using System;
using JetBrains.Annotations;

namespace QuickCoord {
	public static class TileCoordDirectionExtensions {
		[Pure]
		public static TileCoord Shift(this TileCoord source, Direction direction) {
			switch (direction) {
				case Direction.UpRight:
					return new TileCoord(source.x, source.y + 1);
				case Direction.Right:
					return new TileCoord(source.x + 1, source.y + 1);
				case Direction.DownRight:
					return new TileCoord(source.x + 1, source.y);
				case Direction.DownLeft:
					return new TileCoord(source.x, source.y - 1);
				case Direction.Left:
					return new TileCoord(source.x - 1, source.y - 1);
				case Direction.UpLeft:
					return new TileCoord(source.x - 1, source.y);
				case Direction.None:
					return new TileCoord(source.x, source.y);
				default:
					throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
			}
		}

		[Pure]
		public static TileCoord Shift(this TileCoord source, Direction direction, int amount) {
			// Scales the one-step offset by amount, so a negative amount moves the opposite way;
			// from (0,0), Right with 2 gives (2,2), which TileDistanceTo counts as 2 steps.
			switch (direction) {
				case Direction.UpRight:
					return new TileCoord(source.x, source.y + amount);
				case Direction.Right:
					return new TileCoord(source.x + amount, source.y + amount);
				case Direction.DownRight:
					return new TileCoord(source.x + amount, source.y);
				case Direction.DownLeft:
					return new TileCoord(source.x, source.y - amount);
				case Direction.Left:
					return new TileCoord(source.x - amount, source.y - amount);
				case Direction.UpLeft:
					return new TileCoord(source.x - amount, source.y);
				case Direction.None:
					return new TileCoord(source.x, source.y);
				default:
					throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
			}
		}

		[Pure]
		public static TileCoord Shift(this TileCoord source, params Direction[] directions) {
			// Applies each direction in order, and an empty list returns source; UpRight then
			// DownRight from (0,0) reaches (1,1), the same as Right.
			var res = source;
			foreach (var dir in directions) {
				res = Shift(res, dir);
			}

			return res;
		}
	}
}
