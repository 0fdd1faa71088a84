namespace MicroTown
{
    /// <summary>
    /// Marks a panel that, while open, blocks the gameplay input shortcuts (InputManager).
    /// </summary>
    public interface IGameplayInputBlockingPanel
    {
    }
}
