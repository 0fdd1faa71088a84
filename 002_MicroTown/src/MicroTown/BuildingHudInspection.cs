/*
 * Drives the inspection panel for one selected building. Initialize wires each sub-display and
 * button to this panel and builds the pooled button lists once, so it must run before Display.
 * Display stores the building and fills every section from its current state and definition: Ready
 * and Constructing buildings get the work, storage and production sections, and Deconstructing
 * buildings have them hidden. The click handlers forward user actions to the building stored by
 * the last Display call, and Clear drops that reference. ManagedUpdate forwards the per-frame tick
 * to the four sub-displays that take one.
 */
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	/// <summary>
	/// iconDisplay, captionText and descriptionText used below come from EntityHudInspection.
	/// </summary>
	public class BuildingHudInspection : EntityHudInspection
	{
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingDeconstructButton deconstructButton;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingLocationSelectButton locationSelectButton;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingInspectionConstructionDisplay constructionDisplay;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingInspectionDeconstructionDisplay deconstructionDisplay;
		public RectTransform separator;
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform workContainer;
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform slotContainer;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingSlotButton slotButton;
		/// <summary>
		/// Size of the slot button pool; ShowSlotsSubsection indexes it by slot number, so it must
		/// be at least the largest numberOfSlots of any building shown.
		/// </summary>
		[ValidatePositive] public int slotButtonCount;
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform supplyContainer;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingSupplyButton supplyButton;
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform storageContainer;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingStorageButton storageButton;
		/// <summary>
		/// Pool size for storage buttons; it must cover the number of storable items whose
		/// requirements the owner meets.
		/// </summary>
		[ValidatePositive] public int storageButtonCount;
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform productionContainer;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingProductionButton productionButton;
		/// <summary>
		/// Pool size for production buttons; it must cover the number of producible items whose
		/// requirements the owner meets.
		/// </summary>
		[ValidatePositive] public int productionButtonCount;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingInspectionAuxiliaryDisplay auxiliaryDisplay;
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform happinessContainer;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingHappinessIndicator happinessIndicator;
		/// <summary>
		/// When a definition's happinessCapacity exceeds this count, ShowHappinessSection falls
		/// back to a single indicator in repeat mode.
		/// </summary>
		[ValidatePositive] public int happinessIndicatorCount;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingInspectionOperationDisplay operationDisplay;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingIssueDisplay issueDisplay;

		private List<BuildingSlotButton> _slotButtons;
		private List<BuildingStorageButton> _storageButtons;
		private List<BuildingProductionButton> _productionButtons;
		private List<BuildingAuxiliaryConstructionButton> _auxiliaryConstructionButtons;
		private List<BuildingHappinessIndicator> _happinessIndicators;
		/// <summary>
		/// Set by Display and reset to null by Clear; the click handlers and tooltip overrides
		/// dereference it, so they only work while a building is displayed.
		/// </summary>
		private Building _building;

		public override void Initialize()
		{
			base.Initialize();
			// Starts hidden with no building referenced until the first Display.
			Clear();
			// Every sub-display gets this panel as its owner before any Display call reaches it.
			constructionDisplay.Initialize(this);
			deconstructionDisplay.Initialize(this);
			auxiliaryDisplay.Initialize(this);
			operationDisplay.Initialize(this);
			deconstructButton.Initialize(this);
			locationSelectButton.Initialize(this);
			// Pools are created once here and reused on every Display; the sections show or clear
			// entries by index rather than creating new ones.
			_slotButtons = slotButton.InstantiateMany(slotButtonCount);
			foreach (var b in _slotButtons) {
				b.Initialize(this);
			}
			supplyButton.Initialize(this);
			_storageButtons = storageButton.InstantiateMany(storageButtonCount);
			foreach (var b in _storageButtons) {
				b.Initialize(this);
			}
			_productionButtons = productionButton.InstantiateMany(productionButtonCount);
			foreach (var b in _productionButtons) {
				b.Initialize(this);
			}
			_happinessIndicators = happinessIndicator.InstantiateMany(happinessIndicatorCount);
			foreach (var b in _happinessIndicators) {
				b.Initialize(this);
			}
			issueDisplay.Initialize();
		}


		protected override string GetGeneralTooltipCaption()
		{
			// Wraps the designation in the codex [B=...] markup, as the panel caption does, and
			// resolves it through CodexManager.
			return CodexManager.Instance.GetFormattedText($"[B={_building.BuildingDefinition.designation}]");
		}

		protected override string GetGeneralTooltipDescription()
		{
			return CodexManager.Instance.GetFormattedText(_building.BuildingDefinition);
		}

		/// <summary>
		/// Only the construction, deconstruction, auxiliary and operation displays receive the
		/// tick; the buttons and the other sections refresh only when Display is called again.
		/// </summary>
		public void ManagedUpdate(float deltaTime)
		{
			constructionDisplay.ManagedUpdate(deltaTime);
			deconstructionDisplay.ManagedUpdate(deltaTime);
			auxiliaryDisplay.ManagedUpdate(deltaTime);
			operationDisplay.ManagedUpdate(deltaTime);
		}

		public void Display(Building building)
		{
			_building = building;
			
			// Activating the panel first lets the sections below toggle their own containers
			// inside a visible hierarchy.
			gameObject.SetActive(true);
			
			ShowGeneralSection(building);
			
			constructionDisplay.Display(building);
			deconstructionDisplay.Display(building);

			ShowSlotAndSupplySection(building);
			ShowStorageSection(building);
			ShowProductionSection(building);
			auxiliaryDisplay.Display(building);
			ShowHappinessSection(building);
			operationDisplay.Display(building);
			// The separator toggle that follows reads activeSelf of the containers and the
			// auxiliary display, so it has to run after every section above has been shown or
			// hidden.
			issueDisplay.Display(building);

			//Show separator only, if the building is under (de)construction and at least one of the work/convert/auxiliary display is shown
			separator.Toggle((_building.CurrentState == BaseBuilding.State.Constructing || _building.CurrentState == BaseBuilding.State.Deconstructing) && (auxiliaryDisplay.gameObject.activeSelf || storageContainer.gameObject.activeSelf || productionContainer.gameObject.activeSelf || workContainer.gameObject.activeSelf));
		}

		private void ShowGeneralSection(Building building)
		{
			iconDisplay.Display(building.BuildingDefinition);
			
			// For a definition with designation X that is under construction, the caption becomes
			// "[B=X] (under construction)" before formatting; Ready buildings get no suffix.
			string caption = $"[B={building.BuildingDefinition.designation}]";
			if (building.CurrentState == BaseBuilding.State.Constructing) {
				caption += " (under construction)";
			} else if (building.CurrentState == BaseBuilding.State.Deconstructing) {
				caption += " (under deconstruction)";
			}
			captionText.text = CodexManager.Instance.GetFormattedText(caption);

			string description = "";
			// Range text only for Ready buildings with operationMaxRange above 0: min 2 and max 5
			// give "Operation range: 2 - 5", min 0 and max 5 give "Operation range: 5".
			if (building.CurrentState == BaseBuilding.State.Ready && building.BuildingDefinition.operationMaxRange > 0) {
				if (description != "") {
					description += Environment.NewLine + Environment.NewLine;
				}
				if (building.BuildingDefinition.operationMinRange > 0) {
					description += $"Operation range: {building.BuildingDefinition.operationMinRange} - {building.BuildingDefinition.operationMaxRange}";
				} else {
					description += $"Operation range: {building.BuildingDefinition.operationMaxRange}";
				}
			}
			if (building.CurrentState == BaseBuilding.State.Ready && building.BuildingDefinition.storageSpace > 0) {
				// Each entry is a pair of item definition and count; 3 of an item render as "* 3 x
				// [I=designation]" under the "Currently stored:" header.
				var storedItems = building.GetStoredItems(); 
				if (description != "") {
					description += Environment.NewLine + Environment.NewLine;
				}
				if (storedItems.Count > 0) {
					description += "Currently stored:";
					foreach (var item in storedItems) {
						description += Environment.NewLine + "* " + CodexManager.Instance.GetFormattedText($"{item.Item2} x [I={item.Item1.designation}]");
					}
				} else {
					description += "Nothing currently stored.";
				}
			}
			// Stays empty for buildings that are not Ready, since both blocks above require the
			// Ready state.
			descriptionText.text = CodexManager.Instance.GetFormattedText(description);

			deconstructButton.Display(_building);
			// The location button is only offered when the definition allows moving the operation
			// location.
			if (_building.BuildingDefinition.operationLocationAdjustable) {
				locationSelectButton.Display(_building);
			} else {
				locationSelectButton.Hide();	
			}
		}

		private void ShowSlotAndSupplySection(Building building)
		{
			//No interaction with a building which is currently deconstructing
			//A building can be constructed/deconstructed/normal state
			if (building.CurrentState == BaseBuilding.State.Ready || building.CurrentState == BaseBuilding.State.Constructing) {
				//We only show the slots section if the building is either a producer or has wanted supplies
				if (building.BuildingDefinition.numberOfSlots > 0 || building.BuildingDefinition.wantedSupplies != BuildingDefinition.SuppliedItem.None) {
					// The container opens as a whole; the slot and supply subsections then decide
					// on their own whether they show.
					workContainer.Show();
					ShowSlotsSubsection(building);
					ShowSuppliesSubsection(building);
					return;
				}
			}

			workContainer.Hide();
		}

		private void ShowSlotsSubsection(Building building)
		{
			if (building.BuildingDefinition.numberOfSlots > 0) {
				slotContainer.Show();
				// Buttons 0 to numberOfSlots-1 show slots and the rest are cleared; 3 slots with a
				// pool of 5 display buttons 0 to 2 and clear 3 and 4.
				for (var i = 0; i < building.BuildingDefinition.numberOfSlots; i++) {
					_slotButtons[i].Display(i, building);
				}
				for (int i = building.BuildingDefinition.numberOfSlots; i < _slotButtons.Count; i++) {
					_slotButtons[i].Clear();
				}
				return;
			}

			slotContainer.Hide();
		}

		private void ShowSuppliesSubsection(Building building)
		{
			//We only show the supply section when it's actually possible to receive supplies
			//So when the building has a wanted supply and the owner has the respective production building researched
			if (building.BuildingDefinition.wantedSupplies != BuildingDefinition.SuppliedItem.None && building.Owner.BuildingSupplyingResearched(building.BuildingDefinition.wantedSupplies)) {
				supplyContainer.Show();
				supplyButton.Display(building);
				return;
			}

			supplyContainer.Hide();
		}

		private void ShowHappinessSection(Building building)
		{
			if (building.CurrentState == BaseBuilding.State.Ready && building.BuildingDefinition.producesHappiness) {
				happinessContainer.Show();
				// Example: capacity 3 with 5 indicators shows indicators for levels 1 to 3 with
				// repeatLast false and clears the other two; capacity 8 with 5 indicators shows
				// only the first, with repeatLast true, and clears the other four.
				var entriesToBeUsed = building.BuildingDefinition.happinessCapacity;
				var repeatLast = false;
				if (entriesToBeUsed > happinessIndicatorCount) {
					repeatLast = true;
					entriesToBeUsed = 1;
				}
				for (var i = 0; i < entriesToBeUsed; i++) {
					_happinessIndicators[i].Display(building, i + 1, repeatLast);
				}
				for (int i = entriesToBeUsed; i < _happinessIndicators.Count; i++) {
					_happinessIndicators[i].Clear();
				}
				return;
			}

			happinessContainer.Hide();
		}

		private void ShowAuxiliarySection(Building building)
		{
			auxiliaryDisplay.Show();
		}

		private void ShowProductionSection(Building building)
		{
			//No interaction with a building which is currently deconstructing
			//A building can be constructed/deconstructed/normal state
			if (building.CurrentState == BaseBuilding.State.Ready || building.CurrentState == BaseBuilding.State.Constructing) {
				//We only show the production section if the building has the ability to produce multiple things
				if (building.BuildingDefinition.multipleProducableItems.Count > 0) {
					productionContainer.Show();
					// Buttons are packed: only items whose requirements the owner meets take a
					// button, but each button gets the item's index in the definition list.
					var button = 0;
					for (var i = 0; i < building.BuildingDefinition.multipleProducableItems.Count; i++) {
						// If item 0 is locked and items 1 and 2 are unlocked, button 0 shows item
						// 1, button 1 shows item 2, and the remaining buttons are cleared.
						if (building.BuildingDefinition.multipleProducableItems[i].requirements.Met(building.Owner)) {
							_productionButtons[button].Display(building, i, false);
							button++;
						}
					}
					//And just fill up the remainder with empty buttons
					for (int i = button; i < _productionButtons.Count; i++) {
						_productionButtons[i].Clear();
					}
					return;
				}
			}

			productionContainer.Hide();
		}

		private void ShowStorageSection(Building building)
		{
			//No interaction with a building which is currently deconstructing
			//A building can be constructed/deconstructed/normal state
			if (building.CurrentState == BaseBuilding.State.Ready || building.CurrentState == BaseBuilding.State.Constructing) {
				//We only show the storage section if the building actually has storage space
				if (building.BuildingDefinition.storageSpace > 0) {
					storageContainer.Show();
					var button = 0;
					for (var i = 0; i < building.BuildingDefinition.storableItems.Count; i++) {
						if (building.BuildingDefinition.storableItems[i].requirements.Met(building.Owner)) {
							_storageButtons[button].Display(building, i);
							button++;
						}
					}
					//And just fill up the remainder with empty buttons
					for (int i = button; i < _storageButtons.Count; i++) {
						_storageButtons[i].Clear();
					}
					return;
				}
			}

			storageContainer.Hide();
		}

		public void Clear()
		{
			_building = null;
			// Hides the panel; sub-displays keep their own last content until the next Display.
			gameObject.SetActive(false);
		}

		public void SlotButtonClicked(BuildingSlotButton button)
		{
			// Toggles the slot: an active slot is disabled, an inactive one enabled.
			if (button.Active) {
				_building.DisableSlot(button.SlotIndex);
			} else {
				_building.EnableSlot(button.SlotIndex);
			}
		}

		public void StorageButtonClicked(BuildingStorageButton button)
		{
			// Clicking the button of the item already selected does nothing; only an inactive
			// button changes the stored item.
			if (!button.Active) {
				_building.ChangeStorageItem(button.Item);
			}
		}

		public void ProductionButtonClicked(BuildingProductionButton button)
		{
			// Clicking the button of the item already in production does nothing; only an inactive
			// button changes it.
			if (!button.Active) {
				_building.ChangeProductionItem(button.Item);
			}
		}

		public void DeconstructButtonClicked(BuildingDeconstructButton button)
		{
			//We don't allow any changes of a building which is in the deconstructing state
			if (button.CanProcess) {
				// Maps the building's state to an action: Constructing cancels construction, Ready
				// starts deconstruction, Deconstructing cancels it, and any other state throws.
				switch (_building.CurrentState) {
				case BaseBuilding.State.Constructing:
					_building.CancelConstructing();
					break;
				case BaseBuilding.State.Ready:
					_building.StartDeconstructing();
					break;
				case BaseBuilding.State.Deconstructing:
					_building.CancelDeconstructing();
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}				
			}
		}

		public void LocationSelectButtonClicked(BuildingLocationSelectButton button)
		{
			// Uses the building carried by the button rather than _building, and hands control to
			// InputManager to pick a location.
			InputManager.Instance.SwitchToSelectBuildingOperationLocation(button.Building);
		}
		
		public void ToolButtonClicked(BuildingSupplyButton button)
		{
			// Switches supply delivery for the button's building: an active button turns it off,
			// an inactive one turns it on.
			if (button.Active) {
				button.Building.DisableSupplyItemDelivery();
			} else {
				button.Building.EnableSupplyItemDelivery();
			}
		}

	}
}
