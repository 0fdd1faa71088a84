namespace QuickPanel
{
    
    /// <summary>
    /// Represents a generic play panel action that is invoked when an action occurs on a play panel.
    /// </summary>
    /// <param name="panel">Panel that is associated with this action, always provided.</param>
    public delegate void PanelAction(Panel panel);
}
