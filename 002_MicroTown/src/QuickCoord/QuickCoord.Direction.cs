namespace QuickCoord
{
    /// <summary>
    /// Describes a particular direction on the QuickCoord 2D grid.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// No direction.
        /// </summary>
        None = default,

        /// <summary>
        /// Direction up and right.
        /// </summary>
        UpRight,

        /// <summary>
        /// Direction right.
        /// </summary>
        Right,

        /// <summary>
        /// Direction down and right.
        /// </summary>
        DownRight,

        /// <summary>
        /// Direction down and left.
        /// </summary>
        DownLeft,

        /// <summary>
        /// Direction left.
        /// </summary>
        Left,

        /// <summary>
        /// Direction up and left.
        /// </summary>
        UpLeft
    }
}
