/*
 * An entity whose grid cell is computed from its current position on every read.
 */
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public abstract class TiledEntity : Entity
    {
        public TileCoord TileCoord => Coord.ToTileCoord();

        protected TiledEntity(World owner, Coord coord, float angle)
            : base(owner, coord, angle)
        {
        }

        [LoadConstructor]
        protected TiledEntity()
        { }
    }
}
