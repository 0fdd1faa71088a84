/*
 * Lists the current world-wide count for every item type whose requirements are met. Initialized
 * builds one ItemReportDisplay per item definition, once. On each opening, Prepare filters them
 * into _currentDisplays, showing the ones that qualify and hiding the rest. Every frame, Display
 * fetches all item counts once and writes them into the current displays only. Closing the panel
 * reports back to OperationHudPanel.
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
public class ItemReportDisplay : MonoBehaviour
{
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform container;
    [ValidateNotNull, ChildGameObjectsOnly]
    public EntityIconDisplay iconDisplay;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TextMeshProUGUI nameText;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TextMeshProUGUI countText;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ManualTooltipProvider tooltipProvider;

    public ItemDefinition Definition { get; private set; }

    private ItemReportPanel _owner;

    /// <summary>
    /// Icon, name and tooltip depend only on the definition, so they are set here once. Later calls
    /// only change the count text.
    /// </summary>
    public void Initialize(ItemReportPanel owner, ItemDefinition definition)
    {
        _owner = owner;

        Definition = definition;
        iconDisplay.Display(Definition);
        nameText.text = Definition.displayName;

        string caption = Definition.displayName;
        string description = CodexManager.Instance.GetFormattedText(Definition);
        tooltipProvider.SetCustomTooltip(caption, description);
    }

    public void Display(int count)
    {
        countText.text = count.ToString();
    }

    public void Prepare()
    {
        container.Show();
    }

    public void Clear()
    {
        container.Hide();
    }
}

public class ItemReportPanel : Panel, IInputActionReceiver, IGameplayInputBlockingPanel
{
    [ValidateNotNull, ChildGameObjectsOnly]
    public ItemReportDisplay displayTemplate;

    /// <summary>
    /// Holds every display, one per item definition, in definition order.
    /// </summary>
    private List<ItemReportDisplay> _displays;
    /// <summary>
    /// Holds the subset of displays whose requirements were met at the last opening. Only these get
    /// counts each frame.
    /// </summary>
    private List<ItemReportDisplay> _currentDisplays;

    public override void Initialized()
    {
        List<ItemDefinition> definitions = DefinitionManager.Instance.itemDefinitions.definitions;
        _displays = displayTemplate.InstantiateMany(definitions.Count);
        for (int i = 0; i < definitions.Count; i++)
        {
            _displays[i].Initialize(this, definitions[i]);
        }

        _currentDisplays = new List<ItemReportDisplay>();
    }

    public override void ManagedUpdate(float deltaTime)
    {
        Display();
    }

    protected override void Opening()
    {
        Prepare();
    }

    protected override void Opened()
    {
    }

    protected override void Closing()
    {
    }

    protected override void Closed()
    {
        PanelManager.Instance.GetOpenPanel<OperationHudPanel>().LargePanelManuallyClosed();
    }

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

    /// <summary>
    /// Requirements are checked only when the panel opens, so an item unlocked while the panel is
    /// open appears on the next opening.
    /// </summary>
    private void Prepare()
    {
        World world = WorldManager.Instance.World;

        // Emptied first so that repeated openings do not add the same display twice.
        _currentDisplays.Clear();
        foreach (ItemReportDisplay display in _displays)
        {
            if (display.Definition.requirements.Met(world))
            {
                _currentDisplays.Add(display);
                display.Prepare();
            }
            else
            {
                display.Clear();
            }
        }

        // Fills in counts immediately, so newly shown rows do not wait a frame.
        Display();
    }

    private void Display()
    {
        Dictionary<ItemDefinition.Designation, int> counts = WorldManager.Instance.World.Items.GetAllCounts();
        foreach (ItemReportDisplay display in _currentDisplays)
        {
            // Dictionary indexing needs every shown designation to be present in the counts. A
            // missing key throws KeyNotFoundException.
            display.Display(counts[display.Definition.designation]);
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
