/*
 * Shows the current objective's title with a star icon and a one-line step while the objective is
 * pending, and hides everything otherwise. The panel listens to the objective manager's completion
 * event only between Opening and Closing, and redraws on that event, on opening and when gameplay
 * options change. The tooltip reads the objective's title and description through callbacks each
 * time it is shown, so it needs no refresh of its own.
 */
using System;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace MicroTown
{
public class ObjectiveHudPanel : HudPanel
{
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform displayContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TextMeshProUGUI headerText;
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform stepContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TextMeshProUGUI stepText;
    [ValidateNotNull, ChildGameObjectsOnly]
    public CallbackTooltipProvider tooltipProvider;

    [ValidateNotNull]
    public Sprite starSprite;

    public override void Initialized()
    {
        // Callbacks are used instead of fixed text, so the tooltip always reflects whichever
        // objective is current when it appears.
        tooltipProvider.SetCallbacks(TooltipCaptionCallback, TooltipDescriptionCallback);
    }

    public override void ManagedUpdate(float deltaTime)
    {
    }

    protected override void Opening()
    {
        // Paired with the removal in Closing, so the handler is attached only while the panel is
        // open. Refresh then draws the state at opening.
        WorldManager.Instance.World.ObjectiveManager.OnCompletion += OnCompletion;

        Refresh();
    }

    protected override void Opened()
    {
    }

    protected override void Closing()
    {
        WorldManager.Instance.World.ObjectiveManager.OnCompletion -= OnCompletion;
    }

    protected override void Closed()
    {
    }

    public override void GameplayInitialize(World world)
    {
    }

    public override void GameplayOptionsChanged()
    {
        Refresh();
    }

    private void OnCompletion()
    {
        Refresh();
    }

    private void Refresh()
    {
        ObjectiveManager manager = WorldManager.Instance.World.ObjectiveManager;
        if (manager.CurrentState == ObjectiveManager.State.Pending)
        {
            displayContainer.Show();
            // Uses TextMesh Pro's sprite tag with the star sprite's name to put the icon inline
            // before the title.
            headerText.text = $"<sprite name=\"{starSprite.name}\"> {manager.Objective.title}";
            stepContainer.Show();
            stepText.text = RequirementToString(manager.Objective.requirement);
        }
        else
        {
            displayContainer.Hide();
        }
    }

    /// <summary>
    /// Only the HaveBulding requirement has a text. Any other kind throws
    /// ArgumentOutOfRangeException, which also aborts Refresh.
    /// </summary>
    private string RequirementToString(ObjectiveDefinition.ObjectiveRequirement requirement)
    {
        switch (requirement.requirement)
        {
            case ObjectiveDefinition.ObjectiveRequirement.Requirement.HaveBulding:
                return "Construct " + requirement.building.displayName;

            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Reads the objective without checking CurrentState.
    /// </summary>
    private string TooltipCaptionCallback()
    {
        return WorldManager.Instance.World.ObjectiveManager.Objective.title;
    }

    private string TooltipDescriptionCallback()
    {
        return CodexManager.Instance.GetFormattedText(WorldManager.Instance.World.ObjectiveManager.Objective.description, linksEnabled: false);
    }
}
}
