namespace MicroTown
{
    /// <summary>
    /// Describes how to play a sound position, absolutely in specificed world space or relatively to the player in the gameworld.
    /// </summary>
    public enum SoundPositioning
    {
        /// <summary>
        /// Sound played 100% (without falloff curve), for ambience.
        /// </summary>
        Absolute,

        /// <summary>
        /// Sound played in positspecified (with falloff curve), based on position.
        /// </summary>
        Relative
    }
}
