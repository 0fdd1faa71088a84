namespace QuickCoord
{
    /// <summary>
    /// Describes a particular rotation.
    /// </summary>
    public enum Rotation
    {
        /// <summary>
        /// No rotation, straight on.
        /// </summary>
        None = default,

        /// <summary>
        /// Ninety degree rotation.
        /// </summary>
        Ninety = 90,

        /// <summary>
        /// One hundred and eighty degree rotation.
        /// </summary>
        OneEighty = 180, 

        /// <summary>
        /// Two hundred and seventy degree rotation.
        /// </summary>
        TwoSeventy = 270
    }
}
