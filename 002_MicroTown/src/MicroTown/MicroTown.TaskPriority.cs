namespace MicroTown
{
    /// <summary>
    /// Describes a tasks priority.
    /// </summary>
    public enum TaskPriority
    {
        /// <summary>
        /// No priority. Use this value if you want to disable the need for auto calculating task priority.
        /// </summary>
        None = 0,

        /// <summary>
        /// Normal priority. Used by most tasks.
        /// </summary>
        Normal = 10,

        /// <summary>
        /// High priority. Used by tasks that should be run a little earlier.
        /// </summary>
        High = 20,

        /// <summary>
        /// Highest priority. Used when you want a task to preempt other tasks.
        /// </summary>
        Highest = 30
    }
}
