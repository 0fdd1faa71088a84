namespace MicroTown
{
    /// <summary>
    /// Describes an occupation for a unit, use this type to describe the occupation of a unit in game.
    /// </summary>
    public enum UnitOccupation : int
    {
        /// <summary>
        /// No occupation.
        /// </summary>
        None = 0,

        /// <summary>
        /// Unit is of worker occupation. Unit may occupy worker buildings.
        /// </summary>
        Worker,

        /// <summary>
        /// Unit is of soldier occupation, Unit may occupy guard towers and battle other soldiers.
        /// </summary>
        Soldier
    }
}
