namespace QuickAStar
{
    /// <summary>
    /// Describes a path request state.
    /// </summary>
    public enum PathRequestState
    {
        /// <summary>
        /// Request is new. Ready for processing.
        /// </summary>
        Fresh = default,

        /// <summary>
        /// Request is queued.
        /// </summary>
        Queued,

        /// <summary>
        /// Request is running.
        /// </summary>
        Running,

        /// <summary>
        /// Request is prepared and ready for retrieval.
        /// </summary>
        Retrieved,

        /// <summary>
        /// Request failed and will not be processed.
        /// </summary>
        Failed
    }
}
