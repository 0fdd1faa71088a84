namespace MicroTown
{
    /// <summary>
    /// Describes the level of happiness for the citizens in the world.
    /// </summary>
    public enum WorldHappiness : int
    {
        /// <summary>
        /// World is very unhappy, citizens may demonstrate and/or revolt.
        /// </summary>
        Lowest = 5,

        /// <summary>
        /// World is below average in happiness.
        /// </summary>
        Low = 10,

        /// <summary>
        /// World is stable and citizens are average in happiness.
        /// </summary>
        Average = 20,

        /// <summary>
        /// World has above average happiness and citizens are happy.
        /// </summary>
        High = 30,

        /// <summary>
        /// World is highest in happiness, citizens provide benefits.
        /// </summary>
        Highest = 40
    }
}
