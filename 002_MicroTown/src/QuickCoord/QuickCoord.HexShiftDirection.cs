namespace QuickCoord
{
    /// <summary>
    /// Describes a pixel adjustment in different directions.
    /// </summary>
    public enum HexShiftDirection
    {
        /// <summary>
        /// Vertical adjustment up.
        /// </summary>
        Up = default,

        /// <summary>
        /// Horizontal adjustment right.
        /// </summary>
        Right,

        /// <summary>
        /// Vertical adjustment down.
        /// </summary>
        Down,

        /// <summary>
        /// Horizontal adjustment left.
        /// </summary>
        Left
    }
}
