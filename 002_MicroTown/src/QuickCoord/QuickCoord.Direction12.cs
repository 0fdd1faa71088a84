namespace QuickCoord
{
    /// <summary>
    /// Describes a particular direction on twelve sides of a Hexagon.
    /// </summary>
    public enum Direction12
    {
        /// <summary>
        /// No direction.
        /// </summary>
        None = default,
        
        /// <summary>
        /// Direction up.
        /// </summary>
        Up,

        /// <summary>
        /// Direction up and up-right.
        /// </summary>
        UpUpRight,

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
        /// Direction down and down-right.
        /// </summary>
        DownDownRight,

        /// <summary>
        /// Direction down.
        /// </summary>
        Down,

        /// <summary>
        /// Direction down and down-left.
        /// </summary>
        DownDownLeft,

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
        UpLeft,

        /// <summary>
        /// Direction up and up-left.
        /// </summary>
        UpUpLeft
    }
}
