namespace MicroTown
{
    /// <summary>
    /// Describes how the UI scale is configured.
    /// </summary>
    public enum UIScaling
    {
        /// <summary>
        /// Automatic scaling. The user cannot manually set the scale and it is based in the resolution of the game.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Manual scaling.
        /// </summary>
        Manual
    }
}
