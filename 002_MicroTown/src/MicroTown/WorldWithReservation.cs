/*
 * Gives the world one ReservationManager for each of props, items, buildings, building slots,
 * roads and tiles, plus a SpotReservations instance. All are created in the sizing constructor and
 * saved. The load constructor leaves them for the saver to restore.
 */
namespace MicroTown
{
    using QuickSaver;

    [Saveable]
    public abstract class WorldWithReservation : WorldBase
    {
        #region Properties

        [Save]
        public ReservationManager<Prop> PropReservationManager { get; private set; }

        [Save]
        public ReservationManager<Item> ItemReservationManager { get; private set; }

        [Save]
        public ReservationManager<Building> BuildingReservationManager { get; private set; }

        [Save]
        public ReservationManager<BuildingSlot> BuildingSlotReservationManager { get; private set; }

        [Save]
        public ReservationManager<Road> RoadReservationManager { get; private set; }

        [Save]
        public ReservationManager<Tile> TileReservationManager { get; private set; }
        
        [Save]
        public SpotReservations SpotReservations { get; private set; }
        
        #endregion

        protected WorldWithReservation(int width, int length) : base(width, length)
        {
            PropReservationManager = new ReservationManager<Prop>();
            ItemReservationManager = new ReservationManager<Item>();
            BuildingReservationManager = new ReservationManager<Building>();
            BuildingSlotReservationManager = new ReservationManager<BuildingSlot>();
            RoadReservationManager = new ReservationManager<Road>();
            TileReservationManager = new ReservationManager<Tile>();
            SpotReservations = new SpotReservations(true);
        }

        [LoadConstructor]
        protected WorldWithReservation()
        {
        }
    }


}
