/*
 * Builds the auxiliary building section of the inspection panel. Display decides whether
 * individual toggles apply, sizes the container for that, and fills pooled buttons with the
 * auxiliaries the owner has unlocked. Button clicks come back to the two handlers: one enters
 * placement mode through InputManager, the other enables or disables a production selection on the
 * main building. Initialize must run before Display because it creates the pool.
 */
using System.Collections.Generic;
using System.Linq;
using OdinExtraAttributes;
using UnityEngine;
using Sirenix.OdinInspector;

namespace MicroTown
{
	public class BuildingInspectionAuxiliaryDisplay : MonoBehaviour
	{
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform auxiliaryConstructionContainer;
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingAuxiliaryConstructionButton auxiliaryConstructionButton;
		/// <summary>
		/// Pool size; it must cover the number of unlocked auxiliaries of any building displayed.
		/// </summary>
		[ValidatePositive] public int auxiliaryConstructionButtonCount;
		[ValidatePositive] public float containerHeightWithoutToggles;
		/// <summary>
		/// Container height used when toggles are shown; the smaller-named field above is used
		/// otherwise.
		/// </summary>
		[ValidatePositive] public float containerHeightWithToggles;

		private BuildingHudInspection _owner;
		private List<BuildingAuxiliaryConstructionButton> _auxiliaryConstructionButtons;

		public void Initialize(BuildingHudInspection owner)
		{
			_owner = owner;
			Clear();
			_auxiliaryConstructionButtons = auxiliaryConstructionButton.InstantiateMany(auxiliaryConstructionButtonCount);
			foreach (var b in _auxiliaryConstructionButtons) {
				b.Initialize(this);
			}
		}
		
		public void ManagedUpdate(float deltaTime)
		{
		}

		public void Display(Building building)
		{
			// The display itself is always activated; only the inner container is hidden when
			// there is nothing to show.
			gameObject.SetActive(true);
			
			var auxiliaries = building.BuildingDefinition.auxiliaryBuildings;
			auxiliaryConstructionContainer.Show();

			var toggles = false;
			// An auxiliary counts as unlocked when its building requirements are met and its
			// production selection is null or also met; with 3 auxiliaries of which 2 are unlocked
			// toggles apply, with only 1 they do not.
			if (building.BuildingDefinition.canToggleIndividualAuxiliaries) {
				//Toggle only if there is more than one auxiliary building that is unlocked 
				var numUnlocked = 0;
				for (int i=0; i<auxiliaries.Count; i++) {
					if (auxiliaries[i].building.requirements.Met(building.Owner)) {
						if (auxiliaries[i].productionSelection == null || auxiliaries[i].productionSelection.requirements.Met(building.Owner)) {
							numUnlocked++;
						}
					}
				}
				if (numUnlocked > 1) {
					toggles = true;
				}
			}
			
			//Get a list of already built auxiliaries around
			List<Building> nearbyBuiltAuxiliaries = null;
			if (toggles) {
				// Collects the owner's buildings within auxiliaryBuildingRange of this tile whose
				// definition matches any auxiliary entry; when toggles are off the list stays null
				// and the check below short-circuits before reading it.
				nearbyBuiltAuxiliaries = building.Owner.Buildings.GetEntitiesInHexTileRange(building.TileCoord, building.BuildingDefinition.auxiliaryBuildingRange, (b => {
					return auxiliaries.Any(ab => ab.building == b.BuildingDefinition);
				}));
			}
			
			if (toggles) {
				auxiliaryConstructionContainer.SetHeight(containerHeightWithToggles);
			} else {
				auxiliaryConstructionContainer.SetHeight(containerHeightWithoutToggles);
			}

			//No interaction with a building which is currently deconstructing
			//A building can be constructed/deconstructed/normal state
			if (building.CurrentState == BaseBuilding.State.Ready || building.CurrentState == BaseBuilding.State.Constructing) {
				//We only show the auxiliary section if there are auxiliary buildings
				if (auxiliaries.Count > 0) {
					var button = 0;
					for (var i = 0; i < auxiliaries.Count; i++) {
						var lockedBuilding = !auxiliaries[i].building.requirements.Met(building.Owner);
						var lockedUpgrade = auxiliaries[i].productionSelection != null && !auxiliaries[i].productionSelection.requirements.Met(building.Owner);
						if (!lockedBuilding && !lockedUpgrade) {
							var existing = false;
							// Marked existing when a nearby building has the auxiliary's
							// definition and, if a production selection is set and that building
							// can produce multiple items, is producing that selection.
							if (toggles && nearbyBuiltAuxiliaries.Any(a => a.BuildingDefinition == auxiliaries[i].building && (auxiliaries[i].productionSelection == null || auxiliaries[i].building.multipleProducableItems.Count == 0 || a.ProductionItem == auxiliaries[i].productionSelection))) {
								existing = true;
							}
							// The definition index i is passed rather than the button index, since
							// locked auxiliaries are skipped when filling buttons.
							_auxiliaryConstructionButtons[button].Display(building, i, false, false, toggles, existing, auxiliaries[i].sprite);
							button++;
						}
					}
					//And just fill up the remainder with empty buttons
					for (int i = button; i < _auxiliaryConstructionButtons.Count; i++) {
						_auxiliaryConstructionButtons[i].Clear();
					}
					return;
				}
			}

			auxiliaryConstructionContainer.Hide();
		}

		public void Clear()
		{
			gameObject.SetActive(false);
		}

		public void AuxiliaryConstructionButtonClicked(BuildingAuxiliaryConstructionButton button)
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			// Enters auxiliary placement mode with the main building, the auxiliary definition and
			// the production selection taken from the button.
			InputManager.Instance.SwitchToConstructAuxiliaryBuilding(button.MainBuilding, button.AuxiliaryBuilding, button.ProductionSelection);
		}

		public void AuxiliaryConstructionButtonToggleClicked(BuildingAuxiliaryConstructionButton button)
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			// A disabled button enables its production selection on the main building; any other
			// state disables it.
			if (button.Disabled) {
				button.MainBuilding.EnableProduction(button.ProductionSelection);
			} else {
				button.MainBuilding.DisableProduction(button.ProductionSelection);
			}
		}

	}
}
