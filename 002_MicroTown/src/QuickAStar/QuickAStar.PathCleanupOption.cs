namespace QuickAStar
{
    /// <summary>
    /// Describes a path cleanup option. This option can be used to calculate the best/optimal path.
    /// </summary>
    public enum PathCleanupOption
    {
        /// <summary>
        /// No path cleanup. Does not attempt to clean up the request path.
        /// </summary>
        None,

        /// <summary>
        /// Shortens skippable grid nodes.
        /// </summary>
        Shorten
    }
}
