namespace MicroTown
{
    /// <summary>
    /// Describes the amount of tutorial prompts that may appear in game.
    /// </summary>
    public enum TutorialAmount
    {
        /// <summary>
        /// Tutorials are disabled.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// Tutorials are fully enabled.
        /// </summary>
        Full
    }
}
