using JetBrains.Annotations;

namespace MicroTown
{
    /// <summary>
    /// Base for HUD panels that also react to gameplay setup and option changes.
    /// </summary>
    public abstract class HudPanel : QuickPanel.Panel
    {
        /// <summary>
        /// Called with the world when gameplay starts.
        /// </summary>
        public abstract void GameplayInitialize(World world);

        /// <summary>
        /// Performs any necessary refreshing triggered by a change in gameplay options.
        /// </summary>
        public abstract void GameplayOptionsChanged();
    }
}
