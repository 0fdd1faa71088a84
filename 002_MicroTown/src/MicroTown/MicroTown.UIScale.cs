namespace MicroTown
{
    /// <summary>
    /// Describes a UI scale setting, UI scale improves visual nuances of the UI.
    /// </summary>
    public enum UIScale
    {
        /// <summary>
        /// Unscaled UI, does not fit any child text objects.
        /// </summary>
        Unscaled10x = 0,

        /// <summary>
        /// Slight UI scale setting, some text may be fit in the UI.
        /// </summary>
        Scaled15x,

        /// <summary>
        /// Semi-large UI scale setting. Should fit on most displays.
        /// </summary>
        Scaled20x,

        /// <summary>
        /// Larger UI size. May be difficult to fit on smaller displays.
        /// </summary>
        Scaled25x
    }
}
