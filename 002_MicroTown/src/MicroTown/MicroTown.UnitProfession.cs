namespace MicroTown
{
    /// <summary>
    /// Describes a tasks profession priority.
    /// </summary>
    public enum UnitProfession : int
    {
        /// <summary>
        /// Generic worker, handles all types of tasks.
        /// </summary>
        Generic = 0,

        /// <summary>
        /// Default worker, handles non-specific tasks.
        /// </summary>
        Worker,

        /// <summary>
        /// Resource carrier.
        /// </summary>
        Carrier,

        /// <summary>
        /// Construction worker.
        /// </summary>
        Builder
    }
}
