namespace QuickAStar
{
    /// <summary>
    /// Describes a path request result.
    /// </summary>
    public enum PathRequestResult
    {
        /// <summary>
        /// Path request succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// Path request failed.
        /// </summary>
        Failure
    }
}
