/*
 * Turns each gameplay frame's player input into world actions and tracks which input mode is
 * active. GameplayUpdate first runs ProcessInput, which skips frames taken by panels, handles the
 * pause and tech hotkeys, routes primary and secondary button releases to the current mode, and
 * moves the camera by mouse drag or pan keys. It then runs ProcessInputMode, which rebuilds the
 * selection held by selection-based modes. Every mode change goes through SwitchInputMode, which
 * retires the old mode, activates the new one, moves the Invalidated subscription and raises
 * InputModeOrItsContentChanged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickPanel;
using UnityEngine;

namespace MicroTown
{
	public class InputManager : GameSystem
	{
		/// <summary>
		/// Assigned in Initialize; stays null until then.
		/// </summary>
		public static InputManager Instance { get; private set; }

		/// <summary>
		/// Base of all input modes. SwitchInputMode calls Switching on the outgoing mode before
		/// Activated on the incoming one, and a subclass calls InvokeInvalidated when its content
		/// stops being valid.
		/// </summary>
		public abstract class InputMode
		{
			public event Action Invalidated;

			public virtual void Activated() { }
			/// <summary>
			/// Receives the incoming mode, so the outgoing mode can act differently depending on
			/// what replaces it.
			/// </summary>
			public virtual void Switching(InputMode newInputMode) { }

			protected void InvokeInvalidated()
			{
				Invalidated?.Invoke();
			}
		}

		public class NormalInputMode : InputMode { }

		/// <summary>
		/// Shows a selection in the inspection HUD. Activated starts inspecting and listens for the
		/// selection's invalidation; Switching undoes both and then calls FinishUp on the
		/// selection.
		/// </summary>
		public class SelectionInputMode : InputMode
		{
			[NotNull] public readonly SelectionManager.SelectedEntities selection;

			public SelectionInputMode([NotNull] SelectionManager.SelectedEntities selection)
			{
				this.selection = selection;
			}

			public override void Activated()
			{
				PanelManager.Instance.GetOpenPanel<InspectionHudPanel>().Inspect(selection);
				selection.SelectionInvalidated += OnSelectionInvalidated;

				base.Activated();
			}

			public override void Switching(InputMode newInputMode)
			{
				// The flag tells the HUD whether another selection mode follows this one.
				PanelManager.Instance.GetOpenPanel<InspectionHudPanel>().CancelInspection(newInputMode is SelectionInputMode);
				selection.SelectionInvalidated -= OnSelectionInvalidated;
				selection.FinishUp();
			}

			/// <summary>
			/// The held selection is readonly and is updated in place, so the SelectionInvalidated
			/// handler attached in Activated stays on the same object.
			/// </summary>
			public void UpdateSelection(SelectionManager.SelectedEntities newSelection)
			{
				selection.Update(newSelection);
				PanelManager.Instance.GetOpenPanel<InspectionHudPanel>().Inspect(selection);
			}

			private void OnSelectionInvalidated()
			{
				InvokeInvalidated();
			}
		}

		/// <summary>
		/// Same lifecycle as SelectionInputMode. It also carries the building definition and
		/// optional production item to place while the owning building's selection stays inspected.
		/// </summary>
		public class ConstructAuxiliaryBuildingInputMode : InputMode
		{
			public readonly SelectionManager.SelectedEntities selection;
			public readonly BuildingDefinition buildingDefinition;
			public readonly ItemDefinition productionSelection;

			public ConstructAuxiliaryBuildingInputMode(
				[NotNull] SelectionManager.SelectedEntities selection,
				[NotNull] BuildingDefinition buildingDefinition,
				[CanBeNull] ItemDefinition productionSelection)
			{
				this.selection = selection;
				this.buildingDefinition = buildingDefinition;
				this.productionSelection = productionSelection;
			}

			public override void Activated()
			{
				PanelManager.Instance.GetOpenPanel<InspectionHudPanel>().Inspect(selection);
				selection.SelectionInvalidated += OnSelectionInvalidated;

				base.Activated();
			}

			public override void Switching(InputMode newInputMode)
			{
				PanelManager.Instance.GetOpenPanel<InspectionHudPanel>().CancelInspection(newInputMode is SelectionInputMode);
				selection.SelectionInvalidated -= OnSelectionInvalidated;
				selection.FinishUp();
			}

			public void UpdateSelection(SelectionManager.SelectedEntities newSelection)
			{
				selection.Update(newSelection);
				PanelManager.Instance.GetOpenPanel<InspectionHudPanel>().Inspect(selection);
			}

			private void OnSelectionInvalidated()
			{
				InvokeInvalidated();
			}
		}

		/// <summary>
		/// Holds no selection, only what to place; the base lifecycle methods do nothing here.
		/// </summary>
		public class ConstructBuildingInputMode : InputMode
		{
			public readonly BuildingDefinition buildingDefinition;
			public readonly ItemDefinition productionSelection;

			public ConstructBuildingInputMode([NotNull] BuildingDefinition buildingDefinition, [CanBeNull] ItemDefinition productionSelection)
			{
				this.buildingDefinition = buildingDefinition;
				this.productionSelection = productionSelection;
			}
		}

		public class ConstructRoadInputMode : InputMode
		{
			public readonly RoadDefinition roadDefinition;

			public ConstructRoadInputMode([NotNull] RoadDefinition roadDefinition)
			{
				this.roadDefinition = roadDefinition;
			}
		}

		/// <summary>
		/// Unlike the other selection modes, Activated does not open the inspection HUD, although
		/// UpdateSelection still calls Inspect.
		/// </summary>
		public class SelectBuildingOperationLocationInputMode : InputMode
		{
			public readonly SelectionManager.SelectedEntities selection;

			public SelectBuildingOperationLocationInputMode([NotNull] SelectionManager.SelectedEntities selection)
			{
				this.selection = selection;
			}

			public override void Activated()
			{
				selection.SelectionInvalidated += OnSelectionInvalidated;

				base.Activated();
			}

			public override void Switching(InputMode newInputMode)
			{
				selection.SelectionInvalidated -= OnSelectionInvalidated;
				selection.FinishUp();
			}

			public void UpdateSelection(SelectionManager.SelectedEntities newSelection)
			{
				selection.Update(newSelection);
				PanelManager.Instance.GetOpenPanel<InspectionHudPanel>().Inspect(selection);
			}

			private void OnSelectionInvalidated()
			{
				InvokeInvalidated();
			}
		}

		/// <summary>
		/// Set when the world starts and when gameplay resumes; ProcessInput then skips exactly one
		/// frame and clears it.
		/// </summary>
		private bool _ignoreNextFrame;

		/// <summary>
		/// Raised after every mode switch, and also when a placement succeeds while the same mode
		/// stays active, so listeners can refresh.
		/// </summary>
		public event Action InputModeOrItsContentChanged;

		public InputMode CurrentInputMode { get; private set; }

		public override void Initialize()
		{
			Instance = this;
		}

		public override void GameStarted() { }

		public override void WorldStarted(World world)
		{
			SwitchInputMode(new NormalInputMode());
			// Button releases in the first gameplay frame after the world starts are not treated
			// as world clicks.
			_ignoreNextFrame = true;
		}

		public override void AlwaysUpdate(float deltaTime) { }
		public override void SystemUpdate(float deltaTime) { }

		/// <summary>
		/// Input runs first, so a mode switched to this frame has its selection refreshed in the
		/// same frame.
		/// </summary>
		public override void GameplayUpdate(float deltaTime)
		{
			ProcessInput(deltaTime);
			ProcessInputMode();
		}

		public override void GameplayPausedUpdate(float deltaTime) { }
		public override void GameplayPaused() { }

		public override void GameplayResumed()
		{
			_ignoreNextFrame = true;
		}

		public override void WorldDismantling()
		{
			SwitchInputMode(new NormalInputMode());
		}

		public void SwitchToNormal()
		{
			SwitchInputMode(new NormalInputMode());
		}

		/// <summary>
		/// Choosing the definition that is already active toggles back to normal mode. A different
		/// definition switches directly, with no production item.
		/// </summary>
		public void SwitchToConstructBuilding(BuildingDefinition buildingDefinition)
		{
			if (CurrentInputMode is ConstructBuildingInputMode cbim && cbim.buildingDefinition == buildingDefinition)
			{
				SwitchInputMode(new NormalInputMode());
				return;
			}

			SwitchInputMode(new ConstructBuildingInputMode(buildingDefinition, null));
		}

		public void SwitchToConstructAuxiliaryBuilding([NotNull] Building building, [NotNull] BuildingDefinition buildingDefinition, [CanBeNull] ItemDefinition productionSelection)
		{
			// The same definition and production choice again toggles back to a plain selection of
			// the owning building.
			if (CurrentInputMode is ConstructAuxiliaryBuildingInputMode caibim && caibim.buildingDefinition == buildingDefinition && caibim.productionSelection == productionSelection)
			{
				SelectFromTile(building.Tile, false);
				return;
			}

			var newSelection = SelectionManager.Instance.SelectFromTile(building.Tile);
			// A definition with an empty multipleProducableItems list takes no production choice,
			// so any passed value is dropped to null.
			ItemDefinition selectionToUse = buildingDefinition.multipleProducableItems.Count == 0
				? null
				: productionSelection;

			SwitchInputMode(new ConstructAuxiliaryBuildingInputMode(newSelection, buildingDefinition, selectionToUse));
		}

		public void SwitchToConstructRoad(RoadDefinition roadDefinition)
		{
			if (CurrentInputMode is ConstructRoadInputMode cribm && cribm.roadDefinition == roadDefinition)
			{
				SwitchInputMode(new NormalInputMode());
				return;
			}

			SwitchInputMode(new ConstructRoadInputMode(roadDefinition));
		}

		public void SwitchToSelectBuildingOperationLocation([NotNull] Building building)
		{
			// Any existing operation-location mode counts as a repeat, even for another building;
			// it returns to selecting the given building.
			if (CurrentInputMode is SelectBuildingOperationLocationInputMode)
			{
				SelectFromTile(building.Tile, false);
				return;
			}

			var newSelection = SelectionManager.Instance.SelectFromTile(building.Tile);

			SwitchInputMode(new SelectBuildingOperationLocationInputMode(newSelection));
		}

		/// <summary>
		/// The checks run in priority order, and each one returns early so nothing later handles
		/// the same frame: the skipped frame, input a panel consumed, open gameplay-blocking
		/// panels, pause, then the tech panel toggle.
		/// </summary>
		private void ProcessInput(float deltaTime)
		{
			if (_ignoreNextFrame)
			{
				_ignoreNextFrame = false;
				return;
			}

			if (ControlsManager.Instance.InputProcessedByPanel)
			{
				return;
			}

			if (PanelManager.Instance.GetAllOpenPanels().Any(p => p is IGameplayInputBlockingPanel))
			{
				return;
			}

			if (ControlsManager.Instance.IsButtonDown(ControlsManager.Action.PauseMenu))
			{
				Game.Instance.Pause();
				PanelManager.Instance.OpenPanel<PauseMenuPanel>();
				return;
			}

			if (ControlsManager.Instance.IsButtonDown(ControlsManager.Action.OpenTechPanel))
			{
				if (PanelManager.Instance.IsPanelOpenOrOpening<TechPanel>())
				{
					PanelManager.Instance.ClosePanel<TechPanel>();
				}
				else
				{
					// Opening the tech panel first drops any construction or selection mode.
					SwitchInputMode(new NormalInputMode());
					PanelManager.Instance.OpenPanel<TechPanel>();
				}

				return;
			}

			// The state is read before the drag code below updates it. On the frame that ends a
			// drag, _dragState is still Dragging here, so that release is not also treated as a
			// click.
			if (_dragState != DragState.Dragging)
			{
				bool primaryUpped = ControlsManager.Instance.IsButtonUp(ControlsManager.Action.Primary);
				bool secondaryUpped = ControlsManager.Instance.IsButtonUp(ControlsManager.Action.Secondary);

				// Actions fire on button release, not press. Any InputMode subclass without a case
				// here reaches the throwing default.
				switch (CurrentInputMode)
				{
					case NormalInputMode _:
					{
						if (!UIManager.Instance.MouseOverUI)
						{
							if (primaryUpped)
							{
								TrySelectUnderMouse(true);
							}
							else if (secondaryUpped)
							{
								SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
								PanelManager.Instance.GetOpenPanel<ConstructionHudPanel>().CancelStuff();
							}
						}

						break;
					}
					case SelectionInputMode _:
					{
						if (!UIManager.Instance.MouseOverUI)
						{
							if (primaryUpped)
							{
								TrySelectUnderMouse(true);
							}
							else if (secondaryUpped)
							{
								SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
								SwitchInputMode(new NormalInputMode());
							}
						}

						break;
					}
					case ConstructBuildingInputMode cbim:
					{
						if (!UIManager.Instance.MouseOverUI)
						{
							if (primaryUpped)
							{
								if (TryBuild(cbim.buildingDefinition, cbim.productionSelection))
								{
									SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
									// Holding ShortcutBuild keeps this mode for repeated placement
									// while the definition is still buildable. Otherwise the new
									// building under the mouse is selected indirectly, which skips
									// the shortcut check and the tap sound.
									if (ControlsManager.Instance.IsButtonHeld(ControlsManager.Action.ShortcutBuild) && WorldManager.Instance.World.Buildable(cbim.buildingDefinition))
									{
										InputModeOrItsContentChanged?.Invoke();
									}
									else
									{
										TrySelectUnderMouse(false);
									}
								}
							}
							else if (secondaryUpped)
							{
								SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
								SwitchInputMode(new NormalInputMode());
							}
						}

						break;
					}
					// This mode stays active after each successful placement. Secondary returns to
					// selecting the owning building.
					case ConstructAuxiliaryBuildingInputMode caibim:
					{
						if (!UIManager.Instance.MouseOverUI)
						{
							if (primaryUpped)
							{
								if (TryBuild(caibim.buildingDefinition, caibim.productionSelection))
								{
									InputModeOrItsContentChanged?.Invoke();
								}
							}
							else if (secondaryUpped)
							{
								SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
								SelectFromTile(caibim.selection.building.Tile, false);
							}
						}

						break;
					}
					// The road mode stays active after each placement, so roads can be laid tile
					// by tile.
					case ConstructRoadInputMode crim:
					{
						if (!UIManager.Instance.MouseOverUI)
						{
							if (primaryUpped)
							{
								if (TryBuild(crim.roadDefinition))
								{
									InputModeOrItsContentChanged?.Invoke();
								}
							}
							else if (secondaryUpped)
							{
								SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
								SwitchInputMode(new NormalInputMode());
							}
						}

						break;
					}
					case SelectBuildingOperationLocationInputMode sbolim:
					{
						if (!UIManager.Instance.MouseOverUI)
						{
							if (primaryUpped)
							{
								TileCoord opCenter = sbolim.selection.building.TileCoord;
								if (SelectionManager.Instance.MouseoverTile != null)
								{
									TileCoord mouseTileCoord = SelectionManager.Instance.MouseoverTile.TileOwner.TileCoord;
									var opRange = sbolim.selection.building.BuildingDefinition.operationLocationRange;
									// Range check in tiles. For example, with
									// operationLocationRange 3, a distance of 4 is rejected and a
									// distance of 3 is accepted.
									if (opCenter.TileDistanceTo(mouseTileCoord) > opRange)
									{
										SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceInvalid);
									}
									else
									{
										// Valid location
										sbolim.selection.building.SetOperationOffset(mouseTileCoord - opCenter);
										SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
										SelectFromTile(sbolim.selection.building.Tile, false);
									}
								}
								else
								{
									SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceInvalid);
								}
							}
							else if (secondaryUpped)
							{
								SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
								SelectFromTile(sbolim.selection.building.Tile, false);
							}
						}

						break;
					}
					default:
						throw new NotImplementedException();
				}
			}

			// Drag state machine. Holding the drag button records the start position and enters
			// Threshold. Movement beyond DRAG_THRESHOLD enters Dragging. Releasing the button in
			// either state returns to NotDragging.
			if (_dragMode != DragMode.Disabled)
			{
				Vector2 mousePosition = Input.mousePosition;

				// Primary and PrimaryReverse watch the primary button; the secondary modes watch
				// the secondary button.
				bool dragButtonUsed = ControlsManager.Instance.IsButtonHeld(_dragMode is DragMode.Primary or DragMode.PrimaryReverse ? ControlsManager.Action.Primary : ControlsManager.Action.Secondary);

				switch (_dragState)
				{
					case DragState.NotDragging:
					{
						if (dragButtonUsed)
						{
							_dragStartMousePosition = mousePosition;
							_dragState = DragState.Threshold;
						}

						break;
					}
					case DragState.Threshold:
					{
						if (dragButtonUsed)
						{
							Vector2 diff = _dragStartMousePosition - mousePosition;
							// A move of 6 right and 8 up has magnitude exactly 10 and stays in
							// Threshold, since the test is strict. Resetting the start position on
							// entering Dragging keeps the camera from jumping by the threshold
							// distance.
							if (diff.magnitude > DRAG_THRESHOLD)
							{
								_dragState = DragState.Dragging;
								_dragStartMousePosition = mousePosition;
								_dragStartCameraPosition = CameraManager.Instance.GetPosition();
							}
						}
						else
						{
							_dragState = DragState.NotDragging;
						}

						break;
					}
					case DragState.Dragging:
					{
						if (dragButtonUsed)
						{
							// The offset is measured from the drag start, not the previous frame,
							// so the camera does not drift. With scale 2, a 40-pixel mouse move
							// gives a delta of 20, and the camera is set 20 units the other way
							// from where it started; reverse modes move it 20 units the same way
							// instead.
							Vector2 delta = (mousePosition - _dragStartMousePosition) / CameraManager.Instance.scale;

							if (_dragMode is DragMode.PrimaryReverse or DragMode.SecondaryReverse)
							{
								delta = -delta;
							}

							CameraManager.Instance.SetPosition(_dragStartCameraPosition - delta);
						}
						else
						{
							_dragState = DragState.NotDragging;
						}

						break;
					}
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// Keyboard panning is off during a mouse drag. Up and Down are both added to y, and
			// Right and Left to x.
			if (_dragState != DragState.Dragging)
			{
				Vector2 panDirection = Vector2.zero;

				panDirection.y += ControlsManager.Instance.GetButtonAxis(ControlsManager.Action.PanUp);
				panDirection.y += ControlsManager.Instance.GetButtonAxis(ControlsManager.Action.PanDown);
				panDirection.x += ControlsManager.Instance.GetButtonAxis(ControlsManager.Action.PanRight);
				panDirection.x += ControlsManager.Instance.GetButtonAxis(ControlsManager.Action.PanLeft);

				float panMagnitude = panDirection.magnitude;
				if (panMagnitude > 0f)
				{
					// Only vectors longer than 1 are normalized, so diagonal panning is no faster:
					// (1,1), about 1.414 long, becomes about (0.707,0.707). Partial axis values
					// below 1 keep their size.
					if (panMagnitude > 1f)
					{
						panDirection.Normalize();
					}

					CameraManager.Instance.Pan(panDirection, deltaTime);
				}
			}
		}

		/// <summary>
		/// Fails with the CannotPlace sound when no tile is under the mouse or the world rejects
		/// the definition there. With debug enabled and LeftAlt held, the building starts Ready
		/// instead of Constructing.
		/// </summary>
		private bool TryBuild([NotNull] BuildingDefinition buildingDefinition, [CanBeNull] ItemDefinition productionSelection)
		{
			TileWorldObject tileUnderMouse = RaycastManager.Instance.GetTileUnderMouse();
			if (tileUnderMouse == null)
			{
				SoundManager.Instance.PlaySoundEffect(SoundEffect.CannotPlace);
				return false;
			}

			if (!WorldManager.Instance.World.CanConstructBuildingOn(tileUnderMouse.TileOwner.TileCoord, buildingDefinition))
			{
				SoundManager.Instance.PlaySoundEffect(SoundEffect.CannotPlace);
				return false;
			}

			Building newBuilding = WorldManager.Instance.World.Buildings.AddBuilding(
				buildingDefinition, tileUnderMouse.Owner.Coord,
				DebugManager.Instance.debugEnabled && Input.GetKey(KeyCode.LeftAlt) ? BaseBuilding.State.Ready : BaseBuilding.State.Constructing);

			if (productionSelection != null)
			{
				newBuilding.ChangeProductionItem(productionSelection);
			}

			SoundManager.Instance.PlaySoundEffect(SoundEffect.BuildingPlaced);

			return true;
		}

		/// <summary>
		/// If a road already stands on the tile, StartDeconstructing is called on it with the new
		/// definition instead of adding a second road. The RoadPlaced sound plays in both cases.
		/// </summary>
		private bool TryBuild([NotNull] RoadDefinition roadDefinition)
		{
			TileWorldObject tileUnderMouse = RaycastManager.Instance.GetTileUnderMouse();
			if (tileUnderMouse == null)
			{
				SoundManager.Instance.PlaySoundEffect(SoundEffect.CannotPlace);
				return false;
			}

			if (!WorldManager.Instance.World.CanConstructRoadOn(tileUnderMouse.TileOwner.TileCoord, roadDefinition, true))
			{
				SoundManager.Instance.PlaySoundEffect(SoundEffect.CannotPlace);
				return false;
			}

			Road existing = WorldManager.Instance.World.Roads.GetFirstAt(tileUnderMouse.Owner.Coord.ToTileCoord(), null);
			if (existing != null)
			{
				existing.StartDeconstructing(roadDefinition);
			}
			else
			{
				WorldManager.Instance.World.Roads.AddRoad(roadDefinition, tileUnderMouse.Owner.Coord, BaseRoad.State.Constructing);
			}

			SoundManager.Instance.PlaySoundEffect(SoundEffect.RoadPlaced);

			return true;
		}

		/// <summary>
		/// Selection and auxiliary modes rebuild their selection from the stored tile every frame;
		/// other modes are left alone here.
		/// </summary>
		private void ProcessInputMode()
		{
			switch (CurrentInputMode)
			{
				case SelectionInputMode sim:
				{
					var newSelection = SelectionManager.Instance.SelectFromTile(sim.selection.tile);
					sim.UpdateSelection(newSelection);
					break;
				}
				case ConstructAuxiliaryBuildingInputMode caibim:
				{
					var newSelection = SelectionManager.Instance.SelectFromTile(caibim.selection.tile);
					caibim.UpdateSelection(newSelection);
					break;
				}
			}
		}

		/// <summary>
		/// Clicking where no tile is hit goes back to normal mode with a tap.
		/// </summary>
		private void TrySelectUnderMouse(bool directlySelected)
		{
			if (UIManager.Instance.MouseOverUI)
			{
				return;
			}

			TileWorldObject tileUnderMouse = RaycastManager.Instance.GetTileUnderMouse();
			if (tileUnderMouse == null)
			{
				SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
				SwitchInputMode(new NormalInputMode());
				return;
			}

			Tile tile = tileUnderMouse.TileOwner;

			SelectFromTile(tile, directlySelected);
		}

		/// <summary>
		/// With directlySelected and ShortcutBuild held, clicking a buildable building copies its
		/// definition and production item into a new construct mode, and a buildable road does the
		/// same for its definition; the construction HUD is synced in both cases. Anything else
		/// plays the invalid sound and leaves the mode unchanged. Otherwise a new
		/// SelectionInputMode is entered even if one is already active.
		/// </summary>
		private void SelectFromTile([NotNull] Tile tile, bool directlySelected)
		{
			var newSelection = SelectionManager.Instance.SelectFromTile(tile);

			if (directlySelected && ControlsManager.Instance.IsButtonHeld(ControlsManager.Action.ShortcutBuild))
			{
				if (newSelection.building != null && WorldManager.Instance.World.Buildable(newSelection.building.BuildingDefinition))
				{
					SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);

					PanelManager.Instance.GetOpenPanel<ConstructionHudPanel>().SelectForBuildingDefinition(newSelection.building.BuildingDefinition);
					SwitchInputMode(new ConstructBuildingInputMode(newSelection.building.BuildingDefinition, newSelection.building.ProductionItem));
				}
				else if (newSelection.road != null && WorldManager.Instance.World.Buildable(newSelection.road.RoadDefinition))
				{
					SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);

					PanelManager.Instance.GetOpenPanel<ConstructionHudPanel>().SelectForRoadDefinition(newSelection.road.RoadDefinition);
					SwitchInputMode(new ConstructRoadInputMode(newSelection.road.RoadDefinition));
				}
				else
				{
					SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceInvalid);
				}

				return;
			}

			if (directlySelected)
			{
				SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceTap);
			}

			SwitchInputMode(new SelectionInputMode(newSelection));
		}

		private void SwitchInputMode([NotNull] InputMode newInputMode)
		{
			// Normal to normal is a no-op, so no change event is raised.
			if (newInputMode is NormalInputMode && CurrentInputMode is NormalInputMode)
			{
				return;
			}

			if (CurrentInputMode != null)
			{
				// Unsubscribing before Switching means anything the old mode raises while
				// finishing up does not reach OnCurrentInputModeInvalidated.
				CurrentInputMode.Invalidated -= OnCurrentInputModeInvalidated;
				CurrentInputMode.Switching(newInputMode);
			}

			CurrentInputMode = newInputMode;
			CurrentInputMode.Activated();
			// Subscribing after Activated means an invalidation raised during activation is not
			// handled. The change event comes last, so listeners see the new mode.
			CurrentInputMode.Invalidated += OnCurrentInputModeInvalidated;

			InputModeOrItsContentChanged?.Invoke();
		}

		/// <summary>
		/// A selection mode just rebuilds its selection. The auxiliary and operation-location modes
		/// drop to normal once their tile no longer has a building, and any other mode drops to
		/// normal at once.
		/// </summary>
		private void OnCurrentInputModeInvalidated()
		{
			switch (CurrentInputMode)
			{
				case SelectionInputMode sim:
				{
					var newSelection = SelectionManager.Instance.SelectFromTile(sim.selection.tile);
					sim.UpdateSelection(newSelection);
					break;
				}
				case ConstructAuxiliaryBuildingInputMode caibim:
				{
					var newSelection = SelectionManager.Instance.SelectFromTile(caibim.selection.tile);

					if (newSelection.building != null)
					{
						caibim.UpdateSelection(newSelection);
					}
					else
					{
						SwitchInputMode(new NormalInputMode());
					}

					break;
				}
				case SelectBuildingOperationLocationInputMode sbolim:
				{
					var newSelection = SelectionManager.Instance.SelectFromTile(sbolim.selection.tile);

					if (newSelection.building != null)
					{
						sbolim.UpdateSelection(newSelection);
					}
					else
					{
						SwitchInputMode(new NormalInputMode());
					}

					break;
				}
				default:
					SwitchInputMode(new NormalInputMode());
					break;
			}
		}

		/// <summary>
		/// Calls to this are removed at compile time unless DEBUG_INPUT_MODE is defined.
		/// </summary>
		[Conditional("DEBUG_INPUT_MODE")]
		private void __Log(string message)
		{
			UnityEngine.Debug.Log($"[INPUT MANAGER] [INPUT MODE] {message}", this);
		}

		#region Drag

		/// <summary>
		/// Measured in screen pixels, the units of Input.mousePosition.
		/// </summary>
		private const float DRAG_THRESHOLD = 10f;

		/// <summary>
		/// Starts as Disabled, the enum's default value, until ChangeDragMode is called.
		/// </summary>
		private DragMode _dragMode;
		private DragState _dragState;
		private Vector2 _dragStartMousePosition;
		private Vector2 _dragStartCameraPosition;

		public enum DragMode
		{
			Disabled,
			Primary,
			PrimaryReverse,
			Secondary,
			SecondaryReverse
		}

		private enum DragState
		{
			NotDragging,
			Threshold,
			Dragging
		}

		/// <summary>
		/// Disabled turns off mouse-drag camera movement; keyboard panning is unaffected.
		/// </summary>
		public void ChangeDragMode(DragMode value)
		{
			_dragMode = value;
		}

		#endregion
	}
}
