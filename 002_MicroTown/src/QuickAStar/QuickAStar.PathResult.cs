namespace QuickAStar
{
    /// <summary>
    /// Describes a path finding result.
    /// </summary>
    public enum PathResult
    {
        /// <summary>
        /// A path has been found succesfully.
        /// </summary>
        Found,

        /// <summary>
        /// A valid path was not found.
        /// </summary>
        NotFound,

        /// <summary>
        /// The maximum node cost distance or step distance was reached without reaching <see cref="QuickAStar.PathRequest.Destination"/>.
        /// </summary>
        DistanceLimit,

        /// <summary>
        /// The frame maximum frame node check allowance was reached without reaching <see cref="QuickAStar.PathRequest.Destination"/>.
        /// </summary>
        FrameNodeLimit
    }
}
