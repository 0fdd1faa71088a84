/*
 * A pooled button in the construction panel that offers one building or one road, or stands empty
 * as padding. DisplayForBuilding and DisplayForRoad each store one definition and set
 * interactivity, tooltip, icon and tutorial target. InitializeEmpty clears both definitions and
 * hides the button. Each managed update highlights the button when the input mode is constructing
 * the same definition, and Clicked switches input into the matching construction mode. The pool
 * callbacks do nothing, so all state comes from these display methods.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown {
  public class ConstructionButton : MonoBehaviour, IPooledElement {
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform container;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ButtonSpriteSwapper buttonSpriteSwapper;
    [ValidateNotNull, ChildGameObjectsOnly]
    public EntityIconDisplay iconDisplay;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ManualTooltipProvider tooltipProvider;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TutorialArrowTarget tutorialArrowTarget;

    /// <summary>
    /// At most one of these two is non-null; Clicked and IsSelected use whichever is set to tell a
    /// building button from a road button.
    /// </summary>
    private BuildingDefinition _buildingDefinition;
    private RoadDefinition _roadDefinition;

    public void Created() {
    }

    public void Activated() {
    }

    public void Recycled() {
    }

    /// <summary>
    /// Returns false on every update; the sprite simply follows the current input mode.
    /// </summary>
    public bool ManagedUpdate(float deltaTime) {
      if (IsSelected()) {
        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
      }
      else {
        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
      }

      return false;
    }

    public void DisplayForBuilding(BuildingDefinition buildingDefinition, bool locked) {
      _buildingDefinition = buildingDefinition;
      _roadDefinition = null;
      
      bool buildable = WorldManager.Instance.World.Buildable(_buildingDefinition);
      
      this.container.Show();

      // Locked or currently unbuildable buildings get a button that cannot be clicked, but the
      // tooltip is still shown.
      this.buttonSpriteSwapper.button.interactable = !locked && buildable;

      string tooltipCaption = CodexManager.Instance.GetFormattedText("[B=" + buildingDefinition.designation + "]");
      string tooltipDescription = CodexManager.Instance.GetFormattedText(buildingDefinition);

      tooltipDescription += Environment.NewLine + Environment.NewLine;
      
      string cost = "Cost: ";
      for (int i = 0; i < buildingDefinition.constructionMaterials.Count; i++) {
        var entry = buildingDefinition.constructionMaterials[i];
        // Each material line is the count followed by the item tag; a count of 3 gives "* 3 x
        // [I=designation]".
        cost += Environment.NewLine + "* " + entry.Item2 + " x [I=" + entry.Item1.designation + "]";
      }

      tooltipDescription += CodexManager.Instance.GetFormattedText(cost);

      tooltipProvider.Show = true;

      // For a locked building the notice goes first, followed by a blank line and the description,
      // and no click hint is added.
      if (locked) {
        tooltipDescription = Environment.NewLine + Environment.NewLine + tooltipDescription;
        tooltipDescription = "This building is not yet unlocked." + tooltipDescription;
      }
      
      if (!locked) {
        tooltipDescription += Environment.NewLine + Environment.NewLine;

        if (buildable) {
          tooltipDescription += "Click to construct.";
        }
        else {
          tooltipDescription += "Cannot be constructed at this time.";
          // For a unique building the reason is spelled out; other unbuildable cases get only the
          // generic sentence.
          if (_buildingDefinition.unique) {
            tooltipDescription += " Only one building of this type can be built.";
          }
        }
      }

      tooltipProvider.SetCustomTooltip(tooltipCaption, tooltipDescription);

      iconDisplay.Display(buildingDefinition, null);
      this.tutorialArrowTarget.enabled = true;
      tutorialArrowTarget.BuildingDefinition = buildingDefinition;
    }

    public void DisplayForRoad(RoadDefinition roadDefinition) {
      this.container.Show();
      _roadDefinition = roadDefinition;
      _buildingDefinition = null;
      // Road buttons are always clickable; ConstructionButtons creates them only after the road's
      // requirements are met.
      this.buttonSpriteSwapper.button.interactable = true;
      
      string tooltipCaption = CodexManager.Instance.GetFormattedText("[R=" + roadDefinition.designation + "]");
      string tooltipDescription = CodexManager.Instance.GetFormattedText(roadDefinition);

      tooltipDescription += Environment.NewLine + Environment.NewLine;

      // A zero construction cost replaces the material list with a note.
      if (roadDefinition.constructionCost != 0) {
        tooltipDescription += "Cost: ";
        for (int i = 0; i < roadDefinition.constructionMaterials.Count; i++) {
          var entry = roadDefinition.constructionMaterials[i];
          tooltipDescription += Environment.NewLine + "* " + entry.Item2 + " x [I=" + entry.Item1.designation + "]";
        }
      }
      else {
        tooltipDescription += "This road does not require any construction materials.";
      }
      
      tooltipProvider.Show = true;

      tooltipProvider.SetCustomTooltip(tooltipCaption, tooltipDescription);
      
      iconDisplay.Display(roadDefinition);
      // Only building buttons act as tutorial arrow targets.
      this.tutorialArrowTarget.enabled = false;
    }

    public void InitializeEmpty() {
      _roadDefinition = null;
      _buildingDefinition = null;
      this.container.Hide();
      // Turning the tooltip off keeps padding buttons from showing text left over from an earlier
      // use.
      tooltipProvider.Show = false;
      this.tutorialArrowTarget.enabled = false;
    }

    [UsedImplicitly]
    public void Clicked() {
      SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
      if (_buildingDefinition != null) {
        // Buildability is checked again at click time, so a click on a building that has since
        // become unbuildable only plays the sound.
        if (WorldManager.Instance.World.Buildable(_buildingDefinition)) {
          InputManager.Instance.SwitchToConstructBuilding(_buildingDefinition);
        }
      }
      else if (_roadDefinition != null) {
        InputManager.Instance.SwitchToConstructRoad(_roadDefinition);
      }
      else {
        // A click on a padding button throws, since InitializeEmpty leaves it with neither
        // definition.
        throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Compares by reference against the definition held by the current construction input mode;
    /// under any other mode the button is never selected.
    /// </summary>
    private bool IsSelected() {
      var inputMode = InputManager.Instance.CurrentInputMode;
      switch (inputMode) {
        case InputManager.ConstructBuildingInputMode constructBuildingInputMode: {
          return _buildingDefinition != null && constructBuildingInputMode.buildingDefinition == _buildingDefinition;
        }
        case InputManager.ConstructRoadInputMode constructRoadInputMode: {
          return _roadDefinition != null && constructRoadInputMode.roadDefinition == _roadDefinition;
        }
      }

      return false;
    }
  }
}
