using JetBrains.Annotations;

namespace QuickPanel
{
    /// <summary>
    /// Supplies input actions from Rewired to a panel.
    /// </summary>
    public interface IInputActionReceiver
    {
        /// <summary>
        /// Allow receiving input actions of type <see cref="Panel.InputAction"/> from Rewired and process them based on the panels logic.
        /// </summary>
        /// <param name="input"><see cref="Panel.InputAction"/> to process by this panel.</param>
        /// <returns>Returns true if the action was processed, false if the action is not processed by this panel.</returns>
        bool ProcessInput(Panel.InputAction input);
    }
}
