/*
 * Fills one construction tab's button area from the definitions. Show records the tab index and
 * rebuilds the buttons, and Refresh rebuilds them for the same tab. ManagedUpdate forwards to the
 * pooled buttons so they follow the selected construction. Initialize must run first to create the
 * pool from the template.
 */
using System;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown {
  public class ConstructionButtons : MonoBehaviour {
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform container;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ConstructionButton constructionButtonTemplate;

    /// <summary>
    /// The minimum button count for a row that has at least one available entry.
    /// </summary>
    [ValidatePositive]
    public int itemsCountToPad = 5;

    public int TabIndex { get; private set; }

    private ConstructionHudPanel _owner;
    private ElementPool<ConstructionButton> _constructionButtons;

    public void Initialize(ConstructionHudPanel owner) {
      this._owner = owner;

      _constructionButtons = new ElementPool<ConstructionButton>(constructionButtonTemplate, 0);
    }

    public void Show(int tabIndex) {
      this.TabIndex = tabIndex;
      this.container.Show();

      PrepareButtons();
    }

    public void Hide() {
      this.container.Hide();
    }

    public void ManagedUpdate(float deltaTime) {
      _constructionButtons.ManagedUpdate(deltaTime);
    }

    public void Refresh() {
      PrepareButtons();
    }

    private void PrepareButtons() {
      // Each rebuild returns all buttons to the pool and redraws them from scratch.
      _constructionButtons.Clear();

      var world = WorldManager.Instance.World;

      foreach (var row in DefinitionManager.Instance.constructionEntryDefinitions.tabs[TabIndex].rows) {
        int buttonsActivated = 0;
        foreach (var item in row.items) {
          switch (item.designation) {
            case ConstructionEntryDefinitions.Designation.Building:
              // Entries whose requirements the world does not meet get no button, so rows shrink
              // instead of showing locked entries.
              if (item.buildingDefinition.requirements.Met(world)) {
                var button = _constructionButtons.GetObject();
                button.DisplayForBuilding(item.buildingDefinition, false);
                buttonsActivated++;
              }

              break;
            case ConstructionEntryDefinitions.Designation.Road:
              if (item.roadDefinition.requirements.Met(world)) {
                var button = _constructionButtons.GetObject();
                button.DisplayForRoad(item.roadDefinition);
                buttonsActivated++;
              }

              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
        }

        // Rows with no available entries add nothing. Other rows are padded with empty buttons: 3
        // shown with a pad count of 5 adds 2, while 6 shown adds none.
        if (buttonsActivated > 0) {
          for (int i = buttonsActivated; i < itemsCountToPad; i++) {
            var button = _constructionButtons.GetObject();
            button.InitializeEmpty();
          }
        }
      }
    }
  }
}
