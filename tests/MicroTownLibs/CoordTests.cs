/*
 * Checks Coord vector arithmetic, TileCoord hex and square distances, agreement between
 * directions, shifts and GetDirection, path smoothing, and the exception for a step that is not a
 * neighbour. Nothing is shared between tests and no engine state is touched.
 */
using System;
using QuickCoord;
using Xunit;

namespace Tests.MicroTownLibs {
    public class CoordTests {
        /// <summary>
        /// Comparing to four decimal places keeps float rounding from failing an exact check.
        /// </summary>
        private static void Near(float x, float y, Coord c) {
            Assert.Equal(x, c.x, 4);
            Assert.Equal(y, c.y, 4);
        }

        [Fact]
        public void Coord_Arithmetic() {
            var c = new Coord(3, 4);
            // The vector (3, 4) is a 3-4-5 triangle, so its magnitude is 5.
            Assert.Equal(5f, c.Magnitude(), 4);
            Near(4, 6, c + new Coord(1, 2));
            Near(2, 3, c - 1);
            Near(1.5f, 2, c / 2);
            // A magnitude of 5 capped at 2.5 halves the vector to (1.5, 2). Maxed(2) leaves it
            // alone, and Maxed(10) doubles it to (6, 8).
            Near(1.5f, 2, c.Mined(2.5f));
            Near(3, 4, c.Maxed(2));
            Near(6, 8, c.Maxed(10));
            Near(0.6f, 0.8f, c.Normalized());
            // The zero vector normalizes to zero rather than dividing by a zero length.
            Near(0, 0, new Coord(0, 0).Normalized());
            Near(1.5f, 0, new Coord(1, 0).Overshoot(new Coord(0, 0), -0.5f));
            // The expected (5, 6) equals (3, 4) plus twice the difference (1, 1).
            Near(5, 6, c.Towards(new Coord(4, 5), 2));
            Near(2, 1, new Coord(0, 0).MoveByAngle(0, 2, 1));
        }

        [Fact]
        public void TileCoord_HexDistance_TreatsOnlyTheSixNeighboursAsOneStep() {
            var origin = new TileCoord(5, 5);
            foreach (var direction in DirectionUtils.GetAllDirections()) {
                Assert.Equal(1, origin.TileDistanceTo(origin.Shift(direction)));
            }
            // (6, 4) needs two hex steps and (7, 4) needs three.
            Assert.Equal(2, origin.TileDistanceTo(new TileCoord(6, 4)));
            Assert.Equal(3, origin.TileDistanceTo(new TileCoord(7, 4)));
            Assert.Equal(3, TileCoord.TileDistanceTo(5, 5, 7, 4));
            // The square distance to (7, 4) is 2, the larger of |dx| = 2 and |dy| = 1, where the
            // hex distance was 3.
            Assert.Equal(2, origin.SquareDistanceTo(new TileCoord(7, 4)));
        }

        // Shift, GetDirection and the two direction lists must agree, since roads and pathing
        // move between them.
        [Fact]
        public void Directions_ShiftAndGetDirection_AreInverse() {
            var directions = DirectionUtils.GetAllDirections();
            var shifts = DirectionUtils.GetAllDirectionShifts();
            var origin = new TileCoord(5, 5);
            for (var i = 0; i < 6; i++) {
                var shifted = origin.Shift(directions[i]);
                Assert.Equal(shifts[i], (shifted.x - 5, shifted.y - 5));
                Assert.Equal(directions[i], DirectionUtils.GetDirection(shifted.x - 5, shifted.y - 5));
                // Shifting three times in one direction at once must match three single shifts.
                Assert.Equal(origin.Shift(directions[i], 3), origin.Shift(directions[i], directions[i], directions[i]));
            }
            // Direction.None leaves the position unchanged.
            Assert.Equal(origin, origin.Shift(Direction.None));
        }

        [Fact]
        public void Smooth_LeavesPointsWithAFullWindowOfAStraightEvenlySpacedPathInPlace() {
            // Six points one unit apart along x.
            var path = new[] { new Coord(0, 0), new Coord(1, 0), new Coord(2, 0), new Coord(3, 0), new Coord(4, 0), new Coord(5, 0) };

            var smoothed = CoordPathSmoother.Smooth(path, 1f);

            // Only indices 2 and 3 have two neighbours on each side, so only they are checked.
            for (var i = 2; i < path.Length - 2; i++) Near(i, 0, smoothed[i]);
        }

        [Fact]
        public void GetDirection_OfANonNeighbourStep_Throws() {
            // (1, -1) is not one of the six neighbour shifts.
            Assert.Throws<ArgumentOutOfRangeException>(() => DirectionUtils.GetDirection(1, -1));
        }
    }
}
