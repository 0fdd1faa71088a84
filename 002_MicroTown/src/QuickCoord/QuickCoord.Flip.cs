using System;

namespace QuickCoord
{
    /// <summary>
    /// Describes a particular flip orientation.
    /// </summary>
    [Flags]
    public enum Flip
    {
        /// <summary>
        /// Unflipped.
        /// </summary>
        None = default,

        /// <summary>
        /// Horizontal flip.
        /// </summary>
        Horizontal = 1,

        /// <summary>
        /// Vertical flip.
        /// </summary>
        Vertical = 2,

        /// <summary>
        /// Horizontal and vertical flip.
        /// </summary>
        Both = Horizontal | Vertical
    }
}
