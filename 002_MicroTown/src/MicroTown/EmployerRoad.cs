/*
 * Runs the build and teardown of a road that hires workers through the world's task manager. On
 * each update the current state decides the work: every half second a construct or deconstruct
 * task is requested if none exists, and while constructing, delivery tasks are queued for missing
 * material. Task manager callbacks move each task slot from no task to queued to active and back.
 * They also keep the stocked, booked and needed material counts in step. Player actions cancel all
 * tasks, drop stocked items and switch state, and StateSwitched then rebuilds all per-state
 * bookkeeping.
 */
namespace MicroTown
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using JetBrains.Annotations;
	using QuickCoord;
	using QuickSaver;
	using UnityEngine;

	[Saveable]
	public abstract class EmployerRoad : ConnectingRoad
	{
		#region Internals

		/// <summary>
		/// Tracks the single build task; outside Constructing it is null, because StateSwitched
		/// resets it.
		/// </summary>
		[Save] private EmployerTaskSetup _constructionTask;
		/// <summary>
		/// Tracks the single teardown task; it holds a value only while Deconstructing.
		/// </summary>
		[Save] private EmployerTaskSetup _deconstructionTask;
		/// <summary>
		/// Shared countdown used by both ProcessConstruction and ProcessDeconstruction; only one of
		/// them runs, depending on state.
		/// </summary>
		[Save] private float _taskCheckTimer;
		/// <summary>
		/// Items stocked on the road, one list per entry of RoadDefinition.constructionMaterials
		/// and in the same order, so an index here is a material index everywhere.
		/// </summary>
		[Save] private List<List<Item>> _materialItems;
		/// <summary>
		/// Per material, slots promised to tasks that will bring an input item. Stocked plus booked
		/// is kept below ItemDefinition.maxStackSize when new deliveries are planned.
		/// </summary>
		[Save] private List<int> _bookedMaterialSlots;
		/// <summary>
		/// Per material, units not yet covered by a queued delivery or a stocked item. It goes down
		/// when a delivery is queued or an item is picked up from the ground. It goes back up when
		/// a delivery is cancelled or aborted.
		/// </summary>
		[Save] private List<int> _neededMaterials;
		/// <summary>
		/// Per entry of deconstructionMaterials, units still to be given back; each reclaim lowers
		/// one count by one.
		/// </summary>
		[Save] private List<int> _reclaimableMaterials;
		/// <summary>
		/// One slot per required unit of each material, so a material needing 3 units has 3 slots,
		/// each holding NoTaskSetup, QueuedTaskSetup or ActiveTaskSetup.
		/// </summary>
		[Save] private List<List<EmployerTaskSetup>> _materialDeliveryTasks;

		[Save] public ConstructionPriority ConstructionPriority { get; private set; }
		[Save] public DeconstructionPriority DeconstructionPriority { get; private set; }
		
		/// <summary>
		/// Set by StartDeconstructing and cleared by CancelDeconstructing; Deconstructed lays a new
		/// road of this definition once the old one is gone.
		/// </summary>
		[SaveExternal] public RoadDefinition UpgradeTarget { get; private set; }

		#endregion

		#region Constructors

		/// <inheritdoc />
		protected EmployerRoad([NotNull] World owner, [NotNull] RoadDefinition definition, Coord coord, State state)
			: base(owner, definition, coord, state)
		{ }

		[LoadConstructor]
		protected EmployerRoad() { }

		#endregion

		#region Overrides

		[OnLoaded]
		// ReSharper disable once UnusedMember.Local
		protected void OnLoaded() { }

		#endregion

		#region Methods

		/// <summary>
		/// Replaces this road when it comes from an older save or an older definition revision; the
		/// first matching case wins and returns.
		/// </summary>
		public void CheckForRedeployment()
		{
			// For saves below version 46, stone, brick and the obsolete wood road are brought back
			// down to a dirt road in their current state.
			if (WorldManager.Instance.CurrentSaveVersion < 46)
			{
				if (this.RoadDefinition.designation == MicroTown.RoadDefinition.Designation.StoneRoad
				 || this.RoadDefinition.designation == MicroTown.RoadDefinition.Designation.BrickRoad
				 || this.RoadDefinition.designation == MicroTown.RoadDefinition.Designation.WoodRoad_OBSOLETE)
				{
					WorldManager.Instance.UpgradeSummary.Add(this.RoadDefinition, UpgradeSummary.UpgradeReason.RoadsTooSoon);
					Redeploy(this.CurrentState, DefinitionManager.Instance.roadDefinitions.GetDefinition(MicroTown.RoadDefinition.Designation.DirtRoad));
					return;
				}
			}
			
			// Also for saves below version 46, roads still being built or torn down are laid again
			// in the same state with the same definition.
			if (WorldManager.Instance.CurrentSaveVersion < 46)
			{
				if (this.CurrentState == State.Constructing)
				{
					WorldManager.Instance.UpgradeSummary.Add(this.RoadDefinition, UpgradeSummary.UpgradeReason.ConstructionCancelable);
					Redeploy(State.Constructing);
					return;
				}
				if (this.CurrentState == State.Deconstructing)
				{
					WorldManager.Instance.UpgradeSummary.Add(this.RoadDefinition, UpgradeSummary.UpgradeReason.DeconstructionCancelable);
					Redeploy(State.Deconstructing);
					return;
				}
			}
			
			// A road whose stored revision is behind its definition's revision is laid again in
			// its current state.
			if (this.Revision < this.RoadDefinition.revision)
			{
				WorldManager.Instance.UpgradeSummary.Add(this.RoadDefinition, UpgradeSummary.UpgradeReason.NewRevision);
				Redeploy(this.CurrentState);
				return;
			}
		}

		[CanBeNull]
		private Road Redeploy(State state, [CanBeNull] RoadDefinition roadDefinition = null)
		{
			// Remove old
			this.Owner.Roads.RemoveRoad((Road)this, true);

			// Add new
			Road road = this.Owner.Roads.AddRoad(roadDefinition ?? this.RoadDefinition, this.Coord, state);

			// Progress it to the old level
			if (state == State.Constructing || state == State.Deconstructing)
			{
				if (this.BuildProgress != null)
				{
					int stage = this.BuildProgress.Stage;
					// Caps the replay at two below the new stage count and one below the old
					// stage. For example, old stage 3 with 5 stages gives min(3, 2) = 2 replayed
					// steps. Old stage 1 gives 0, so nothing is replayed.
					int stageProgress = Mathf.Min(road.BuildProgress.StageCount - 2, stage - 1);

					if (stageProgress > 0)
					{
						// The prepare step has to be triggered and finished before the build steps
						// can be replayed.
						if (road.BuildProgress.CurrentState == BuildProgress.State.WaitingForPrepareTrigger)
						{
							road.BuildProgress.ProcessPrepareTrigger();
							road.BuildProgress.AdvancePreparation(1000f);
						}
					
						// Each replayed step triggers the build and advances it by a large time
						// step. While constructing, it also lowers the needed counts virtually, so
						// the new road does not ask again for material already built in.
						for (int progress = 0; progress < stageProgress; progress++)
						{
							road.BuildProgress.ProcessBuildTrigger();
							road.BuildProgress.AdvanceBuild(1000f);
							if (road.CurrentState == State.Constructing)
								road.ConsumeInputForConstruction(true);
						}
					}
				}
			}
			
			// Make sure we're not immediately stopping work on it
			road.SuckUpCompatibleItemsFromGround();

			return road;
		}

		/// <summary>
		/// Only the states listed here are handled; any other state throws.
		/// </summary>
		public override void ManagedUpdate(float deltaTime)
		{
			base.ManagedUpdate(deltaTime);

			switch (this.CurrentState)
			{
				case State.Constructing:
					ProcessConstruction(deltaTime);
					// Delivery tasks are planned after the construction check on every frame, not
					// on the half-second timer.
					PrepareTaskMaterialDeliveryTasks();
					break;
				case State.Deconstructing:
					ProcessDeconstruction(deltaTime);
					break;
				case State.Ready:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <inheritdoc />
		public override void Destroy(bool redeploying)
		{
			base.Destroy(redeploying);

			// Stocked items are released after the base teardown so they stay in the world as
			// ground items.
			LeaveAllItemsOnGround();
		}

		/// <summary>
		/// Plans at most one new delivery task per material on each call, and only while stock plus
		/// booked is below the stack limit and units are still needed.
		/// </summary>
		private void PrepareTaskMaterialDeliveryTasks()
		{
			if (this.RoadDefinition.constructionCost == 0)
				return;
			
			for (int item = 0; item < _materialDeliveryTasks.Count; item++)
			{
				for (int stack = 0; stack < _materialDeliveryTasks[item].Count; stack++)
				{
					bool create = false;

					// The condition is checked again for each slot, so the count dropped by a
					// newly queued task takes effect at once.
					if ((_materialItems[item].Count + _bookedMaterialSlots[item]) < ItemDefinition.maxStackSize
					 && _neededMaterials[item] > 0)
					{
						// The first empty slot gets a new task, and a queued slot stops the scan
						// for this material. Active slots are passed over, so the next delivery
						// waits until the queued one is accepted. With slots [Active, None, None]
						// and 2 needed, slot 1 is queued and needed falls to 1; on the next frame
						// that queued slot halts the scan.
						switch (_materialDeliveryTasks[item][stack])
						{
							case NoTaskSetup _:
							{
								ItemDefinition itemDefinition = this.RoadDefinition.constructionMaterials[item].Item1;
								Task task = new PlanToDeliverConstructionItemToRoadTask((Road)this, itemDefinition);
								_materialDeliveryTasks[item][stack] = new QueuedTaskSetup(task);
								
								// The request uses the mapped ConstructionPriority, so later
								// priority changes by the player reach these tasks through
								// UpdateAllTaskPriority.
								Owner.TaskManager.RequestTask((Road)this, task, EmployerBuilding.ConstructionPriorityToTaskPriority(this.ConstructionPriority));
								
								BookItemStacksAsNeededForTask(task);
								
								_neededMaterials[item]--;
								create = true;
								break;
							}
							case QueuedTaskSetup _:
								create = true;
								break;
							case ActiveTaskSetup _:
								break;
							default:
								break;
						}
					}

					if (create)
						break;
				}
			}
		}

		/// <summary>
		///     Updates the amount of booked slots in materials based on input and output of task.
		/// </summary>
		private void BookItemStacksAsNeededForTask([NotNull] Task task)
		{
			// Only tasks that report producing an input item book a slot, and only while
			// constructing. The slot is the stack that matches the produced item.
			if (task is ITaskWithPotentialInput taskWithPotentialInput && taskWithPotentialInput.ProducesInputItem)
			{
				// Check if new delivery uses materials to make an outgoing product
				switch (CurrentState)
				{
					case State.Constructing:
					{
						int constructionStack = GetMaterialItemStackIndex(taskWithPotentialInput.ProducedInputItem);
						_bookedMaterialSlots[constructionStack]++;
						break;
					}
					case State.Deconstructing:
						break;
					case State.Ready:
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Mirror of BookItemStacksAsNeededForTask; it frees the slot that booking took, under the
		/// same conditions.
		/// </summary>
		private void UnbookItemStacksAsNeededForTask([NotNull] Task task)
		{
			if (task is ITaskWithPotentialInput taskWithPotentialInput && taskWithPotentialInput.ProducesInputItem)
			{
				// Check if new delivery uses materials to make an outgoing product
				switch (CurrentState)
				{
					case State.Constructing:
					{
						int constructionStack = GetMaterialItemStackIndex(taskWithPotentialInput.ProducedInputItem);
						_bookedMaterialSlots[constructionStack]--;
						break;
					}
					case State.Deconstructing:
						break;
					case State.Ready:
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		#endregion

		#region Task forwarding

		/// <summary>
		///     NOTE: Upgrading a road may cause a new task to be created due to the potential need of switching from reclaiming to delivering construction materials.
		/// </summary>
		public void TaskAccepted([NotNull] Unit unit, [NotNull] Task originalTask, [CanBeNull] Task actualTask)
		{
			// Turns the queued slot that holds originalTask into an active one. The build task is
			// checked first, then each delivery slot.
			switch (this.CurrentState)
			{
				case State.Constructing:
					if (_constructionTask is QueuedTaskSetup queuedTaskSetup1 && queuedTaskSetup1.Task == originalTask)
					{
						_constructionTask = new ActiveTaskSetup(originalTask, unit);
						return;
					}

					// A road with no construction cost has no delivery slots, so there is nothing
					// else to match.
					if (this.RoadDefinition.constructionCost == 0)
						goto case State.Ready;
					
					for (int item = 0; item < _materialDeliveryTasks.Count; item++)
					{
						for (int stack = 0; stack < _materialDeliveryTasks[item].Count; stack++)
						{
							if (_materialDeliveryTasks[item][stack] is QueuedTaskSetup queuedTaskSetup2 && queuedTaskSetup2.Task == originalTask)
							{
								// Delivery slots keep actualTask, not originalTask, so
								// TaskFinished and TaskAborted later match on the task the unit
								// really runs.
								_materialDeliveryTasks[item][stack] = new ActiveTaskSetup(actualTask, unit);
								return;
							}
						}
					}
					break;
				case State.Deconstructing:
					if (_deconstructionTask is QueuedTaskSetup queuedTaskSetup3 && queuedTaskSetup3.Task == originalTask)
					{
						_deconstructionTask = new ActiveTaskSetup(originalTask, unit);
						return;
					}

					break;
				case State.Ready:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Clears the active slot for a completed task. Needed counts stay as they are, because the
		/// delivered item covers the unit.
		/// </summary>
		public void TaskFinished(Task task)
		{
			// While the road is being destroyed, callbacks are ignored; its bookkeeping no longer
			// matters.
			if (this.CurrentState == State.Destroying)
				return;

			switch (this.CurrentState)
			{
				case State.Constructing:
					if (_constructionTask is ActiveTaskSetup activeTaskSetup1 && activeTaskSetup1.Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);

						_constructionTask = new NoTaskSetup();
						break;
					}

					if (this.RoadDefinition.constructionCost == 0)
						goto case State.Ready;

					for (int item = 0; item < _materialDeliveryTasks.Count; item++)
					{
						for (int stack = 0; stack < _materialDeliveryTasks[item].Count; stack++)
						{
							if (_materialDeliveryTasks[item][stack] is ActiveTaskSetup activeTaskSetup2 && activeTaskSetup2.Task == task)
							{
								UnbookItemStacksAsNeededForTask(task);
								
								_materialDeliveryTasks[item][stack] = new NoTaskSetup();
								return;
							}
						}
					}
					break;
				case State.Deconstructing:
					if (_deconstructionTask is ActiveTaskSetup activeTaskSetup3 && activeTaskSetup3.Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						
						_deconstructionTask = new NoTaskSetup();
					}

					break;
				case State.Ready:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Like TaskFinished, but the unit was not delivered, so an aborted delivery adds its unit
		/// back to the needed count for replanning.
		/// </summary>
		public void TaskAborted(Task task)
		{
			if (this.CurrentState == State.Destroying)
				return;

			switch (this.CurrentState)
			{
				case State.Constructing:
					if (_constructionTask is ActiveTaskSetup activeTaskSetup1 && activeTaskSetup1.Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						
						_constructionTask = new NoTaskSetup();
						break;
					}

					if (this.RoadDefinition.constructionCost == 0)
						goto case State.Ready;

					for (int item = 0; item < _materialDeliveryTasks.Count; item++)
					{
						for (int stack = 0; stack < _materialDeliveryTasks[item].Count; stack++)
						{
							if (_materialDeliveryTasks[item][stack] is ActiveTaskSetup activeTaskSetup2 && activeTaskSetup2.Task == task)
							{
								UnbookItemStacksAsNeededForTask(task);
								
								_materialDeliveryTasks[item][stack] = new NoTaskSetup();
								_neededMaterials[item]++;
								return;
							}
						}
					}
					break;
				case State.Deconstructing:
					if (_deconstructionTask is ActiveTaskSetup activeTaskSetup3 && activeTaskSetup3.Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						
						_deconstructionTask = new NoTaskSetup();
					}

					break;
				case State.Ready:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Handles tasks dropped while still queued. It matches QueuedTaskSetup slots, where
		/// TaskFinished and TaskAborted match active ones.
		/// </summary>
		public void TaskCancelled(Task task)
		{
			if (this.CurrentState == State.Destroying)
				return;

			switch (this.CurrentState)
			{
				case State.Constructing:
					if (_constructionTask is QueuedTaskSetup queuedTaskSetup1 && queuedTaskSetup1.Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						
						_constructionTask = new NoTaskSetup();
						break;
					}

					if (this.RoadDefinition.constructionCost == 0)
						goto case State.Ready;

					for (int item = 0; item < _materialDeliveryTasks.Count; item++)
					{
						for (int stack = 0; stack < _materialDeliveryTasks[item].Count; stack++)
						{
							if (_materialDeliveryTasks[item][stack] is QueuedTaskSetup queuedTaskSetup2 && queuedTaskSetup2.Task == task)
							{
								UnbookItemStacksAsNeededForTask(task);
								
								_materialDeliveryTasks[item][stack] = new NoTaskSetup();
								// Cancelling a queued delivery or aborting an active one gives the
								// material back to the needed count. Finishing leaves it as it is.
								_neededMaterials[item]++;
								return;
							}
						}
					}
					break;
				case State.Deconstructing:
					if (_deconstructionTask is QueuedTaskSetup queuedTaskSetup3 && queuedTaskSetup3.Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						
						_deconstructionTask = new NoTaskSetup();
					}

					break;
				case State.Ready:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public Coord GetTaskLocation()
			=> this.Coord;

		#endregion

		#region Construction

		public void Constructed()
			=> SwitchState(State.Ready);

		#endregion

		#region Deconstruction

		/// <summary>
		/// Removes the torn-down road, then, if an upgrade was requested, lays the target
		/// definition at the same coord in Constructing. The target is read first so it is still at
		/// hand after removal.
		/// </summary>
		public void Deconstructed()
		{
			RoadDefinition upgradeTarget = this.UpgradeTarget;
			
			this.Owner.Roads.RemoveRoad((Road)this, false);
			
			if (upgradeTarget != null)
				this.Owner.Roads.AddRoad(upgradeTarget, this.Coord, State.Constructing);
		}

		#endregion

		#region Player interaction

		/// <summary>
		/// Tasks are cancelled and items dropped before the state switch: AbortAndCancelAllTasks
		/// picks the task field by the current state, and StateSwitched clears the stock lists.
		/// </summary>
		public void CancelConstructing()
		{
			AbortAndCancelAllTasks();
			this.Owner.TaskManager.RoadBeingAltered((Road)this, null);
			LeaveAllItemsOnGround();

			// If the build can be undone at once the road simply disappears. If not, it turns into
			// a teardown that starts from the matching progress.
			ConstructionBuildProgress constructionBuildProgress = (ConstructionBuildProgress) this.BuildProgress;

			// Immediate removal
			if (constructionBuildProgress.CanCancelImmediately())
			{
				this.Owner.Roads.RemoveRoad((Road)this, false);
				return;
			}

			// Start deconstruction
			SwitchState(State.Deconstructing);

			// Hack a special transition between the two progresses
			((DeconstructionBuildProgress) this.BuildProgress).ProgressFromSwapped(constructionBuildProgress);
			// Lowers the reclaimable counts once per swapped stage, virtually, so no items appear
			// for work that never happened.
			for (int progress = 0; progress < this.BuildProgress.Stage; progress++)
				ReclaimInputForDeconstruction(true);

			InvokeSomethingChanged();
		}

		/// <summary>
		/// The upgrade target is set after SwitchState; Deconstructed reads it when the teardown
		/// completes.
		/// </summary>
		public void StartDeconstructing(RoadDefinition upgradeTarget)
		{
			AbortAndCancelAllTasks();
			this.Owner.TaskManager.RoadBeingAltered((Road)this, null);
			LeaveAllItemsOnGround();
			
			SwitchState(State.Deconstructing);
			this.UpgradeTarget = upgradeTarget;
		}

		/// <summary>
		/// Either returns the road straight to Ready or turns the teardown back into a build from
		/// the matching progress; the upgrade target is cleared in both cases.
		/// </summary>
		public void CancelDeconstructing()
		{
			AbortAndCancelAllTasks();
			this.Owner.TaskManager.RoadBeingAltered((Road)this, null);

			DeconstructionBuildProgress deconstructionBuildProgress = (DeconstructionBuildProgress) this.BuildProgress;

			if (deconstructionBuildProgress.CanCancelImmediately())
			{
				SwitchState(State.Ready);
			}
			else
			{
				// Start construction
				SwitchState(State.Constructing);

				// Hack a special transition between the two progresses
				((ConstructionBuildProgress) this.BuildProgress).ProgressFromSwapped(deconstructionBuildProgress);
				// Lowers the needed counts once per swapped stage, so the resumed build asks only
				// for the material still missing.
				for (int progress = 0; progress < this.BuildProgress.Stage; progress++)
					ConsumeInputForConstruction(true);
				
				// Pulls in matching ground items, such as those reclaimed by the teardown, so they
				// count toward the build.
				SuckUpCompatibleItemsFromGround();

				InvokeSomethingChanged();
			}

			this.UpgradeTarget = null;
		}

		/// <returns>Definition - Required - In Stock - Booked - Needed</returns>
		[Pure]
		public List<(ItemDefinition, int, int, int, int)> GetNeededConstructionMaterials()
		{
			var result = new List<(ItemDefinition, int, int, int, int)>(this.RoadDefinition.constructionMaterials.Count);
			for (int item = 0; item < this.RoadDefinition.constructionMaterials.Count; item++)
				result.Add((this.RoadDefinition.constructionMaterials[item].Item1, this.RoadDefinition.constructionMaterials[item].Item2, _materialItems[item].Count, _bookedMaterialSlots[item], _neededMaterials[item]));
			return result;
		}
		
		/// <returns>Definition - Required - Reclaimable</returns>
		[Pure]
		public List<(ItemDefinition, int, int)> GetReclaimableConstructionMaterials()
		{
			// Entries follow deconstructionMaterials and _reclaimableMaterials, and the counts are
			// only filled while deconstructing.
			var result = new List<(ItemDefinition, int, int)>(this.RoadDefinition.constructionMaterials.Count);
			for (int item = 0; item < this.RoadDefinition.deconstructionMaterials.Count; item++)
				result.Add((this.RoadDefinition.deconstructionMaterials[item].Item1, this.RoadDefinition.deconstructionMaterials[item].Item2, _reclaimableMaterials[item]));
			return result;
		}

		/// <summary>
		/// A real call takes the last item from a random non-empty stack, unstocks it and removes
		/// it from the world as consumed. A virtual call only lowers a random still-needed count.
		/// </summary>
		public void ConsumeInputForConstruction(bool virtualConsumption)
		{
			if (this.RoadDefinition.constructionCost == 0)
				return;

			if (!virtualConsumption)
			{
				// Pick a random between available
				List<Item> itemStack = _materialItems.Where(i => i.Count > 0).GetRandom();

				// Remove item
				Item material = itemStack[itemStack.Count - 1];
				RetrieveMaterialItem(material);
				material.LeftOnGround();
				this.Owner.Items.RemoveItem(material, Items.RemovalReason.Consumed);
			}
			else
			{
				// Pick a random between still needed
				var neededIndices = new List<int>(_neededMaterials.Count);
				for (int index = 0; index < _neededMaterials.Count; index++)
					if (_neededMaterials[index] > 0)
						neededIndices.Add(index);

				int picked = neededIndices.GetRandom();
				_neededMaterials[picked]--;
			}
		}

		/// <summary>
		/// Picks a random material with units left. A real reclaim spawns that item at the road's
		/// coord, but a virtual one does not; both lower the count.
		/// </summary>
		public void ReclaimInputForDeconstruction(bool virtualReclamation)
		{
			if (this.RoadDefinition.constructionCost == 0)
				return;
			
			// Pick a random between available
			int index = _reclaimableMaterials.GetRandomIndex(i => i > 0);

			if (!virtualReclamation)
			{
				ItemDefinition itemDefinition = this.RoadDefinition.deconstructionMaterials[index].Item1;

				this.Owner.Items.AddItem(itemDefinition, Coord.HexShiftVisual(GetConstructionItemPositionOffset(itemDefinition)));
			}

			_reclaimableMaterials[index]--;
		}

		/// <summary>
		/// Applies the new priority to whatever tasks the current state holds.
		/// </summary>
		public void SetConstructionPriority(ConstructionPriority newPriority)
		{
			this.ConstructionPriority = newPriority;
			UpdateAllTaskPriority();
		}

		public void SetDeconstructionPriority(DeconstructionPriority newPriority)
		{
			this.DeconstructionPriority = newPriority;
			UpdateAllTaskPriority();
		}

		#endregion
		
		#region Materials
		
		/// <summary>
		///     Adds to a materials stack and changes booked if task was active.
		/// </summary>
		public void StockMaterialItem([NotNull] Item item)
		{
			// Stocking only happens while constructing. In other states the item is not added to
			// any stack.
			switch (this.CurrentState)
			{
				case State.Constructing:
				{
					int stack = GetMaterialItemStackIndex(item.ItemDefinition);
					_materialItems[stack].Add(item);
					
					// After adding, every item in the stack is told its stack index, the stack
					// size and its own position, so each can place itself.
					for (int i = 0; i < _materialItems[stack].Count; i++)
						_materialItems[stack][i].StockedSiblingsChanged(stack, _materialItems[stack].Count, i);
					
					InvokeSomethingChanged();
					break;
				}
				case State.Deconstructing:
					break;
				case State.Ready:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Works in any state; the stack is found from the item's definition, and the remaining
		/// siblings are told their new positions.
		/// </summary>
		public void RetrieveMaterialItem([NotNull] Item item)
		{
			int stack = GetMaterialItemStackIndex(item.ItemDefinition);
			_materialItems[stack].Remove(item);
			
			for (int i = 0; i < _materialItems[stack].Count; i++)
				_materialItems[stack][i].StockedSiblingsChanged(stack, _materialItems[stack].Count, i);
			
			InvokeSomethingChanged();
		}

		/// <summary>
		/// A road with no construction cost never waits for material, so it reports true.
		/// </summary>
		public bool HasAnyMaterialForConstruction()
		{
			if (this.RoadDefinition.constructionCost == 0)
				return true;
			
			return _materialItems.Any(i => i.Count > 0);
		}
		
		#endregion	
		
		#region Helpers methods
		
		/// <summary>
		/// Maps a definition to its index in constructionMaterials and falls back to 0 when none
		/// matches.
		/// </summary>
		private int GetMaterialItemStackIndex([NotNull] ItemDefinition itemDefinition)
		{
			List<(ItemDefinition, int)> materials = this.RoadDefinition.constructionMaterials;
			for (int item = 0; item < materials.Count; item++)
				if (materials[item].Item1 == itemDefinition)
					return item;
			return 0;
		}

		/// <summary>
		/// Re-prioritises the build and delivery tasks while constructing, or the teardown task
		/// while deconstructing; Ready has no tasks.
		/// </summary>
		private void UpdateAllTaskPriority()
		{
			switch (this.CurrentState)
			{
				case State.Constructing:
					TaskPriority constructionTaskPriority = EmployerBuilding.ConstructionPriorityToTaskPriority(this.ConstructionPriority);

					UpdateTaskPriority(_constructionTask, constructionTaskPriority);

					if (this.RoadDefinition.constructionCost != 0)
					{
						for (int item = 0; item < this.RoadDefinition.constructionMaterials.Count; item++)
						{
							for (int stack = 0; stack < _materialDeliveryTasks[item].Count; stack++)
							{
								UpdateTaskPriority(_materialDeliveryTasks[item][stack], constructionTaskPriority);
							}
						}
					}

					break;
				case State.Ready:
					break;
				case State.Deconstructing:
					TaskPriority deconstructionTaskPriority = EmployerBuilding.DeconstructionPriorityToTaskPriority(this.DeconstructionPriority);

					UpdateTaskPriority(_deconstructionTask, deconstructionTaskPriority);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Empty slots are skipped; queued and active tasks are both changed through the task
		/// manager. A null slot throws.
		/// </summary>
		private void UpdateTaskPriority(EmployerTaskSetup taskSetup, TaskPriority taskPriority)
		{
			switch (taskSetup)
			{
				case null:
					throw new ArgumentOutOfRangeException(nameof(taskSetup));
				case NoTaskSetup _:
					break;
				case QueuedTaskSetup queuedTaskSetup:
					this.Owner.TaskManager.ChangeTaskPriority(queuedTaskSetup.Task, taskPriority);
					break;
				case ActiveTaskSetup activeTaskSetup:
					this.Owner.TaskManager.ChangeTaskPriority(activeTaskSetup.Task, taskPriority);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(taskSetup));
			}
		}

		/// <summary>
		/// Takes loose items on this tile that the build still needs and stocks them directly, so
		/// deliveries already underway do not keep the build waiting.
		/// </summary>
		private void SuckUpCompatibleItemsFromGround()
		{
			// Check if there are any items lying around
			IEnumerable<Item> items = this.Owner.Items.GetAllAt(this.TileCoord);
			if (items == null)
				return;
			var itemsOnGround = items.Where(i => i.CurrentState == Item.State.OnGround).ToList();
			
			switch (this.CurrentState)
			{
				case State.Constructing:
					if (this.RoadDefinition.constructionCost == 0)
						goto case State.Ready;

					foreach (Item item in itemsOnGround)
					{
						(ItemDefinition, int) material = this.RoadDefinition.constructionMaterials.FirstOrDefault(ii => ii.Item1 == item.ItemDefinition);
						if (material.Item1 == null)
							continue;
						
						// Check if we actually need that material
						int stack = GetMaterialItemStackIndex(material.Item1);
						// Skips a material whose stack is full or whose units are all covered.
						if (_materialItems[stack].Count + _bookedMaterialSlots[stack] >= ItemDefinition.maxStackSize ||
						    _neededMaterials[stack] == 0)
							continue;

						Unit reserver = this.Owner.ItemReservationManager.GetReserver(item);
						// An item reserved by a unit is only taken if that unit agrees to give it
						// up.
						if (reserver != null && !reserver.RelinquishItem())
							continue;

						// Stop delivery & use material
						item.StockedToRoadAsMaterial((Road)this, this.Coord.HexShiftVisual(GetConstructionItemPositionOffset(item.ItemDefinition)));
						StockMaterialItem(item);
						// Needed drops just as it would for a queued delivery, so no extra task is
						// planned for this unit.
						_neededMaterials[stack]--;
					}
					break;
				case State.Ready:
					break;
				case State.Deconstructing:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Aborts an active task or cancels a queued one for the current state; the field chosen
		/// depends on CurrentState, so this must run before any state switch.
		/// </summary>
		private void AbortAndCancelAllTasks()
		{
			// Trash all task
			if (this.CurrentState == State.Constructing)
				switch (_constructionTask)
				{
					case ActiveTaskSetup activeTask:
						// Resource: Resource reservation will be removed when job cleans up assignment
						this.Owner.TaskManager.AbortActiveTask(activeTask.Task);
						break;
					case QueuedTaskSetup queuedTask:
						this.Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
						break;
					case NoTaskSetup _:
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(_constructionTask));
				}

			if (this.CurrentState == State.Deconstructing)
				switch (_deconstructionTask)
				{
					case ActiveTaskSetup activeTask:
						this.Owner.TaskManager.AbortActiveTask(activeTask.Task);
						break;
					case QueuedTaskSetup queuedTask:
						this.Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
						break;
					case NoTaskSetup _:
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(_constructionTask));
				}
		}

		/// <summary>
		/// Rebuilds every per-state list on each state change. The stock, booking and delivery
		/// lists are created once and then cleared, while the other fields are set to null and
		/// recreated only for the state that uses them.
		/// </summary>
		protected override void StateSwitched()
		{
			base.StateSwitched();

			if (_materialItems == null)
			{
				_materialItems = new List<List<Item>>();
				_bookedMaterialSlots = new List<int>();
				_materialDeliveryTasks = new List<List<EmployerTaskSetup>>();
			}
			_materialItems.Clear();
			_bookedMaterialSlots.Clear();
			_neededMaterials = null;
			_reclaimableMaterials = null;
			_constructionTask = null;
			_deconstructionTask = null;
			_materialDeliveryTasks.Clear();

			switch (this.CurrentState)
			{
				case State.Constructing:
					_neededMaterials = new List<int>();
					
					if (this.RoadDefinition.constructionCost != 0)
					{
						for (int item = 0; item < this.RoadDefinition.constructionMaterials.Count; item++)
						{
							if (this.RoadDefinition.constructionCost != 0)
							{
								// Each material gets an empty stack, one NoTaskSetup slot per
								// required unit, no bookings, and a needed count equal to the
								// requirement. For example, 4 required units give 4 slots and 4
								// needed.
								_materialItems.Add(new List<Item>(this.RoadDefinition.constructionMaterials[item].Item2));
								_materialDeliveryTasks.Add(new List<EmployerTaskSetup>());
								for (int i = 0; i < this.RoadDefinition.constructionMaterials[item].Item2; i++)
									_materialDeliveryTasks[item].Add(new NoTaskSetup());
								_bookedMaterialSlots.Add(0);
								_neededMaterials.Add(this.RoadDefinition.constructionMaterials[item].Item2);
							}
						}
					}
					
					_constructionTask = new NoTaskSetup();
					this.ConstructionPriority = ConstructionPriority.Normal;
					this.DeconstructionPriority = DeconstructionPriority.None;
					break;
				case State.Deconstructing:
					_deconstructionTask = new NoTaskSetup();

					if (this.RoadDefinition.constructionCost != 0)
					{
						// Reclaimable counts start at the full amounts from
						// deconstructionMaterials.
						_reclaimableMaterials = new List<int>();
						for (int item = 0; item < this.RoadDefinition.deconstructionMaterials.Count; item++)
							_reclaimableMaterials.Add(this.RoadDefinition.deconstructionMaterials[item].Item2);
					}
					
					this.DeconstructionPriority = DeconstructionPriority.Normal;
					this.ConstructionPriority = ConstructionPriority.None;
					break;
				case State.Ready:
					this.ConstructionPriority = ConstructionPriority.None;
					this.DeconstructionPriority = DeconstructionPriority.None;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Runs the check once per half second; adding 0.5 keeps any overshoot, so a timer of 0.1
		/// with a delta of 0.3 ends at -0.2 + 0.5 = 0.3.
		/// </summary>
		private void ProcessConstruction(float deltaTime)
		{
			_taskCheckTimer -= deltaTime;
			if (_taskCheckTimer > 0)
				return;
			_taskCheckTimer += 0.5f;
			
			switch (_constructionTask)
			{
				case NoTaskSetup _:
					// Create task
					Task task = new ConstructRoadTask((Road)this, DefinitionManager.Instance.globalValues.roadConstructionDuration);
					_constructionTask = new QueuedTaskSetup(task);
					// A new build task is requested at Normal priority, whatever
					// ConstructionPriority is.
					this.Owner.TaskManager.RequestTask((Road)this, task, TaskPriority.Normal);
					break;
				case QueuedTaskSetup _:
					break;
				case ActiveTaskSetup _:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(_constructionTask));
			}
		}

		/// <summary>
		/// Same half-second throttle as ProcessConstruction, for the teardown task.
		/// </summary>
		private void ProcessDeconstruction(float deltaTime)
		{
			_taskCheckTimer -= deltaTime;
			if (_taskCheckTimer > 0)
				return;
			_taskCheckTimer += 0.5f;
			
			switch (_deconstructionTask)
			{
				case NoTaskSetup _:
					// Create task
					Task task = new DeconstructRoadTask((Road)this, DefinitionManager.Instance.globalValues.roadDeconstructionDuration);
					_deconstructionTask = new QueuedTaskSetup(task);
					this.Owner.TaskManager.RequestTask((Road)this, task, TaskPriority.Normal);
					break;
				case QueuedTaskSetup _:
					break;
				case ActiveTaskSetup _:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(_deconstructionTask));
			}
		}

		/// <summary>
		/// Releases each stocked item to the ground and empties its stack; the lists themselves
		/// stay allocated.
		/// </summary>
		private void LeaveAllItemsOnGround()
		{
			if (this.RoadDefinition.constructionCost != 0 && _materialItems != null)
			{
				for (int type = 0; type < _materialItems.Count; type++)
				{
					for (int stack = 0; stack < _materialItems[type].Count; stack++)
					{
						_materialItems[type][stack].LeftOnGround();
					}

					_materialItems[type].Clear();
				}
			}
		}

		[Pure]
		public Coord GetConstructionItemPositionOffset([NotNull] ItemDefinition itemDefinition)
		{
			// Every material sits at the road's own coord with no offset.
			return new Coord(0f, 0f);
		}

		#endregion
		
		/// <summary>
		/// Public entry that relays the road in its current state with its current definition.
		/// </summary>
		public void __Redeploy()
		{
			Redeploy(this.CurrentState);
		}
	}
}
