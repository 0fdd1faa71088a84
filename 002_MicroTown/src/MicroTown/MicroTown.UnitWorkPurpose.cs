namespace MicroTown
{
    /// <summary>
    /// Describes the purpose of what a unit is doing.
    /// </summary>
    public enum UnitWorkPurpose : int
    {
        /// <summary>
        /// Unit is idling.
        /// </summary>
        Idling = 0,

        /// <summary>
        /// Unit is delivering a resource.
        /// </summary>
        Delivering,

        /// <summary>
        /// Unit is busy constructing.
        /// </summary>
        Constructing,

        /// <summary>
        /// Unit is busy working.
        /// </summary>
        Working,

        /// <summary>
        /// Unit is waiting for work.
        /// </summary>
        WaitingForWork,

        /// <summary>
        /// Unit is busy doing something else, likely validating or updating something. Status should be treated like <see cref="Idling"/>
        /// </summary>
        Other
    }
}
