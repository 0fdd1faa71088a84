/*
 * Lists the six hex neighbour directions and their (dx, dy) grid shifts in one shared order, and
 * maps a shift back to its direction, so the n-th entry of one unshuffled list pairs with the n-th
 * of the other; Direction.None is in neither.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace QuickCoord {
	public static class DirectionUtils {
		[Pure, NotNull]
		public static List<Direction> GetAllDirections(bool randomize = false) {
			var res = new List<Direction> {
				Direction.UpRight,
				Direction.Right,
				Direction.DownRight,
				Direction.DownLeft,
				Direction.Left,
				Direction.UpLeft
			};
			// Swaps each position with a random index from the whole list, since Random.Range with
			// int bounds excludes the upper one; two shuffled calls are shuffled independently, so
			// their orders no longer pair up.
			if (randomize) {
				for (var m = 0; m < res.Count; m++) {
					var rand = Random.Range(0, res.Count);
					var temp = res[m];
					res[m] = res[rand];
					res[rand] = temp;
				}
			}

			return res;
		}

		[Pure]
		public static Direction GetDirection(int dx, int dy) {
			if (dx == 0 && dy == 1) {
				return Direction.UpRight;
			}
			if (dx == 1 && dy == 1) {
				return Direction.Right;
			}
			if (dx == 1 && dy == 0) {
				return Direction.DownRight;
			}
			if (dx == 0 && dy == -1) {
				return Direction.DownLeft;
			}
			if (dx == -1 && dy == -1) {
				return Direction.Left;
			}
			if (dx == -1 && dy == 0) {
				return Direction.UpLeft;
			}

			// Any other pair, including (0, 0) or (1, -1), throws.
			throw new ArgumentOutOfRangeException("Unknown direction shift " + dx + ", " + dy);
		}

		[Pure, NotNull]
		public static List<(int, int)> GetAllDirectionShifts(bool randomize = false) {
			var res = new List<(int, int)> {
				(0, 1),
				(1, 1),
				(1, 0),
				(0, -1),
				(-1, -1),
				(-1, 0)
			};
			if (randomize) {
				for (var m = 0; m < res.Count; m++) {
					var rand = Random.Range(0, res.Count);
					var temp = res[m];
					res[m] = res[rand];
					res[rand] = temp;
				}
			}

			return res;
		}
	}
}
