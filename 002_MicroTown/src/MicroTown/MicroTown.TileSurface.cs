namespace MicroTown
{
    /// <summary>
    /// Describes the normal, or one up, surface of a tile.
    /// </summary>
    public enum TileSurface
    {
        /// <summary>
        /// Normal or default surface of the tile.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Tile height plus one height surface.
        /// </summary>
        Tilled
    }
}
