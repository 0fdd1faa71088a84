/*
 * Toolbar that opens at most one large panel at a time: tech, item distribution, unit distribution
 * or item report. A click closes the open panel if it is of the clicked type; otherwise it closes
 * the open panel and opens the requested one with its button highlighted. _currentPanel tracks the
 * panel this bar opened. _pendingRequestedCloses counts closes this bar requested itself, so
 * LargePanelManuallyClosed, called from those panels' Closed, can tell them apart from a panel the
 * player closed directly.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;

namespace MicroTown
{
public class OperationHudPanel : HudPanel
{
    [ValidateNotNull, ChildGameObjectsOnly]
    public OperationButton techButton;
    [ValidateNotNull, ChildGameObjectsOnly]
    public OperationButton itemDistributionButton;
    [ValidateNotNull, ChildGameObjectsOnly]
    public OperationButton unitDistributionButton;
    [ValidateNotNull, ChildGameObjectsOnly]
    public OperationButton itemReportButton;
    
    /// <summary>
    /// Null when no large panel opened by this bar is considered open.
    /// </summary>
    private QuickPanel.Panel _currentPanel;
    /// <summary>
    /// Increments on each close this bar requests and decrements as the matching closure reports
    /// arrive.
    /// </summary>
    private int _pendingRequestedCloses;

    public override void Initialized()
    {
    }

    public override void ManagedUpdate(float deltaTime)
    {
    }

    protected override void Opening()
    {
    }

    protected override void Opened()
    {
    }

    protected override void Closing()
    {
    }

    protected override void Closed()
    {
    }

    public override void GameplayInitialize(World world)
    {
    }

    public override void GameplayOptionsChanged()
    {
    }

    [UsedImplicitly]
    public void TechClicked()
    {
        SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

        SwitchOrClosePanel<TechPanel>(techButton);
    }

    [UsedImplicitly]
    public void ItemDistributionClicked()
    {
        SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

        SwitchOrClosePanel<ItemDistributionPanel>(itemDistributionButton);
    }

    [UsedImplicitly]
    public void UnitDistributionClicked()
    {
        SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

        SwitchOrClosePanel<UnitDistributionPanel>(unitDistributionButton);
    }

    [UsedImplicitly]
    public void ItemReportClicked()
    {
        SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

        SwitchOrClosePanel<ItemReportPanel>(itemReportButton);
    }

    /// <summary>
    /// For example, clicking Tech while TechPanel is open only closes it. Clicking Item Report
    /// while TechPanel is open closes TechPanel and then opens ItemReportPanel.
    /// </summary>
    private void SwitchOrClosePanel<T>(OperationButton operationButton) where T : Panel
    {
        if (_currentPanel is T)
        {
            ClosePanel();
        }
        else
        {
            SwitchPanel<T>(operationButton);
        }
    }

    private void SwitchPanel<T>(OperationButton operationButton) where T : QuickPanel.Panel
    {
        // Closing first also clears every highlight, so only the new button ends up highlighted.
        ClosePanel();

        operationButton.spriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
        _currentPanel = PanelManager.Instance.OpenPanel<T>();
    }

    private void ClosePanel()
    {
        ClearHighlight();

        // The reference is cleared on requesting closing; the panel's later report of closure
        // through LargePanelManuallyClosed is then ignored.
        if (_currentPanel != null)
        {
            QuickPanel.Panel closingPanel = _currentPanel;
            _currentPanel = null;
            _pendingRequestedCloses++;
            closingPanel.RequestClosing();
        }
    }

    /// <summary>
    /// For example, after switching from Tech to Item Report the counter is 1. TechPanel's report
    /// brings it back to 0 and returns, leaving the Item Report highlight and reference intact. A
    /// later Cancel inside ItemReportPanel finds the counter at 0, so it clears the highlight and
    /// forgets the panel.
    /// </summary>
    public void LargePanelManuallyClosed()
    {
        if (_pendingRequestedCloses > 0)
        {
            _pendingRequestedCloses--;
            return;
        }

        ClearHighlight();
        _currentPanel = null;
    }
    
    /// <summary>
    /// Resets all four buttons rather than tracking which one is lit.
    /// </summary>
    private void ClearHighlight()
    {
        techButton.spriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
        itemDistributionButton.spriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
        unitDistributionButton.spriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
        itemReportButton.spriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
    }
}
}
