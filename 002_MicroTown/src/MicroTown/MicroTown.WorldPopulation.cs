namespace MicroTown
{
    /// <summary>
    /// Describes the level of population in the world.
    /// </summary>
    public enum WorldPopulation :int
    {
        /// <summary>
        /// Citizens are mostly housed.
        /// </summary>
        Housed = 10,

        /// <summary>
        /// There are too many homeless citizens.
        /// </summary>
        Homeless = 20
    }
}
