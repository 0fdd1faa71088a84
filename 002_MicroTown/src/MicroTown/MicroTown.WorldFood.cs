namespace MicroTown
{
    /// <summary>
    /// Describes the level of food the entire world has.
    /// </summary>
    public enum WorldFood :int
    {
        /// <summary>
        /// World is well stocked and citizens are happy.
        /// </summary>
        Stocked = 10,

        /// <summary>
        /// World is starving and citizens may be upset.
        /// </summary>
        Starving = 20,

        /// <summary>
        /// Food supplies are low, citizens are not upset yet.
        /// </summary>
        Low = 30
    }
}
