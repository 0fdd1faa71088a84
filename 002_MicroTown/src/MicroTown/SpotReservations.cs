using System.Collections.Generic;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    /// <summary>Nothing to do with other reservations, used for actions of not building tasks - fighting, sitting etc.</summary>
    [Saveable]
    public class SpotReservations
    {
        [Saveable]
        public class Spot
        {
            /// <summary>
            /// Spots are matched by reference in Unreserve, not by coordinate.
            /// </summary>
            [Save] public Coord coord;
            
            public Spot(Coord coord)
            {
                this.coord = coord;
            }

            [LoadConstructor]
            private Spot() { } // save only
        }
        
        [Save] private List<Spot> _reservedSpots;

        #region Life cycle

        /// <summary>
        /// The parameter only separates this constructor from the load constructor.
        /// </summary>
        public SpotReservations(bool newInstance = true)
        {
            _reservedSpots = new List<Spot>();
        }
        
        [LoadConstructor]
        private SpotReservations() { } // save only
        
        #endregion

        #region Changes

        public void Reserve(Spot spot, Unit unit)
        {
            // The same spot can be added more than once; the unit is not recorded.
            _reservedSpots.Add(spot);
        }

        public void Unreserve(Spot spot, Unit unit)
        {
            // Removes one entry only; a spot added twice stays reserved once.
            _reservedSpots.Remove(spot);
        }
       
        #endregion
        #region Filtering

        /// <returns>True if coord is close enough to some of the reserved spots</returns>
        public bool CloseToReserved(Coord coord, float distance)
        {
            foreach (var spot in _reservedSpots)
            {
                // Inclusive distance check, so a spot exactly at the distance counts.
                if (spot.coord.DistanceTo(coord) <= distance) return true;
            }
            
            return false;
        }

        #endregion
    }
}
