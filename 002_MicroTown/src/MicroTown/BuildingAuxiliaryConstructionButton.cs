/*
 * Draws one construction button for an auxiliary building listed on a main building's definition,
 * plus an optional toggle showing whether production of that auxiliary's item is disabled on the
 * main building. The owning inspection display calls Initialize once, then Display on each refresh
 * with the entry index and lock flags, and Clear to hide the slot. Both clicks go back to the
 * owner with this button as the argument. Display caches the main building, the entry and the
 * flags, and the tooltip callbacks read those cached values only when a tooltip is requested, so
 * tooltips reflect the latest Display call.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class BuildingAuxiliaryConstructionButton : MonoBehaviour
    {
        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public RectTransform container;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ButtonSpriteSwapper buttonSpriteSwapper;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public EntityIconDisplay iconImage;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public CallbackTooltipProvider mainTooltipProvider;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public CallbackTooltipProvider toggleTooltipProvider;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public RectTransform toggleButton;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ButtonSpriteSwapper toggleButtonSpriteSwapper;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public TutorialArrowTarget tutorialArrowTarget;

        /// <summary>
        /// Receives both click events; it is set by Initialize, which must run before any click.
        /// </summary>
        private BuildingInspectionAuxiliaryDisplay _owner;

        /// <summary>
        /// True when the current input mode is placing this exact auxiliary entry; recomputed on
        /// every Display.
        /// </summary>
        public bool Active { get; private set; }
        /// <summary>
        /// Mirrors whether the main building lists this entry's production item as disabled; it is
        /// set to false when the definition does not allow toggling individual auxiliaries.
        /// </summary>
        public bool Disabled { get; private set; }
        public Building MainBuilding { get; private set; }
        public BuildingDefinition AuxiliaryBuilding { get; private set; }
        public ItemDefinition ProductionSelection { get; private set; }

        /// <summary>
        /// These three flags are kept only so that the tooltip callbacks, invoked later, can build
        /// their text from the last Display call.
        /// </summary>
        private bool _buildingLocked;

        private bool _itemLocked;

        private bool _toggleHighlighted;

        public void Initialize(BuildingInspectionAuxiliaryDisplay owner)
        {
            _owner = owner;

            // setup custom tooltips
            mainTooltipProvider.SetCallbacks(GetMainTooltipCaption, GetMainTooltipDescription);
            // The callbacks are bound once here and read whatever state the most recent Display
            // left behind.
            toggleTooltipProvider.SetCallbacks(GetToggleTooltipCaption, GetToggleTooltipDescription);
        }

        public void Display(Building building, int index, bool buildingLocked, bool itemLocked, bool canToggle, bool toggleHighlighted, Sprite productionIncludedSprite)
        {
            MainBuilding = building;

            _itemLocked = itemLocked;
            _buildingLocked = buildingLocked;
            _toggleHighlighted = toggleHighlighted;

            container.Show();

            // The index selects the entry from the main definition's auxiliary list, so it must be
            // within that list's range.
            BuildingDefinition.AuxiliaryEntry auxiliaryEntry = building.BuildingDefinition.auxiliaryBuildings[index];
            AuxiliaryBuilding = auxiliaryEntry.building;
            ProductionSelection = auxiliaryEntry.productionSelection;

            // A construct-auxiliary input mode with no production selection matches any entry for
            // the same building; otherwise both building and selection must match. Example: a mode
            // placing building X for item A marks only the X/A entry active, not X/B.
            if (InputManager.Instance.CurrentInputMode is InputManager.ConstructAuxiliaryBuildingInputMode constructAuxiliaryBuildingInputMode)
            {
                Active = constructAuxiliaryBuildingInputMode.buildingDefinition == auxiliaryEntry.building
                         && (constructAuxiliaryBuildingInputMode.productionSelection == null || constructAuxiliaryBuildingInputMode.productionSelection == auxiliaryEntry.productionSelection);
            }
            else
            {
                Active = false;
            }

            // Either lock makes the main button non-interactable, but an active button is still
            // drawn highlighted rather than dimmed.
            buttonSpriteSwapper.button.interactable = !buildingLocked && !itemLocked;
            if (Active)
            {
                // The Alt variants are chosen whenever canToggle is true, which is also when the
                // toggle button is shown.
                buttonSpriteSwapper.Switch(canToggle ? ButtonSpriteSwapper.Setup.HighlightedAlt : ButtonSpriteSwapper.Setup.Highlighted);
            }
            else
            {
                if (buildingLocked || itemLocked)
                {
                    buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Dimmed);
                }
                else
                {
                    buttonSpriteSwapper.Switch(canToggle ? ButtonSpriteSwapper.Setup.NormalAlt : ButtonSpriteSwapper.Setup.Normal);
                }
            }

            // When a sprite is supplied it is passed to the icon display together with the
            // building; otherwise the building is displayed alone.
            if (productionIncludedSprite != null)
            {
                iconImage.Display(auxiliaryEntry.building, productionIncludedSprite);
            }
            else
            {
                iconImage.Display(auxiliaryEntry.building);
            }

            // The disabled state is looked up by the production item's designation in the
            // building's disabled-production collection.
            if (building.BuildingDefinition.canToggleIndividualAuxiliaries)
            {
                ItemDefinition itemDefinition = ProductionSelection;

                if (building.DisabledProduction.Contains(itemDefinition.designation))
                {
                    Disabled = true;
                }
                else
                {
                    Disabled = false;
                }
            }
            else
            {
                // If canToggle is true, the branch below shows the toggle again, so its final
                // visibility is decided by canToggle.
                toggleButton.Hide();
                Disabled = false;
            }

            if (canToggle)
            {
                toggleButton.Show();

                // Error art for a disabled item takes precedence over the highlight for compatible
                // buildings in range.
                if (Disabled)
                {
                    toggleButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Error);
                }
                else if (toggleHighlighted)
                {
                    toggleButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
                }
                else
                {
                    toggleButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                }
            }
            else
            {
                toggleButton.Hide();
            }

            // tutorial stuff
            tutorialArrowTarget.BuildingDefinition = AuxiliaryBuilding;
            // The tutorial target index is one-based: entry 0 becomes 1.
            tutorialArrowTarget.Index = index + 1;
        }

        public void Clear()
        {
            container.Hide();
        }

        [JetBrains.Annotations.UsedImplicitly]
        public void ClickedMain()
        {
            // The owner receives this button and can read MainBuilding, AuxiliaryBuilding and
            // ProductionSelection from it.
            _owner.AuxiliaryConstructionButtonClicked(this);
        }

        [JetBrains.Annotations.UsedImplicitly]
        public void ClickedToggle()
        {
            // Same hand-off as the main click, but for the toggle.
            _owner.AuxiliaryConstructionButtonToggleClicked(this);
        }

        private string GetMainTooltipCaption()
        {
            string caption;

            // The item is named in the caption only when the entry has a production selection and
            // the auxiliary can produce more than one item; a single-product auxiliary shows just
            // its building name.
            if (ProductionSelection != null && AuxiliaryBuilding.multipleProducableItems.Count > 1)
            {
                caption = CodexManager.Instance.GetFormattedText($"[B={AuxiliaryBuilding.designation}] for [I={ProductionSelection.designation}$]");
            }
            else
            {
                caption = CodexManager.Instance.GetFormattedText($"[B={AuxiliaryBuilding.designation}]");
            }

            return CodexManager.Instance.GetFormattedText(caption);
        }

        /// <summary>
        /// Builds, in order, a disabled notice, the building's codex text, a cost list and a
        /// construct hint; a lock notice is then put in front of everything.
        /// </summary>
        private string GetMainTooltipDescription()
        {
            string description = "";

            if (Disabled)
            {
                description += "Production at these buildings is disabled.";
            }

            // Separates the disabled notice from the building text only when that notice was
            // written.
            if (description != "")
            {
                description += Environment.NewLine + Environment.NewLine;
            }

            // building text
            description += CodexManager.Instance.GetFormattedText(AuxiliaryBuilding);

            {
                description += Environment.NewLine + Environment.NewLine;

                string costText = "Cost: ";
                {
                    // Each construction material becomes a bullet line such as "* 3 x [I=...]"
                    // after the "Cost:" heading.
                    for (var i = 0; i < AuxiliaryBuilding.constructionMaterials.Count; i++)
                    {
                        (ItemDefinition item, int amount) = AuxiliaryBuilding.constructionMaterials[i];
                        costText += $"{Environment.NewLine}* {amount} x [I={item.designation}]";
                    }
                }
                description += CodexManager.Instance.GetFormattedText(costText);
            }

            // The construct hint appears only for a button that is clickable and is not already
            // the active placement.
            if (Active == false && _buildingLocked == false && _itemLocked == false)
            {
                description += Environment.NewLine + Environment.NewLine;
                description += "Click to construct.";

                if (ProductionSelection != null)
                {
                    description += " Production can be changed later.";
                }
            }

            // A building lock wins over an item lock, so at most one lock notice is shown.
            if (_buildingLocked)
            {
                description = Environment.NewLine + Environment.NewLine + description;
                description = "This building is not yet unlocked." + description;
            }
            else if (_itemLocked)
            {
                description = Environment.NewLine + Environment.NewLine + description;
                description = "This produced item is not yet unlocked." + description;
            }

            return CodexManager.Instance.GetFormattedText(description);
        }

        private string GetToggleTooltipCaption()
        {
            return "Auxiliary usage";
        }

        private string GetToggleTooltipDescription()
        {
            // Gives the enabled or disabled state, then whether compatible buildings are in range
            // (taken from the highlight flag passed to Display), then the action a click takes,
            // which is the opposite of the current state.
            string description = "";

            if (Disabled == false)
            {
                description += "Production at these buildings is enabled.";
            }
            else
            {
                description += "Production at these buildings is disabled.";
            }

            if (_toggleHighlighted)
            {
                description += " (There are compatible buildings in range.)";
            }
            else
            {
                description += " (There are no compatible buildings in range.)";
            }

            description += Environment.NewLine + Environment.NewLine;

            if (Disabled == false)
            {
                description += "Click to toggle and disable production.";
            }
            else
            {
                description += "Click to toggle and enable production.";
            }

            return CodexManager.Instance.GetFormattedText(description);
        }
    }
}
