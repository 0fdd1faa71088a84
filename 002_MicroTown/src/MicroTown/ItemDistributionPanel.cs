/*
 * Lets the player set delivery proportions, meaning how many shares of an adjustable item each
 * building receives. On first opening, the panel builds one ItemDistributionDisplay per adjustable
 * entry, and each of those builds one building row per portion of its entry. Rows change their
 * portion's proportion through up and down buttons, bounded by the delivery proportion setup's min
 * and max. Every frame the panel refreshes all item headers and rows, so labels and tooltips
 * follow the current values. Closing the panel reports back to OperationHudPanel.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickCoord;
using QuickPanel;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace MicroTown
{
/// <summary>
/// One row inside an item's distribution, bound to a single building portion.
/// </summary>
public class ItemDistributionBuildingDisplay : MonoBehaviour
{
    [ValidateNotNull, ChildGameObjectsOnly]
    public EntityIconDisplay iconDisplay;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TextMeshProUGUI nameText;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TextMeshProUGUI ratioText;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ManualTooltipProvider buildingTooltipProvider;

    private ItemDistributionDisplay _owner;
    private DeliveryProportions.Portion _portion;

    public void Initialize(ItemDistributionDisplay owner, DeliveryProportions.Portion portion)
    {
        _owner = owner;
        _portion = portion;
    }

    public void ManagedUpdate(float deltaTime)
    {
        Display();
    }

    /// <summary>
    /// Rewrites the icon, name, ratio and tooltip on every call. It runs every frame through
    /// ManagedUpdate and again right after each button click.
    /// </summary>
    private void Display()
    {
        iconDisplay.Display(_portion.building);
        nameText.text = _portion.building.displayName;
        ratioText.text = _portion.proportion.ToString();

        // The caption is codex markup that names the building by its designation, and CodexManager
        // turns it into display text.
        string caption = CodexManager.Instance.GetFormattedText($"[B={_portion.building.designation}]");
        string description = CodexManager.Instance.GetFormattedText(_portion.building);
        buildingTooltipProvider.SetCustomTooltip(caption, description);
    }

    /// <summary>
    /// Raises the proportion only while it is below setup.max. For example, with max 5, a click at
    /// 5 leaves it at 5, and a click at 4 makes it 5.
    /// </summary>
    [UsedImplicitly]
    public void RatioUpClicked()
    {
        SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

        DeliveryProportionSetup setup = DefinitionManager.Instance.deliveryProportionSetup;
        if (_portion.proportion < setup.max)
        {
            _portion.proportion++;
        }

        // Redraws immediately so the new ratio shows without waiting for the next ManagedUpdate.
        Display();
    }

    [UsedImplicitly]
    public void RatioDownClicked()
    {
        SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

        DeliveryProportionSetup setup = DefinitionManager.Instance.deliveryProportionSetup;
        // Mirrors RatioUpClicked against setup.min, so a click at the minimum changes nothing.
        if (_portion.proportion > setup.min)
        {
            _portion.proportion--;
        }
        
        Display();
    }
}

public class ItemDistributionDisplay : MonoBehaviour
{
    [ValidateNotNull, ChildGameObjectsOnly]
    public EntityIconDisplay iconDisplay;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TextMeshProUGUI nameText;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ItemDistributionBuildingDisplay buildingDisplayTemplate;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ManualTooltipProvider itemTooltipProvider;

    private ItemDistributionPanel _owner;
    private DeliveryProportions.Entry _values;
    private List<ItemDistributionBuildingDisplay> _buildingDisplays;

    /// <summary>
    /// InstantiateMany creates one row per portion, and row i is bound to portions[i], so the rows
    /// follow the entry's portion order.
    /// </summary>
    public void Initialize(ItemDistributionPanel owner, DeliveryProportions.Entry values)
    {
        _owner = owner;
        _values = values;

        _buildingDisplays = buildingDisplayTemplate.InstantiateMany(values.portions.Count);
        for (int i = 0; i < _buildingDisplays.Count; i++)
        {
            _buildingDisplays[i].Initialize(this, values.portions[i]);
        }
    }

    /// <summary>
    /// Refreshes the item header first, then passes the frame on to every building row.
    /// </summary>
    public void ManagedUpdate(float deltaTime)
    {
        Display();

        for (int i = 0; i < _buildingDisplays.Count; i++)
        {
            _buildingDisplays[i].ManagedUpdate(deltaTime);
        }
    }

    private void Display()
    {
        iconDisplay.Display(_values.item);
        nameText.text = _values.item.displayNamePlural;

        string caption = CodexManager.Instance.GetFormattedText($"[I={_values.item.designation}]");
        string description = CodexManager.Instance.GetFormattedText(_values.item);
        itemTooltipProvider.SetCustomTooltip(caption, description);
    }
}

public class ItemDistributionPanel : Panel, IInputActionReceiver, IGameplayInputBlockingPanel
{
    [ValidateNotNull, ChildGameObjectsOnly]
    public ItemDistributionDisplay displayTemplate;

    private List<ItemDistributionDisplay> _displays;

    public override void Initialized()
    {
    }

    public override void ManagedUpdate(float deltaTime)
    {
        Display(deltaTime);
    }

    protected override void Opening()
    {
        // The displays are built only on the first opening and reused afterwards, so the set of
        // adjustable entries shown is the one read at that first opening.
        if (_displays == null)
        {
            List<DeliveryProportions.Entry> entries = WorldManager.Instance.World.TaskManager.DeliveryProportions.GetAdjustableEntries();
            _displays = displayTemplate.InstantiateMany(entries.Count);
            for (int i = 0; i < _displays.Count; i++)
            {
                _displays[i].Initialize(this, entries[i]);
            }
        }

        // Fills in values at once, before the first ManagedUpdate after opening.
        Display(0f);
    }

    protected override void Opened()
    {
    }

    protected override void Closing()
    {
    }

    /// <summary>
    /// Tells OperationHudPanel that this panel has closed, so it can clear its button highlight or
    /// count off a close it requested itself.
    /// </summary>
    protected override void Closed()
    {
        PanelManager.Instance.GetOpenPanel<OperationHudPanel>().LargePanelManuallyClosed();
    }

    /// <summary>
    /// Cancel closes the panel and reports the input as handled. Any other input is reported as
    /// unhandled.
    /// </summary>
    public bool ProcessInput(InputAction input)
    {
        switch (input)
        {
            case InputAction.Cancel:
                CloseClicked();
                return true;

            default:
                return false;
        }
    }

    private void Display(float deltaTime)
    {
        foreach (ItemDistributionDisplay display in _displays)
        {
            display.ManagedUpdate(deltaTime);
        }
    }

    [UsedImplicitly]
    public void CloseClicked()
    {
        SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

        RequestClosing();
    }
}
}
