/*
 * Runs a building that employs workers through three states: construction, where material
 * deliveries and a build task are requested; deconstruction, where a teardown task is requested
 * and materials are reclaimed; and ready, where the definition's step graph drives the work. Each
 * frame ManagedUpdate advances the current state. Every request is tracked in an EmployerTaskSetup
 * entry that moves from NoTaskSetup to QueuedTaskSetup when requested, to ActiveTaskSetup when a
 * unit accepts it, and back to NoTaskSetup through TaskFinished, TaskAborted or TaskCancelled.
 * Stock lists count held items plus booked slots for pending work, so booking on request and
 * unbooking on completion must stay paired. StateSwitched rebuilds all these collections on every
 * state change, and CheckForRedeployment checks loaded buildings and either rebuilds them in place
 * or corrects small inconsistencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
	/// <summary>
	/// Base for buildings with worker slots. It holds the slot, task, stock and step state used by
	/// the methods below, and it serves as an IAnimatorSetupProvider whose QuickAnimator is built
	/// from the definition's animation setup.
	/// </summary>
	[Saveable]
	public abstract class EmployerBuilding : HappinessProviderBuilding, IAnimatorSetupProvider
	{
		/// <summary>
		/// Single build task entry. It is null outside Constructing, because StateSwitched nulls it
		/// and only assigns a NoTaskSetup on entering Constructing.
		/// </summary>
		[Save] private EmployerTaskSetup _constructionTask;
		/// <summary>
		/// Single teardown task entry, likewise null unless the state is Deconstructing.
		/// </summary>
		[Save] private EmployerTaskSetup _deconstructionTask;
		/// <summary>
		/// One entry per worker slot, indexed like _slots and _slotWorkers. An entry holds either
		/// the current step's desired task or an OccupyTask that brings a unit to the slot.
		/// </summary>
		[Save] private EmployerTaskSetup[] _operationTasks;
		/// <summary>
		/// The outer index matches an input stack, or a construction-material stack while
		/// Constructing. The inner entries are parallel delivery requests for that stack; with
		/// normal input in Ready each stack gets maxStackSize entries, one per possible item.
		/// </summary>
		[Save] private List<List<EmployerTaskSetup>> _deliveryTasks;
		/// <summary>
		/// Null unless the state is Ready and the definition wants tools or clothing.
		/// </summary>
		[Save] private EmployerTaskSetup _supplyDeliveryTask;

		/// <summary>
		/// Stocked items per stack. While Constructing the index follows constructionMaterials, in
		/// Ready it follows inputItems, and a storage building keeps all stored items in stack 0.
		/// </summary>
		[Save] private List<List<Item>> _inputItems;
		/// <summary>
		/// Items promised to each input stack by queued or active tasks but not yet stocked.
		/// Capacity checks add this to the stocked count, so a stack with 3 items and 2 booked
		/// counts as 5.
		/// </summary>
		[Save] private List<int> _bookedInputSlots;
		/// <summary>
		/// Construction units per material still to be requested. It starts at the required count
		/// and drops when a delivery is requested, an item is picked up from the ground or
		/// consumption is replayed; it is null outside Constructing.
		/// </summary>
		[Save] private List<int> _neededMaterials;
		/// <summary>
		/// Units per deconstruction material still to be reclaimed; null outside Deconstructing.
		/// </summary>
		[Save] private List<int> _reclaimableMaterials;

		[Save, Obsolete] private List<Item> _outputItems;
		/// <summary>
		/// Produced items waiting for pickup, one list per entry of the definition's outputItems.
		/// </summary>
		[Save] private List<List<Item>> _outputItemStacks;
		[Save, Obsolete] private int _bookedOutputSlots;
		/// <summary>
		/// Output slots promised to pending tasks, mirroring _outputItemStacks the way
		/// _bookedInputSlots mirrors _inputItems.
		/// </summary>
		[Save] private List<int> _bookedOutputStackSlots;

		/// <summary>
		/// Timing of an AutomatedTimed step: each of the step's progressions lasts
		/// _stepTimeDuration, _stepTimeLeft counts down inside the current progression, and
		/// _stepProgression counts finished progressions, with -1 marking a step that is not
		/// automated.
		/// </summary>
		[Save] private float _stepTimeDuration;
		[Save] private float _stepTimeLeft;
		[Save] private int _stepProgression;
	
		/// <summary>
		/// Sized once to the definition's numberOfSlots; _slotEnabled and _slotWorkers share its
		/// indexing, and a loaded building keeps its saved length.
		/// </summary>
		[Save] private BuildingSlot[] _slots;
		[Save] private bool[] _slotEnabled;
		[Save] private Unit[] _slotWorkers;

		/// <summary>
		/// Countdown shared by construction, deconstruction, step entry and requested-step
		/// processing, so their task searches run about every half second instead of every frame.
		/// SwitchStep sets it to zero so the next frame searches at once.
		/// </summary>
		[Save] private float _taskCheckTimer;
		/// <summary>
		/// Operated as it was at the end of the previous frame, compared in ManagedUpdate to notice
		/// operation starting or stopping.
		/// </summary>
		[Save] private bool _lastOperated;

		/// <summary>
		/// Reused buffer of steps already visited by CheckValidPendingProductionItem; it lets the
		/// walk stop on a looping chain and avoids allocating on each call.
		/// </summary>
		private List<BuildingDefinition.Step> _checkValidPendingProductionItem_stepsCovered = new List<BuildingDefinition.Step>();

		/// <summary>
		/// Current step in the definition's step graph; None while the building waits to start a
		/// new cycle.
		/// </summary>
		[Save] public BuildingDefinition.Step Step { get; private set; }
		[SaveExternal] public ItemDefinition StorableItem { get; private set; }
		[SaveExternal] public ItemDefinition ProductionItem { get; private set; }
		/// <summary>
		/// Production item captured by a RecordPendingProduction step; output entries selected
		/// SameAsPendingProduction resolve to this item.
		/// </summary>
		[SaveExternal] public ItemDefinition PendingProductionItem { get; private set; }
		[Save] public int ItemsConsumed { get; private set; }
		[Save] public int ItemsProduced { get; private set; }
		[Save] public int UnitsSpawned { get; private set; }

		[Save] public QuickAnimator QuickAnimator { get; private set; }
		/// <summary>
		/// Set by BeingOperated and cleared at the end of ManagedUpdate, so it is true only during
		/// frames in which a worker operated the building.
		/// </summary>
		[Save] public bool Operated { get; private set; }
		/// <summary>
		/// Tile offset added to the building's tile to centre the search area for chopping, placing
		/// props and foraging.
		/// </summary>
		[Save] public QuickCoord.TileCoord OperationOffset { get; private set; }

		/// <summary>
		/// True only once a unit has accepted the supply delivery; a request still waiting in the
		/// queue does not count.
		/// </summary>
		public bool ToolBeingDelivered => _supplyDeliveryTask is ActiveTaskSetup;

		/// <summary>
		/// Designations of production items whose auxiliary buildings this employer will not work.
		/// It is null unless the definition allows toggling individual auxiliaries.
		/// </summary>
		[Save] public List<ItemDefinition.Designation> DisabledProduction { get; private set; }

		/// <summary>
		/// Supply units left. Each delivery adds 1, tools drain while work is done and clothing
		/// drains with time, and a new delivery is requested only once it is zero or below.
		/// </summary>
		[Save] public float SupplyAmount { get; private set; }
		[Save] public bool SupplyItemDeliveryEnabled { get; private set; }
		[Save] public ConstructionPriority ConstructionPriority { get; private set; }
		[Save] public DeconstructionPriority DeconstructionPriority { get; private set; }

		[Save] public int EmbededAmount { get; private set; }

		public AnimationSetup AnimationSetup => BuildingDefinition.animationSetup;

		public event Action EffectBurstTriggered;

		public EmployerTaskSetup ConstructionTask => _constructionTask;
		public EmployerTaskSetup DeconstructionTask => _deconstructionTask;
		public EmployerTaskSetup[] OperationTasks => _operationTasks;
		public List<List<EmployerTaskSetup>> DeliveryTasks => _deliveryTasks;
		public EmployerTaskSetup SupplyDeliveryTask => _supplyDeliveryTask;

		/// <summary>
		/// Sets up the per-slot arrays with only the first slot enabled, selects the first
		/// multiple-producible item whose requirements the owner meets, and starts the animator in
		/// Idling. Stock lists and delivery entries are not made here; StateSwitched creates them.
		/// </summary>
		protected EmployerBuilding(World owner, BuildingDefinition definition, QuickCoord.Coord coord, State state) : base(owner, definition, coord, state)
		{
			_operationTasks = new EmployerTaskSetup[BuildingDefinition.numberOfSlots];
			for (var i = 0; i < _operationTasks.Length; i++) _operationTasks[i] = new NoTaskSetup();
			_slots = new BuildingSlot[BuildingDefinition.numberOfSlots];
			for (var i = 0; i < _slots.Length; i++) _slots[i] = new BuildingSlot((Building)this, i);
			_slotWorkers = new Unit[_slots.Length];
			_slotEnabled = new bool[_slots.Length];
			// A new building works with one slot; the others start disabled until EnableSlot is
			// called.
			if (_slots.Length > 0) _slotEnabled[0] = true;
			if (BuildingDefinition.canToggleIndividualAuxiliaries)
				DisabledProduction = new List<ItemDefinition.Designation>();
			if (BuildingDefinition.wantedSupplies != BuildingDefinition.SuppliedItem.None)
				SupplyItemDeliveryEnabled = true;

			// Requirements are checked in list order, so the first unlocked entry wins; if none is
			// unlocked ProductionItem stays null.
			if (BuildingDefinition.multipleProducableItems.Count > 0)
			{
				foreach (var ipd in BuildingDefinition.multipleProducableItems)
				{
					if (!ipd.requirements.Met(Owner)) continue;
					ProductionItem = ipd;
					break;
				}
			}

			// Changes reported by the animator are forwarded as this building's own change event.
			QuickAnimator = new QuickAnimator(definition.animationSetup, this);
			QuickAnimator.SwitchAnimation("Idling");
			QuickAnimator.SomethingChanged += OnSomethingInAnimatorChanged;
		}

		/// <summary>
		/// Used by the save system to create an empty instance; none of the setup in the other
		/// constructor runs, so all state comes from the saved fields.
		/// </summary>
		[LoadConstructor] protected EmployerBuilding() { }

		[OnLoaded(LoadOrder.building)]
		void OnLoaded()
		{
		}

		/// <summary>
		/// Runs on a loaded building and takes exactly one path: saves below version 41 reset the
		/// output stacks and redeploy, an outdated building revision redeploys, saves below version
		/// 46 redeploy buildings caught in construction or deconstruction, and everything else only
		/// gets the small consistency checks. The branches are tested in this order, so a building
		/// matching several conditions takes the first.
		/// </summary>
		public void CheckForRedeployment()
		{
			if ((WorldManager.Instance.CurrentSaveVersion) < 41)
			{
				// The saved output data is replaced by an empty list before the building is
				// removed and rebuilt.
				_outputItemStacks = new List<List<Item>>();

				WorldManager.Instance.UpgradeSummary.Add(BuildingDefinition, UpgradeSummary.UpgradeReason.SingleToMultiStack);
				Redeploy(CurrentState);
			}
			else if (Revision < BuildingDefinition.revision)
			{
				WorldManager.Instance.UpgradeSummary.Add(BuildingDefinition, UpgradeSummary.UpgradeReason.NewRevision);
				Redeploy(CurrentState);
			}
			else if ((WorldManager.Instance.CurrentSaveVersion) < 46)
			{
				if (CurrentState == State.Constructing)
				{
					WorldManager.Instance.UpgradeSummary.Add(BuildingDefinition, UpgradeSummary.UpgradeReason.ConstructionCancelable);
					Redeploy(State.Constructing);
				}
				else if (CurrentState == State.Deconstructing)
				{
					WorldManager.Instance.UpgradeSummary.Add(BuildingDefinition, UpgradeSummary.UpgradeReason.DeconstructionCancelable);
					Redeploy(State.Deconstructing);
				}
				else
				{
					CheckForMinorFixableIssues();
				}
			}
			else
			{
				CheckForMinorFixableIssues();
			}
		}

		/// <summary>
		/// Replaces this building with a new one of the same definition, coordinate and state,
		/// carries build progress and player settings over, and returns the new building. This
		/// instance is removed first, so after the call all further work belongs to the returned
		/// building.
		/// </summary>
		private Building Redeploy(State state)
		{
			Owner.Buildings.RemoveBuilding((Building)this, true);
			var redeployedBuilding = Owner.Buildings.AddBuilding(BuildingDefinition, Coord, state);

			if (state == State.Constructing || state == State.Deconstructing)
			{
				if (BuildProgress != null) // deconstruction without construction first
				{
					var constructionStage = BuildProgress.Stage;
					// The new building is pushed to one stage short of the old stage, capped at
					// two below its own stage count. For example, old stage 4 with 5 stages gives
					// min(3, 3) = 3 replayed stages, while old stage 1 gives 0 and nothing is
					// replayed.
					var advancementCount = Mathf.Min(
						redeployedBuilding.BuildProgress.StageCount - 2,
						constructionStage - 1);
					if (advancementCount > 0)
					{
						// A fresh progress may first wait for its preparation trigger; the large
						// time value completes the preparation in a single call.
						if (redeployedBuilding.BuildProgress.CurrentState ==
						    BuildProgress.State.WaitingForPrepareTrigger)
						{
							redeployedBuilding.BuildProgress.ProcessPrepareTrigger();
							redeployedBuilding.BuildProgress.AdvancePreparation(1000f);
						}

						for (var i = 0; i < advancementCount; i++)
						{
							redeployedBuilding.BuildProgress.ProcessBuildTrigger();
							redeployedBuilding.BuildProgress.AdvanceBuild(1000f);

							// While constructing, each replayed stage also lowers one needed
							// material without real items, so the new building does not request
							// materials already built in.
							if (redeployedBuilding.CurrentState == State.Constructing)
							{
								redeployedBuilding.ConsumeInputForConstruction(true);
							}
						}
					}
				}
			}

			if (StorableItem != null) redeployedBuilding.ChangeStorageItem(StorableItem);

			// The production item is copied only when the definition still offers several items
			// and the owner still meets its requirements.
			if (ProductionItem != null && BuildingDefinition.multipleProducableItems.Count > 0 && ProductionItem.requirements.Met(Owner))
				redeployedBuilding.ChangeProductionItem(ProductionItem);

			if (DisabledProduction != null)
			{
				// Each saved designation is resolved back to its item definition before being
				// disabled on the new building.
				foreach (var designation in DisabledProduction)
				{
					redeployedBuilding.DisableProduction(DefinitionManager.Instance.itemDefinitions.GetDefinition(designation));
				}
			}

			redeployedBuilding.SupplyItemDeliveryEnabled = SupplyItemDeliveryEnabled;
			redeployedBuilding.SupplyAmount = SupplyAmount;

			// Slot toggles are copied one by one, and only where the two buildings differ; slots
			// beyond the old array keep the new building's defaults.
			for (var i = 0; i < BuildingDefinition.numberOfSlots; i++)
			{
				if (i >= _slotEnabled.Length)
				{
					// Within a single battle, a new slot was added, but since they maintain the number initially
					// specified when they are created, the new slots won't be available in the old ones
				}
				else if (redeployedBuilding._slotEnabled[i] && !_slotEnabled[i])
				{
					redeployedBuilding.DisableSlot(i);
				}
				else if (!redeployedBuilding._slotEnabled[i] && _slotEnabled[i])
				{
					redeployedBuilding.EnableSlot(i);
				}
			}

			// Items left on the tile by the removal are picked back up where they fit the new
			// building's stacks.
			redeployedBuilding.SuckUpCompatibleItemsFromGround();

			return redeployedBuilding;
		}

		/// <summary>
		/// Runs each consistency check once, in this order, on a loaded building that did not need
		/// rebuilding; the link check comes last, after the collections and production choices are
		/// settled.
		/// </summary>
		private void CheckForMinorFixableIssues()
		{
			CheckTaskCollections();
			CheckValidDisabledProductionItems();
			CheckValidProducableItem();
			CheckValidPendingProductionItem();
			CheckConstructionPriorities();
			CheckThatItemsAreLinkedProperly();
		}

		/// <summary>
		/// Drops to the ground any item whose state says it is stocked at this building but that is
		/// missing from the matching list here. Storage items are searched in _inputItems as well,
		/// because storage keeps them in input stack 0.
		/// </summary>
		private void CheckThatItemsAreLinkedProperly()
		{
			foreach (var item in Owner.Items.Entities)
			{
				if (item.CurrentState == Item.State.StockedAtBuildingAsInput &&
				    item.LocatedAtBuilding == this &&
				    _inputItems.All(ii => !ii.Contains(item)))
				{
					item.LeftOnGround();
				}

				if (item.CurrentState == Item.State.StockedAtBuildingAsStorage &&
				    item.LocatedAtBuilding == this &&
				    _inputItems.All(si => !si.Contains(item)))
				{
					item.LeftOnGround();
				}

				if (item.CurrentState == Item.State.StockedAtBuildingAsOutput &&
				    item.LocatedAtBuilding == this &&
				    _outputItemStacks.All(oi => !oi.Contains(item)))
				{
					item.LeftOnGround();
				}
			}
		}

		/// <summary>
		/// A building under construction or deconstruction with priority None gets Normal, since
		/// the priority conversions throw on None whenever a task is requested.
		/// </summary>
		private void CheckConstructionPriorities()
		{
			if (ConstructionPriority == ConstructionPriority.None && CurrentState == State.Constructing)
				ConstructionPriority = ConstructionPriority.Normal;
			if (DeconstructionPriority == DeconstructionPriority.None && CurrentState == State.Deconstructing)
				DeconstructionPriority = DeconstructionPriority.Normal;
		}

		/// <summary>
		/// Returns to no step without raising the change event and forgets the pending production
		/// item.
		/// </summary>
		private void ClearStep()
		{
			SwitchStep(BuildingDefinition.Step.None, false);
			PendingProductionItem = null;
		}

		/// <summary>
		/// In Ready, pads every delivery list back up to maxStackSize NoTaskSetup entries. The
		/// construction states need nothing, and any other state throws.
		/// </summary>
		private void CheckTaskCollections()
		{
			switch (CurrentState)
			{
				case State.Ready:
					if (_deliveryTasks == null) return;

					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						while (_deliveryTasks[i].Count < ItemDefinition.maxStackSize)
						{
							_deliveryTasks[i].Add(new NoTaskSetup());
						}
					}
					break;
				case State.Constructing:
					break;
				case State.Deconstructing:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Pads or trims the Ready lists to the definition's current input and output counts; in
		/// the other states it does nothing.
		/// </summary>
		private void AdjustCollectionsToExpectedSizes()
		{
			if (CurrentState != State.Ready) return;
			
			_inputItems.PadOrTrimToNumberOfElements(BuildingDefinition.inputItems.Count);
			_bookedInputSlots.PadOrTrimToNumberOfElements(BuildingDefinition.inputItems.Count);
			_deliveryTasks.PadOrTrimToNumberOfElements(BuildingDefinition.inputItems.Count);
			_outputItemStacks.PadOrTrimToNumberOfElements(BuildingDefinition.outputItems.Count);
			_bookedOutputStackSlots.PadOrTrimToNumberOfElements(BuildingDefinition.outputItems.Count);
		}

		/// <summary>
		/// Creates or drops DisabledProduction so that it exists exactly when the definition allows
		/// toggling auxiliaries.
		/// </summary>
		private void CheckValidDisabledProductionItems()
		{
			if (BuildingDefinition.canToggleIndividualAuxiliaries && DisabledProduction == null)
			{
				DisabledProduction = new List<ItemDefinition.Designation>();
			}
			else if (BuildingDefinition.canToggleIndividualAuxiliaries == false && DisabledProduction != null)
			{
				DisabledProduction = null;
			}
		}

		/// <summary>
		/// Keeps ProductionItem valid: an item whose requirements are no longer met is cleared, an
		/// empty choice is filled with the first unlocked entry, and a definition without multiple
		/// producible items holds none.
		/// </summary>
		private void CheckValidProducableItem()
		{
			if (BuildingDefinition.multipleProducableItems.Count > 0)
			{
				if (ProductionItem != null && !ProductionItem.requirements.Met(Owner))
				{
					ProductionItem = null;
				}

				if (ProductionItem == null)
				{
					foreach (var ipd in BuildingDefinition.multipleProducableItems)
					{
						if (!ipd.requirements.Met(Owner)) continue;

						ProductionItem = ipd;
						break;
					}
				}
			}
			else if (ProductionItem != null)
			{
				ProductionItem = null;
			}
		}

		/// <summary>
		/// Makes PendingProductionItem agree with Step. A pending item without a step is cleared. A
		/// step without a pending item walks the step chain forward until it meets a step that
		/// records pending production, a dead end or an already visited step; if any step on that
		/// path produces SameAsPendingProduction output, the building returns to no step, since
		/// that output would resolve to nothing.
		/// </summary>
		private void CheckValidPendingProductionItem()
		{
			if (PendingProductionItem != null && Step == BuildingDefinition.Step.None)
			{
				PendingProductionItem = null;
			}

			if (PendingProductionItem == null && Step != BuildingDefinition.Step.None)
			{
				var current = GetCurrentStepEntry();

				_checkValidPendingProductionItem_stepsCovered.Clear();
				while (true)
				{
					_checkValidPendingProductionItem_stepsCovered.Add(current.step);

					if (current.operationResult == BuildingDefinition.OperationResult.RecordPendingProduction)
						break;

					if (current.producedOutputItems.Any(po => po.selection == BuildingDefinition.OutputItemSelection.SameAsPendingProduction))
						ClearStep();

					// The visited list turns a looping chain, such as A to B to A, into a stop at
					// the second A.
					if (current.nextStep == BuildingDefinition.Step.None ||
					    _checkValidPendingProductionItem_stepsCovered.Contains(current.nextStep))
						break;

					// First throws if nextStep names a step that the definition does not list.
					current = BuildingDefinition.steps.First(s => s.step == current.nextStep);
				}
			}
		}

		/// <summary>
		/// One frame of work: the base update, then the work for the current state, then the
		/// operated-flag bookkeeping, and the animator last.
		/// </summary>
		public override void ManagedUpdate(float deltaTime)
		{
			base.ManagedUpdate(deltaTime);

			switch (CurrentState)
			{
				case State.Constructing:
					ProcessConstruction(deltaTime);
					PrepareConstructionInputDeliveryTasks();
					break;
				case State.Deconstructing:
					ProcessDeconstruction(deltaTime);
					break;
				// Destroying never gets called because update is disabled
				case State.Ready:
					// Ready order: advance or choose the step first, then top up input deliveries,
					// then request supplies, then let clothing wear down.
					ProcessCurrentStep(deltaTime);
					PrepareTaskInputDeliveryTasks();
					PrepareSupplyItemDeliveryTask();
					UseSupplies(deltaTime);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// If operated this frame, send a SomethingChanged to keep animations going
			if (_lastOperated ^ Operated) InvokeSomethingChanged();
			_lastOperated = Operated;
			Operated = false;

			// Go last, to ensure animation happens immediately when possible
			QuickAnimator.ManagedUpdate(deltaTime);
		}

		/// <summary>
		/// Items are dropped after the base destruction; when redeploying, the link check also runs
		/// afterwards.
		/// </summary>
		public override void Destroy(bool redeploying)
		{
			base.Destroy(redeploying);

			LeaveAllItemsOnGround(redeploying);
		}

		/// <summary>
		/// Enters the first step in definition order that may start a cycle, whose conditions pass
		/// and which, if it operates an auxiliary, finds one with doable work. If none qualifies,
		/// idle slots are asked to be occupied and false is returned.
		/// </summary>
		private bool TryEnterStep()
		{
			foreach (var stepEntry in BuildingDefinition.steps)
			{
				if (!stepEntry.canEnterFirst) continue;
				if (!StepConditionsPass(stepEntry)) continue;
				if (!StepAuxiliaryCanBeWorked(stepEntry)) continue;

				SwitchStep(stepEntry.step);

				return true;
			}

			RequestToOccupyAllSlots();

			return false;
		}

		/// <summary>
		/// Only steps that operate an auxiliary building need a workable auxiliary; every other
		/// step passes.
		/// </summary>
		private bool StepAuxiliaryCanBeWorked(BuildingDefinition.StepEntry stepEntry)
		{
			if (stepEntry.desiredOperation != BuildingDefinition.WorkerOperation.OperateAuxiliaryBuilding)
				return true;

			return GetAuxiliaryBuildingWithDoableTask(stepEntry).HasValue;
		}

		/// <summary>
		/// Queues an OccupyTask for each enabled slot that has no worker and no task, so a unit
		/// comes to take the slot. Slots with a worker or with any queued or active task are
		/// skipped, which keeps repeated calls from stacking requests.
		/// </summary>
		private void RequestToOccupyAllSlots()
		{
			for (var i = 0; i < _slots.Length; i++)
			{
				if (_slotEnabled[i] == false) continue;
				if (_slotWorkers[i] != null) continue;
				if (!(_operationTasks[i] is NoTaskSetup)) continue;

				var occupyTask = new OccupyTask(_slots[i]);
				_operationTasks[i] = new QueuedTaskSetup(occupyTask);
				Owner.TaskManager.RequestTask((Building)this, occupyTask);
			}
		}

		/// <summary>
		/// About every half second, requests a construction task at the current construction
		/// priority when none exists; queued and active tasks are left alone. The timer keeps any
		/// overshoot: a 1.2 second frame from 0 leaves it at -0.7, so the next frame checks again.
		/// </summary>
		private void ProcessConstruction(float deltaTime)
		{
			_taskCheckTimer -= deltaTime;
			if (_taskCheckTimer > 0f) return;
			_taskCheckTimer += 0.5f;

			switch (_constructionTask)
			{
				case NoTaskSetup noTask:
					var constructTask = new ConstructBuildingTask((Building)this);
					_constructionTask = new QueuedTaskSetup(constructTask);
					Owner.TaskManager.RequestTask((Building)this, constructTask, ConstructionPriorityToTaskPriority(ConstructionPriority));
					break;
				case QueuedTaskSetup queuedTask:
					break;
				case ActiveTaskSetup activeTask:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(_constructionTask));
			}
		}

		/// <summary>
		/// Same half-second pattern as construction, requesting the teardown task at the
		/// deconstruction priority.
		/// </summary>
		private void ProcessDeconstruction(float deltaTime)
		{
			_taskCheckTimer -= deltaTime;
			if (_taskCheckTimer > 0f) return;
			_taskCheckTimer += 0.5f;

			switch (_deconstructionTask)
			{
				case NoTaskSetup noTask:
					var deconstructTask = new DeconstructBuildingTask((Building)this);
					_deconstructionTask = new QueuedTaskSetup(deconstructTask);
					Owner.TaskManager.RequestTask((Building)this, deconstructTask, DeconstructionPriorityToTaskPriority(DeconstructionPriority));
					break;
				case QueuedTaskSetup queuedTask:
					break;
				case ActiveTaskSetup activeTask:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(_deconstructionTask));
			}
		}

		/// <summary>
		/// With no step it tries to enter one about every half second. Otherwise it dispatches on
		/// the step's actuation; auxiliary steps are driven by employers that query
		/// GetDesiredAuxiliaryTask, and passive steps do nothing here.
		/// </summary>
		private void ProcessCurrentStep(float deltaTime)
		{
			if (Step == BuildingDefinition.Step.None)
			{
				_taskCheckTimer -= deltaTime;
				if (_taskCheckTimer > 0f) return;
				_taskCheckTimer += 0.5f;

				TryEnterStep();
				return;
			}

			var stepEntry = GetCurrentStepEntry();

			switch (stepEntry.actuation)
			{
				case BuildingDefinition.Actuation.AutomatedTimed:
					ProcessAutomatedStep(stepEntry, deltaTime);
					break;
				case BuildingDefinition.Actuation.Requested:
					ProcessRequestedStep(stepEntry, deltaTime);
					break;
				case BuildingDefinition.Actuation.RequestedAsAuxiliary:
					break;
				case BuildingDefinition.Actuation.Passive:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Runs a timed step as a series of progressions. With progressions 3 and a duration of 2
		/// the step takes about 6 time units: each time _stepTimeLeft reaches zero _stepProgression
		/// rises, and at 3 the operation result is applied and the next step entered; otherwise a
		/// further duration is added.
		/// </summary>
		private void ProcessAutomatedStep(BuildingDefinition.StepEntry stepEntry, float deltaTime)
		{
			var automaticOperation = stepEntry.automaticOperation;

			switch (automaticOperation)
			{
				case BuildingDefinition.AutomaticOperation.RunStep:
					_stepTimeLeft -= deltaTime;
					if (_stepTimeLeft <= 0f)
					{
						_stepProgression++;

						if (_stepProgression == stepEntry.progressions)
						{
							PerformOperationResult(stepEntry);
							SwitchStep(stepEntry.nextStep);
						}
						else
						{
							// Adding rather than assigning keeps the overshoot, so -0.1 becomes
							// 1.9 with a duration of 2.
							_stepTimeLeft += _stepTimeDuration;
							InvokeSomethingChanged();
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// About every half second, gives each enabled slot without a task the step's desired task
		/// and books the stack space it will fill, and cancels queued tasks of disabled slots.
		/// Active tasks are left alone here; ShouldContinueWorking is what tells their units the
		/// slot was disabled.
		/// </summary>
		private void ProcessRequestedStep(BuildingDefinition.StepEntry stepEntry, float deltaTime)
		{
			_taskCheckTimer -= deltaTime;
			if (_taskCheckTimer > 0f) return;
			_taskCheckTimer += 0.5f;

			for (var i = 0; i < _slots.Length; i++)
			{
				if (_slotEnabled[i])
				{
					switch (_operationTasks[i])
					{
						case NoTaskSetup noTask:
						{
							var desiredTask = GetDesiredTask(_slots[i]);
							if (desiredTask == null) break;

							_operationTasks[i] = new QueuedTaskSetup(desiredTask);
							Owner.TaskManager.RequestTask((Building)this, desiredTask);

							// Booking right after the request lets the next slot's capacity check
							// in this same loop see this task's output.
							BookItemStacksAsNeededForTask(desiredTask);
						}
							break;
						case QueuedTaskSetup queuedTask:
							break;
						case ActiveTaskSetup activeTask:
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
				else
				{
					switch (_operationTasks[i])
					{
						case NoTaskSetup noTask:
							break;
						case QueuedTaskSetup queuedTask:
							// Only queued work is withdrawn, and the entry itself is not reset
							// here; TaskCancelled does that.
							Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
							break;
						case ActiveTaskSetup activeTask:
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
			}

			// This takes care of continuing work
			RequestToOccupyAllSlots();
		}

		/// <summary>
		/// Finds the StepEntry whose step equals Step by a linear scan; it throws when no entry
		/// matches, so callers test for None first.
		/// </summary>
		private BuildingDefinition.StepEntry GetCurrentStepEntry()
		{
			foreach (var stepEntry in BuildingDefinition.steps)
			{
				if (stepEntry.step == Step) return stepEntry;
			}

			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Tops up input deliveries for a Ready building every frame, without the half-second
		/// timer. For normal input, a stack that is full counting booked slots gets no request;
		/// with a maxStackSize of 4, two stocked and two booked items stop it. Otherwise at most
		/// one new request is added per stack per frame.
		/// </summary>
		private void PrepareTaskInputDeliveryTasks()
		{
			switch (BuildingDefinition.inputItemUsage)
			{
				case BuildingDefinition.InputItemUsage.NormalInput:
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if (_inputItems[i].Count + _bookedInputSlots[i] >= ItemDefinition.maxStackSize) continue;
							var taskSet = false;

							switch (_deliveryTasks[i][j])
							{
								case NoTaskSetup noTask:
								{
									var itemDefinition = BuildingDefinition.inputItems[i].item;
									var task = new PlanToDeliverInputItemToBuildingTask((Building)this, itemDefinition);
									_deliveryTasks[i][j] = new QueuedTaskSetup(task);
									Owner.TaskManager.RequestTask((Building)this, task);

									BookItemStacksAsNeededForTask(task);
									taskSet = true;
								}
									break;
								case QueuedTaskSetup queuedTask:
									taskSet = true;
									break;
								case ActiveTaskSetup activeTask:
									break;
								default:
									throw new ArgumentOutOfRangeException();
							}

							// Only a new or queued task stops the scan, not an active one. Several
							// deliveries of one input can be under way, but only one waits in the queue.
							if (taskSet) break;
						}
					}
					break;
				case BuildingDefinition.InputItemUsage.ForStorage:
					// No item set
					if (StorableItem == null) break;
					// The item set already has enough allocated storage at the building
					if (_inputItems[0].Count + _bookedInputSlots[0] >= BuildingDefinition.storageSpace) break;

					// Unlike normal input, an active entry also ends the scan, so a new storage
					// request can only go into the first entry and only while it is idle.
					var storableTaskSet = false;
					for (var i = 0; i < _deliveryTasks[0].Count; i++)
					{
						switch (_deliveryTasks[0][i])
						{
							case NoTaskSetup noTask:
							{
								var task = new PlanToDeliverStorageItemToBuildingTask((Building)this, StorableItem);
								_deliveryTasks[0][i] = new QueuedTaskSetup(task);
								Owner.TaskManager.RequestTask((Building)this, task);

								BookItemStacksAsNeededForTask(task);
								storableTaskSet = true;
							}
								break;
							case QueuedTaskSetup queuedTask:
								storableTaskSet = true;
								break;
							case ActiveTaskSetup activeTask:
								storableTaskSet = true;
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}

						if (storableTaskSet) break;
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Requests one supply delivery when the definition wants supplies, delivery is enabled,
		/// the supply has run out and the owner has researched supplying this kind. A new request
		/// is made only from a NoTaskSetup entry.
		/// </summary>
		private void PrepareSupplyItemDeliveryTask()
		{
			if (BuildingDefinition.wantedSupplies == BuildingDefinition.SuppliedItem.None) return;
			if (!SupplyItemDeliveryEnabled) return;
			if (SupplyAmount > 0f) return;
			if (!Owner.BuildingSupplyingResearched(BuildingDefinition.wantedSupplies)) return;

			switch (_supplyDeliveryTask)
			{
				case NoTaskSetup noTask:
				{
					var itemDefinition = GetSupplyItemDefinition();
					var task = new PlanToDeliverSupplyItemToBuildingTask((Building)this, itemDefinition);
					_supplyDeliveryTask = new QueuedTaskSetup(task);
					Owner.TaskManager.RequestTask((Building)this, task);
				}
					break;
				case QueuedTaskSetup queuedTask:
					break;
				case ActiveTaskSetup activeTask:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Maps the wanted supply kind to its item definition; None throws, which the early return
		/// in PrepareSupplyItemDeliveryTask keeps from happening there.
		/// </summary>
		private ItemDefinition GetSupplyItemDefinition()
		{
			switch (BuildingDefinition.wantedSupplies)
			{
				case BuildingDefinition.SuppliedItem.Tools:
					return DefinitionManager.Instance.itemDefinitions.ToolDefinition;
				case BuildingDefinition.SuppliedItem.Clothing:
					return DefinitionManager.Instance.itemDefinitions.ClothingDefinition;
				case BuildingDefinition.SuppliedItem.None:
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Requests construction material deliveries every frame, stopping at the first new or
		/// queued entry per material. A material whose needed count has reached zero gets no more
		/// requests even when its stack has room.
		/// </summary>
		private void PrepareConstructionInputDeliveryTasks()
		{
			for (var i = 0; i < _deliveryTasks.Count; i++)
			{
				for (var j = 0; j < _deliveryTasks[i].Count; j++)
				{
					var taskSet = false;
					if (_inputItems[i].Count + _bookedInputSlots[i] < ItemDefinition.maxStackSize && _neededMaterials[i] > 0)
						switch (_deliveryTasks[i][j])
						{
							case NoTaskSetup noTask:
							{
								var itemDefinition = BuildingDefinition.constructionMaterials[i].Item1;
								var task = new PlanToDeliverConstructionItemToBuildingTask((Building)this, itemDefinition);
								_deliveryTasks[i][j] = new QueuedTaskSetup(task);
								Owner.TaskManager.RequestTask((Building)this, task, ConstructionPriorityToTaskPriority(ConstructionPriority));

								BookItemStacksAsNeededForTask(task);
								// The needed count drops when the request is made, not when the
								// item arrives. A cancelled or aborted request adds it back.
								_neededMaterials[i]--;
								taskSet = true;
							}
								break;
							case QueuedTaskSetup queuedTask:
								taskSet = true;
								break;
							case ActiveTaskSetup activeTask:
								break;
						}

					if (taskSet) break;
				}
			}
		}

		/// <summary>
		/// Called on the auxiliary building, with owner being the employer looking for work. The
		/// auxiliary's own step and conditions are checked, but expected input items are looked for
		/// in the owner's stocks. Returns a description of the work, or null when the step is not
		/// auxiliary or something is missing; it throws if the auxiliary has no step, which
		/// CanWorkWithAuxiliary tests first.
		/// </summary>
		[Pure, CanBeNull]
		private AuxiliaryTask GetDesiredAuxiliaryTask([NotNull] EmployerBuilding owner)
		{
			var stepEntry = GetCurrentStepEntry();

			if (stepEntry.actuation != BuildingDefinition.Actuation.RequestedAsAuxiliary) return null;
			if (!StepConditionsPass(stepEntry)) return null;
			if (!HasAllExpectedItems(stepEntry, owner)) return null;

			switch (stepEntry.desiredOperation)
			{
				case BuildingDefinition.WorkerOperation.ConvertItem:
					return new ConvertItemAuxiliaryTask(stepEntry.neededInputItem,
						GetProducedOutputItem(stepEntry), GetWorkDuration(stepEntry), stepEntry.itemDeliveryMethod);
				case BuildingDefinition.WorkerOperation.ConsumeItem:
					return new ConsumeItemAuxiliaryTask(stepEntry.neededInputItem, GetWorkDuration(stepEntry));
				case BuildingDefinition.WorkerOperation.ProduceItem:
					return new ProduceItemAuxiliaryTask(GetProducedOutputItem(stepEntry),
						GetWorkDuration(stepEntry), stepEntry.itemDeliveryMethod);
				case BuildingDefinition.WorkerOperation.Operate:
					return new OperateAuxiliaryTask(GetWorkDuration(stepEntry));
				case BuildingDefinition.WorkerOperation.TillTile:
					return new TillTileAuxiliaryTask(GetWorkDuration(stepEntry));
				case BuildingDefinition.WorkerOperation.PracticeMelee:
					return new PracticeMeleeAuxiliaryTask(stepEntry.neededInputItem, GetWorkDuration(stepEntry));
				case BuildingDefinition.WorkerOperation.PracticeRanged:
					return new PracticeRangedAuxiliaryTask(stepEntry.neededInputItem, GetWorkDuration(stepEntry));
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Describes work an employer's worker can do at an auxiliary: the item taken from the
		/// employer's input stacks, the item made, and where that product goes. A null item means
		/// none; the employer checks stack room and input availability from these before building
		/// the real task.
		/// </summary>
		private abstract class AuxiliaryTask
		{
			public abstract ItemDefinition InputItem { get; }
			public abstract ItemDefinition OutputItem { get; }
			public abstract BuildingDefinition.ItemDeliveryMethod Delivery { get; }
		}

		/// <summary>
		/// Turns an input item into an output item delivered by the given method.
		/// </summary>
		private class ConvertItemAuxiliaryTask : AuxiliaryTask
		{
			public float WorkDuration { get; }
			public override ItemDefinition InputItem { get; }
			public override ItemDefinition OutputItem { get; }
			public override BuildingDefinition.ItemDeliveryMethod Delivery { get; }

			public ConvertItemAuxiliaryTask(ItemDefinition inputItem, [NotNull] ItemDefinition outputItem,
				float workDuration, BuildingDefinition.ItemDeliveryMethod delivery)
			{
				InputItem = inputItem;
				OutputItem = outputItem;
				WorkDuration = workDuration;
				Delivery = delivery;
			}
		}

		/// <summary>
		/// Uses up an input item and makes nothing.
		/// </summary>
		private class ConsumeItemAuxiliaryTask : AuxiliaryTask
		{
			public float WorkDuration { get; }
			public override ItemDefinition InputItem { get; }
			public override ItemDefinition OutputItem => null;
			public override BuildingDefinition.ItemDeliveryMethod Delivery => BuildingDefinition.ItemDeliveryMethod.None;

			public ConsumeItemAuxiliaryTask([NotNull] ItemDefinition inputItem, float workDuration)
			{
				InputItem = inputItem;
				WorkDuration = workDuration;
			}
		}

		/// <summary>
		/// Makes an output item without taking any input.
		/// </summary>
		private class ProduceItemAuxiliaryTask : AuxiliaryTask
		{
			public float WorkDuration { get; }
			public override ItemDefinition InputItem => null;
			public override ItemDefinition OutputItem { get; }
			public override BuildingDefinition.ItemDeliveryMethod Delivery { get; }

			public ProduceItemAuxiliaryTask([NotNull] ItemDefinition outputItem, float workDuration,
				BuildingDefinition.ItemDeliveryMethod delivery)
			{
				OutputItem = outputItem;
				WorkDuration = workDuration;
				Delivery = delivery;
			}
		}

		/// <summary>
		/// Work that takes no item and makes none.
		/// </summary>
		private class OperateAuxiliaryTask : AuxiliaryTask
		{
			public float WorkDuration { get; }
			public override ItemDefinition InputItem => null;
			public override ItemDefinition OutputItem => null;
			public override BuildingDefinition.ItemDeliveryMethod Delivery => BuildingDefinition.ItemDeliveryMethod.None;

			public OperateAuxiliaryTask(float workDuration)
			{
				WorkDuration = workDuration;
			}
		}

		/// <summary>
		/// Tilling work that takes no item and makes none.
		/// </summary>
		private class TillTileAuxiliaryTask : AuxiliaryTask
		{
			public float WorkDuration { get; }
			public override ItemDefinition InputItem => null;
			public override ItemDefinition OutputItem => null;
			public override BuildingDefinition.ItemDeliveryMethod Delivery => BuildingDefinition.ItemDeliveryMethod.None;

			public TillTileAuxiliaryTask(float workDuration)
			{
				WorkDuration = workDuration;
			}
		}

		/// <summary>
		/// Practice that needs an input item but makes nothing.
		/// </summary>
		private class PracticeMeleeAuxiliaryTask : AuxiliaryTask
		{
			public float WorkDuration { get; }
			public override ItemDefinition InputItem { get; }
			public override ItemDefinition OutputItem => null;
			public override BuildingDefinition.ItemDeliveryMethod Delivery => BuildingDefinition.ItemDeliveryMethod.None;

			public PracticeMeleeAuxiliaryTask(ItemDefinition inputItem, float workDuration)
			{
				InputItem = inputItem;
				WorkDuration = workDuration;
			}
		}

		/// <summary>
		/// Ranged practice that needs an input item but makes nothing.
		/// </summary>
		private class PracticeRangedAuxiliaryTask : AuxiliaryTask
		{
			public float WorkDuration { get; }
			public override ItemDefinition InputItem { get; }
			public override ItemDefinition OutputItem => null;
			public override BuildingDefinition.ItemDeliveryMethod Delivery => BuildingDefinition.ItemDeliveryMethod.None;

			public PracticeRangedAuxiliaryTask(ItemDefinition inputItem, float workDuration)
			{
				InputItem = inputItem;
				WorkDuration = workDuration;
			}
		}

		/// <summary>
		/// Returns the item of the first output entry whose condition passes, or null when the step
		/// lists none. SameAsPendingProduction yields the pending item, which is null until a step
		/// has recorded one. Only the None condition is handled; any other throws.
		/// </summary>
		[Pure, CanBeNull]
		public ItemDefinition GetProducedOutputItem(BuildingDefinition.StepEntry stepEntry)
		{
			for (var i = 0; i < stepEntry.producedOutputItems.Count; i++)
			{
				if (!ProducedOutputItemConditionPasses(stepEntry.producedOutputItems[i]))
					continue;

				switch (stepEntry.producedOutputItems[i].selection)
				{
					case BuildingDefinition.OutputItemSelection.AsSpecified:
						return stepEntry.producedOutputItems[i].item;
					case BuildingDefinition.OutputItemSelection.SameAsPendingProduction:
						return PendingProductionItem == null ? null : PendingProductionItem;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return null;
		}

		[Pure]
		private bool ProducedOutputItemConditionPasses(BuildingDefinition.StepOutputEntry entryOutput)
		{
			switch (entryOutput.condition)
			{
				case BuildingDefinition.OutputCondition.None:
					return true;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Builds the task a worker in the given slot should do for the current Requested step, or
		/// null when nothing can be done now. Operations that produce items first check that their
		/// output stack, counting booked slots, has room, so a full stack halts new work. In the
		/// auxiliary case it may also move the building to no step.
		/// </summary>
		[Pure, CanBeNull]
		private Task GetDesiredTask(BuildingSlot slot)
		{
			var stepEntry = GetCurrentStepEntry();

			if (stepEntry.actuation != BuildingDefinition.Actuation.Requested) return null;
			if (!StepConditionsPass(stepEntry)) return null;

			switch (stepEntry.desiredOperation)
			{
				case BuildingDefinition.WorkerOperation.None:
					return null;
				case BuildingDefinition.WorkerOperation.ChopTree:
				{
					// Chopping writes into output stack 0 whatever item it produces.
					if (_outputItemStacks[0].Count + _bookedOutputStackSlots[0] >= ItemDefinition.maxStackSize) return null;

					// Looks around the building tile shifted by OperationOffset, within
					// operationMaxRange, for the closest tree that can be harvested and is not
					// reserved.
					var closestProp = Owner.Props.GetClosestEntityInHexTileRange(Coord.ToTileCoord() + OperationOffset,
						BuildingDefinition.operationMaxRange,
						p => p.PropDefinition.tree && p.CanHarvest() && !Owner.PropReservationManager.IsReserved(p),
						Coord.ToTileCoord());

					if (closestProp != null)
						return new ChopTreeTask(closestProp, slot, GetProducedOutputItem(stepEntry),
							GetWorkDuration(stepEntry), stepEntry.itemDeliveryMethod);

					return null;
				}
				case BuildingDefinition.WorkerOperation.PlacePropWithItem:
				{
					// Takes the first processable item of the needed stack; an item not listed in
					// inputItems maps to stack 0.
					var neededInputStackIndex = GetInputItemStackIndex(stepEntry.neededInputItem);
					var neededItem = _inputItems[neededInputStackIndex].FirstOrDefault(ii => ii.CanProcess());

					if (neededItem == null) return null;

					// Candidate tiles must allow trees, accept the step's prop and be unreserved;
					// one is picked at random rather than the closest.
					var closestTiles = Owner.Tiles.GetEntitiesInHexTileRange(Coord.ToTileCoord() + OperationOffset,
						BuildingDefinition.operationMaxRange,
						t => t.TileDefinition.canPlantTrees &&
						     Owner.CanPlacePropOn(t.TileCoord, WorldWithEntities.PropPlacementLogic.AddSimilarReplacingNonBlocking,
							     stepEntry.usedProp) &&
						     !Owner.TileReservationManager.IsReserved(t)).ToList();

					if (closestTiles.Count == 0) return null;

					var randomTile = closestTiles.GetRandom();

					var emptyPropCoord = randomTile.GetEmptyPropCoord(true, stepEntry.usedProp);

					// A tile with no free prop position gives no task this round; the next check
					// draws a new random tile.
					if (!emptyPropCoord.HasValue) return null;

					return new PlacePropWithItemTask(slot, randomTile.TileCoord + emptyPropCoord.Value, neededItem,
						randomTile, stepEntry.usedProp, GetWorkDuration(stepEntry));
				}
				case BuildingDefinition.WorkerOperation.PlacePropWithoutItem:
				{
					var closestTiles = Owner.Tiles.GetEntitiesInHexTileRange(Coord.ToTileCoord() + OperationOffset,
						BuildingDefinition.operationMaxRange,
						t => t.TileDefinition.canPlantTrees &&
						     Owner.CanPlacePropOn(t.TileCoord, WorldWithEntities.PropPlacementLogic.AddSimilarReplacingNonBlocking,
							     stepEntry.usedProp) &&
						     !Owner.TileReservationManager.IsReserved(t)).ToList();

					if (closestTiles.Count == 0) return null;

					var randomTile = closestTiles.GetRandom();

					var emptyPropCoord = randomTile.GetEmptyPropCoord(true, stepEntry.usedProp);

					if (!emptyPropCoord.HasValue) return null;

					return new PlacePropWithoutItemTask(slot, randomTile.TileCoord + emptyPropCoord.Value,
						randomTile, stepEntry.usedProp, GetWorkDuration(stepEntry));
				}
				case BuildingDefinition.WorkerOperation.Forage:
				{
					if (_outputItemStacks[0].Count + _bookedOutputStackSlots[0] >= ItemDefinition.maxStackSize) return null;

					// Forage looks between operationMinRange and operationMaxRange and skips tiles
					// holding a building or a road.
					var closestTiles = Owner.Tiles.GetEntitiesInHexTileRange(Coord.ToTileCoord() + OperationOffset,
						BuildingDefinition.operationMinRange, BuildingDefinition.operationMaxRange,
						t => t.TileDefinition.canPlantTrees &&
						     !Owner.Buildings.AnyAt(t.TileCoord) &&
						     !Owner.Roads.AnyAt(t.TileCoord) &&
						     !Owner.TileReservationManager.IsReserved(t)).ToList();

					if (closestTiles.Count == 0) return null;

					var randomTile = closestTiles.GetRandom();

					var producedItem = GetProducedOutputItem(stepEntry);

					return new ForageTask(slot, randomTile.TileCoord.ToCoord(), randomTile,
						GetWorkDuration(stepEntry), producedItem, stepEntry.successProbability,
						stepEntry.itemDeliveryMethod);
				}
				// Turns the chosen auxiliary's description into the matching task type. Item1 is
				// the auxiliary building and Item3 the employer's input item, which is null for
				// kinds without input.
				case BuildingDefinition.WorkerOperation.OperateAuxiliaryBuilding:
				{
					var doableTask = GetAuxiliaryBuildingWithDoableTask(stepEntry);
					
					if (!doableTask.HasValue)
					{
						// We can go straight to the next state.  This can be useful if a different task is already in
						// progress, and this way we can enter the right state to switch to that task
						if (stepEntry.canEnterFirst && stepEntry.nextStep == BuildingDefinition.Step.None)
						{
							SwitchStep(BuildingDefinition.Step.None);
						}
						
						return null; // Nothing doable
					}

					var desiredAuxiliaryTask = doableTask.Value.Item2;
					switch (desiredAuxiliaryTask)
					{
						case ConvertItemAuxiliaryTask convertItemTask:
							return new ConvertItemAtAuxiliaryBuildingTask(slot, doableTask.Value.Item1,
								doableTask.Value.Item3, convertItemTask.OutputItem, convertItemTask.WorkDuration, stepEntry.itemDeliveryMethod);
						case ConsumeItemAuxiliaryTask consumeItemTask:
							return new ConsumeItemAtAuxiliaryBuildingTask(slot, doableTask.Value.Item1, doableTask.Value.Item3, consumeItemTask.WorkDuration);
						case ProduceItemAuxiliaryTask produceItemTask:
							return new ProduceItemAtAuxiliaryBuildingTask(slot, doableTask.Value.Item1, 
								produceItemTask.OutputItem, produceItemTask.WorkDuration, stepEntry.itemDeliveryMethod);
						case OperateAuxiliaryTask operateTask:
							return new OperateAtAuxiliaryBuildingTask(slot, doableTask.Value.Item1, operateTask.WorkDuration);
						case TillTileAuxiliaryTask tillTileTask:
							return new TillTileTask(slot, doableTask.Value.Item1, tillTileTask.WorkDuration);
						case PracticeMeleeAuxiliaryTask practiceMeleeTask:
							return new PracticeMeleeAtAuxiliaryTask(slot, doableTask.Value.Item1,
								doableTask.Value.Item3, practiceMeleeTask.WorkDuration);
						case PracticeRangedAuxiliaryTask practiceRangedTask:
							return new PracticeRangedAtAuxiliaryTask(slot, doableTask.Value.Item1,
								doableTask.Value.Item3, practiceRangedTask.WorkDuration);
						default:
							throw new ArgumentOutOfRangeException(nameof(desiredAuxiliaryTask));
					}
				}
				// Needs a processable item in the needed stack and, when the step lists expected
				// inputs, one processable item in each of those stacks.
				case BuildingDefinition.WorkerOperation.ConsumeItem:
				{
					var neededInputStackIndex = GetInputItemStackIndex(stepEntry.neededInputItem);
					var neededItem = _inputItems[neededInputStackIndex].FirstOrDefault(ii => ii.CanProcess());

					if (neededItem != null)
					{
						if (!HasAllExpectedItems(stepEntry)) return null;
						return new ConsumeItemTask(slot, neededItem, GetWorkDuration(stepEntry));
					}

					return null;
				}
				// The output room check comes first, so a full output stack halts conversion even
				// while inputs are waiting.
				case BuildingDefinition.WorkerOperation.ConvertItem:
				{
					var producedItemDefinition = GetProducedOutputItem(stepEntry);
					var outputStackIndex = GetOutputItemStackIndex(producedItemDefinition);
					if (_outputItemStacks[outputStackIndex].Count + _bookedOutputStackSlots[outputStackIndex] >= ItemDefinition.maxStackSize) return null;

					var neededInputStackIndex = GetInputItemStackIndex(stepEntry.neededInputItem);
					var neededItem = _inputItems[neededInputStackIndex].FirstOrDefault(ii => ii.CanProcess());

					if (neededItem != null)
					{
						if (!HasAllExpectedItems(stepEntry)) return null;
						return new ConvertItemTask(slot, neededItem, GetProducedOutputItem(stepEntry),
							GetWorkDuration(stepEntry), stepEntry.itemDeliveryMethod);
					}

					return null;
				}
				case BuildingDefinition.WorkerOperation.ProduceItem:
				{
					var producedItemDefinition = GetProducedOutputItem(stepEntry);
					var outputStackIndex = GetOutputItemStackIndex(producedItemDefinition);
					if (_outputItemStacks[outputStackIndex].Count + _bookedOutputStackSlots[outputStackIndex] >= ItemDefinition.maxStackSize) return null;

					return new ProduceItemTask(slot, GetProducedOutputItem(stepEntry), GetWorkDuration(stepEntry), stepEntry.itemDeliveryMethod);
				}
				// Operate has no room or item checks, so an enabled slot always gets this task.
				case BuildingDefinition.WorkerOperation.Operate:
					return new OperateTask(slot, GetWorkDuration(stepEntry));
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns the step's work duration unchanged.
		/// </summary>
		private float GetWorkDuration(BuildingDefinition.StepEntry stepEntry)
		{
			return stepEntry.workDuration;
		}

		/// <summary>
		/// Picks an auxiliary building in range that offers doable work and returns it with its
		/// work description and the employer's input item, or null. Candidates must pass
		/// CanWorkWithAuxiliary; the room and input checks below then repeat for the one chosen.
		/// </summary>
		private (Building, AuxiliaryTask, Item)? GetAuxiliaryBuildingWithDoableTask(BuildingDefinition.StepEntry stepEntry)
		{
			var desiredAuxiliaryBuildings = Owner.Buildings.GetEntitiesInHexTileRange(Coord.ToTileCoord(),
				BuildingDefinition.auxiliaryBuildingRange, a => CanWorkWithAuxiliary(a, stepEntry)).ToList();

			if (desiredAuxiliaryBuildings.Count <= 0) return null;

			// Global priority level
			var highestPriority =
				desiredAuxiliaryBuildings.ExtractBestMatch(b => b.GetCurrentStepEntry().priority,
					(first, second) => first > second, BuildingDefinition.Priority.Low);
			desiredAuxiliaryBuildings = desiredAuxiliaryBuildings.Where(b => b.GetCurrentStepEntry().priority == highestPriority)
				.ToList();
			var desiredAuxiliaryBuilding = desiredAuxiliaryBuildings.GetRandom();

			var auxiliaryTask = desiredAuxiliaryBuilding.GetDesiredAuxiliaryTask(this);

			// If we need to output an item, make sure we have space to store the output item
			if (auxiliaryTask.OutputItem)
			{
				switch (auxiliaryTask.Delivery)
				{
					case BuildingDefinition.ItemDeliveryMethod.AsOutput:
						var outputStackIndex = GetOutputItemStackIndex(auxiliaryTask.OutputItem);
						if (_outputItemStacks[outputStackIndex].Count + _bookedOutputStackSlots[outputStackIndex] >= ItemDefinition.maxStackSize) return null;
						break;
					case BuildingDefinition.ItemDeliveryMethod.AsInput:
						var inputStackIndex = GetInputItemStackIndex(auxiliaryTask.OutputItem);
						if (_inputItems[inputStackIndex].Count + _bookedInputSlots[inputStackIndex] >= ItemDefinition.maxStackSize) return null;
						break;
					case BuildingDefinition.ItemDeliveryMethod.None:
						// Let the code crash; more logically so there is an obvious breakage
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// The input item is only located here; nothing reserves or removes it.
			Item neededItem = null;
			if (auxiliaryTask.InputItem)
			{
				var neededInputStackIndex = GetInputItemStackIndex(auxiliaryTask.InputItem);
				neededItem = _inputItems[neededInputStackIndex].FirstOrDefault(ii => ii.CanProcess());

				if (neededItem == null) return null;
			}

			return (desiredAuxiliaryBuilding, auxiliaryTask, neededItem);
		}

		private bool HasAllExpectedItems(BuildingDefinition.StepEntry stepEntry)
		{
			return HasAllExpectedItems(stepEntry, this);
		}

		/// <summary>
		/// True when every expected item has at least one processable item in its stack of
		/// buildingWithItems; an empty list passes. Stack lookups use buildingWithItems' own
		/// definition, which matters when an auxiliary checks its employer's stocks.
		/// </summary>
		private bool HasAllExpectedItems(BuildingDefinition.StepEntry stepEntry, EmployerBuilding buildingWithItems)
		{
			if (stepEntry.expectedInputItems.Count == 0) return true;

			for (var i = 0; i < stepEntry.expectedInputItems.Count; i++)
			{
				var inputStackIndex = buildingWithItems.GetInputItemStackIndex(stepEntry.expectedInputItems[i]);
				if (buildingWithItems._inputItems[inputStackIndex].FirstOrDefault(ii => ii.CanProcess()) == null)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Filter for auxiliary candidates. The building must be Ready, of a listed auxiliary type,
		/// in an auxiliary-actuated step and unreserved; its production must not be disabled here;
		/// and it must offer work whose product fits and whose input this building holds.
		/// </summary>
		private bool CanWorkWithAuxiliary(Building potentialAuxiliaryBuilding, BuildingDefinition.StepEntry stepEntry)
		{
			if (potentialAuxiliaryBuilding.CurrentState != State.Ready) return false;
			if (!stepEntry.auxiliaryBuildings.Contains(potentialAuxiliaryBuilding.BuildingDefinition)) return false;
			if (potentialAuxiliaryBuilding.Step == BuildingDefinition.Step.None) return false;
			if (Owner.BuildingReservationManager.IsReserved(potentialAuxiliaryBuilding)) return false;
			if (potentialAuxiliaryBuilding.GetCurrentStepEntry().actuation != BuildingDefinition.Actuation.RequestedAsAuxiliary) return false;

			if (BuildingDefinition.canToggleIndividualAuxiliaries)
			{
				// The production designation comes from the auxiliary's chosen item, else its
				// pending item, else the default productionSelection this definition lists for
				// that building type; First throws when that type is not listed.
				var auxiliaryIpd = potentialAuxiliaryBuilding.ProductionItem ?? potentialAuxiliaryBuilding.PendingProductionItem ??
					BuildingDefinition.auxiliaryBuildings.First(e => e.building == potentialAuxiliaryBuilding.BuildingDefinition)
						.productionSelection;

				if (DisabledProduction.Contains(auxiliaryIpd.designation)) return false;
			}

			var auxiliaryTask = potentialAuxiliaryBuilding.GetDesiredAuxiliaryTask(this);

			if (auxiliaryTask == null) return false;

			if (auxiliaryTask.OutputItem)
			{
				switch (auxiliaryTask.Delivery)
				{
					case BuildingDefinition.ItemDeliveryMethod.AsOutput:
						var outputStackIndex = GetOutputItemStackIndex(auxiliaryTask.OutputItem);
						if (_outputItemStacks[outputStackIndex].Count + _bookedOutputStackSlots[outputStackIndex] >= ItemDefinition.maxStackSize) return false;
						break;
					case BuildingDefinition.ItemDeliveryMethod.AsInput:
						var inputStackIndex = GetInputItemStackIndex(auxiliaryTask.OutputItem);
						if (_inputItems[inputStackIndex].Count + _bookedInputSlots[inputStackIndex] >= ItemDefinition.maxStackSize) return false;
						break;
					case BuildingDefinition.ItemDeliveryMethod.None:
					// Let the code crash; more logically so there is an obvious breakage
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			if (auxiliaryTask.InputItem)
			{
				var neededInputStackIndex = GetInputItemStackIndex(auxiliaryTask.InputItem);
				var neededItem = _inputItems[neededInputStackIndex].FirstOrDefault(ii => ii.CanProcess());

				if (neededItem == null) return false;
			}

			return true;
		}

		/// <summary>
		/// Every condition must pass; a step with no conditions passes.
		/// </summary>
		private bool StepConditionsPass(BuildingDefinition.StepEntry stepEntry)
		{
			return stepEntry.conditions.All(StepConditionPasses);
		}

		/// <summary>
		/// HasAnyInputItem only looks at stack 0, while HasInputItem looks up the given item's
		/// stack. EmbeddedAmountNotFull passes while EmbededAmount is below embedCapacity, so 2 of
		/// 3 passes and 3 of 3 fails.
		/// </summary>
		private bool StepConditionPasses(BuildingDefinition.ConditionEntry conditionEntry)
		{
			switch (conditionEntry.condition)
			{
				case BuildingDefinition.Condition.None:
					return true;
				case BuildingDefinition.Condition.HasAnyInputItem:
					return _inputItems[0].Count > 0;
				case BuildingDefinition.Condition.HasInputItem:
					var neededInputItemIndex = GetInputItemStackIndex(conditionEntry.conditionItem);
					return _inputItems[neededInputItemIndex].Count > 0;
				case BuildingDefinition.Condition.CanSpawnUnit:
					return Owner.CanSpawnUnitWithinLimits();
				case BuildingDefinition.Condition.SelectedProductionItem:
					return ProductionItem == conditionEntry.conditionItem;
				case BuildingDefinition.Condition.AnySelectedProductionItem:
					return ProductionItem != null;
				case BuildingDefinition.Condition.TileSurfaceType:
					return Tile.CurrentSurface == conditionEntry.tileSurface;
				case BuildingDefinition.Condition.EmbeddedAmountNotFull:
					return EmbededAmount < BuildingDefinition.embedCapacity;
				default:
					throw new ArgumentOutOfRangeException(nameof(conditionEntry.condition), conditionEntry.condition, null);
			}
		}

		/// <summary>
		/// Rebuilds stock, booking and task collections for the new state. Everything is cleared
		/// first without releasing items, so callers drop or move stocked items before switching,
		/// as StartDeconstructing does. Constructing gets one stack and one delivery entry per
		/// required unit of each material, Deconstructing gets only reclaimable counts, and Ready
		/// gets input and output stacks plus a supply entry when supplies are wanted.
		/// </summary>
		protected override void StateSwitched(State oldState)
		{
			if (_inputItems == null)
			{
				// The lists are created once and reused by clearing on later switches.
				_inputItems = new List<List<Item>>();
				_bookedInputSlots = new List<int>();
				_outputItemStacks = new List<List<Item>>();
				_bookedOutputStackSlots = new List<int>();
				_deliveryTasks = new List<List<EmployerTaskSetup>>();
			}

			_inputItems.Clear();
			_bookedInputSlots.Clear();
			_outputItemStacks.Clear();
			_bookedOutputStackSlots.Clear();
			_neededMaterials = null;
			_reclaimableMaterials = null;
			_constructionTask = null;
			_deconstructionTask = null;
			_supplyDeliveryTask = null;
			_deliveryTasks.Clear();

			switch (CurrentState)
			{
				case State.Constructing:
					_neededMaterials = new List<int>();

					for (var i = 0; i < BuildingDefinition.constructionMaterials.Count; i++)
					{
						// A material needing 5 units gets a stack of capacity 5, five NoTaskSetup
						// delivery entries and a needed count of 5.
						_inputItems.Add(new List<Item>(BuildingDefinition.constructionMaterials[i].Item2));

						_deliveryTasks.Add(new List<EmployerTaskSetup>());
						for (var j = 0; j < BuildingDefinition.constructionMaterials[i].Item2; j++)
						{
							_deliveryTasks[i].Add(new NoTaskSetup());
						}

						_bookedInputSlots.Add(0);
						_neededMaterials.Add(BuildingDefinition.constructionMaterials[i].Item2);
					}

					_constructionTask = new NoTaskSetup();
					ConstructionPriority = ConstructionPriority.Normal;
					DeconstructionPriority = DeconstructionPriority.None;
					break;
				case State.Deconstructing:
					_deconstructionTask = new NoTaskSetup();
					_reclaimableMaterials = new List<int>();

					for (var i = 0; i < BuildingDefinition.deconstructionMaterials.Count; i++)
					{
						_reclaimableMaterials.Add(BuildingDefinition.deconstructionMaterials[i].Item2);
					}
					DeconstructionPriority = DeconstructionPriority.Normal;
					ConstructionPriority = ConstructionPriority.None;
					break;
				case State.Ready:
					if (BuildingDefinition.wantedSupplies != BuildingDefinition.SuppliedItem.None)
						_supplyDeliveryTask = new NoTaskSetup();
					switch (BuildingDefinition.inputItemUsage)
					{
						case BuildingDefinition.InputItemUsage.NormalInput:
							for (var i = 0; i < BuildingDefinition.inputItems.Count; i++)
							{
								_inputItems.Add(new List<Item>(ItemDefinition.maxStackSize));

								_deliveryTasks.Add(new List<EmployerTaskSetup>());
								for (var j = 0; j < ItemDefinition.maxStackSize; j++)
								{
									_deliveryTasks[i].Add(new NoTaskSetup());
								}

								_bookedInputSlots.Add(0);
							}
							break;
						case BuildingDefinition.InputItemUsage.ForStorage:
							_inputItems.Add(new List<Item>(ItemDefinition.maxStackSize));

							// The entry count is min(8, storageSpace): a storageSpace of 20 gives
							// 8 entries and 3 gives 3.
							_deliveryTasks.Add(new List<EmployerTaskSetup>());
							// We'll never want parallel storage tasks
							for (var k = 0; k < Mathf.Min(8, BuildingDefinition.storageSpace); k++)
							{
								_deliveryTasks[0].Add(new NoTaskSetup());
							}

							_bookedInputSlots.Add(0);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					switch (BuildingDefinition.outputItemUsage)
					{
						case BuildingDefinition.OutputItemUsage.None:
							break;
						case BuildingDefinition.OutputItemUsage.NormalOutput:
							for (var i = 0; i < BuildingDefinition.outputItems.Count; i++)
							{
								_outputItemStacks.Add(new List<Item>(ItemDefinition.maxStackSize));
								_bookedOutputStackSlots.Add(0);
							}
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					// A Ready building keeps neither a construction nor a deconstruction priority.
					ConstructionPriority = ConstructionPriority.None;
					DeconstructionPriority = DeconstructionPriority.None;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Promotes the queued entry holding originalTask to active with the accepting unit.
		/// Construction, deconstruction and operation entries store originalTask, but delivery and
		/// supply entries store actualTask, so the later finish, abort and cancel calls for
		/// deliveries are matched against the task the unit actually carries. A task not found here
		/// changes nothing.
		/// </summary>
		public void TaskAccepted([NotNull] Unit unit, [NotNull] Task originalTask, [CanBeNull] Task actualTask)
		{
			switch (CurrentState)
			{
				case State.Constructing:
					if ((_constructionTask is QueuedTaskSetup) &&
					    ((QueuedTaskSetup) _constructionTask).Task == originalTask)
					{
						_constructionTask = new ActiveTaskSetup(originalTask, unit);
						break;
					}
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if ((_deliveryTasks[i][j] is QueuedTaskSetup) &&
							    ((QueuedTaskSetup) _deliveryTasks[i][j]).Task == originalTask)
							{
								_deliveryTasks[i][j] = new ActiveTaskSetup(actualTask, unit);
								return;
							}
						}
					}
					break;
				case State.Deconstructing:
					if ((_deconstructionTask is QueuedTaskSetup) &&
					    ((QueuedTaskSetup)_deconstructionTask).Task == originalTask)
					{
						_deconstructionTask = new ActiveTaskSetup(originalTask, unit);
						break;
					}
					break;
				case State.Ready:
					if ((_supplyDeliveryTask is QueuedTaskSetup) &&
					    ((QueuedTaskSetup) _supplyDeliveryTask).Task == originalTask)
					{
						_supplyDeliveryTask = new ActiveTaskSetup(actualTask, unit);
						break;
					}
					for (var i = 0; i < _operationTasks.Length; i++)
					{
						if ((_operationTasks[i] is QueuedTaskSetup) &&
						    ((QueuedTaskSetup)_operationTasks[i]).Task == originalTask)
						{
							_operationTasks[i] = new ActiveTaskSetup(originalTask, unit);
							return;
						}
					}
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if ((_deliveryTasks[i][j] is QueuedTaskSetup) &&
							    ((QueuedTaskSetup)_deliveryTasks[i][j]).Task == originalTask)
							{
								_deliveryTasks[i][j] = new ActiveTaskSetup(actualTask, unit);
								return;
							}
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns the active entry holding task to NoTaskSetup and releases its booked stack
		/// space. A finished construction delivery leaves _neededMaterials alone, since that count
		/// dropped when the request was made. Supply entries are reset without any unbooking.
		/// </summary>
		public void TaskFinished(Task task)
		{
			switch (CurrentState)
			{
				case State.Constructing:
					if ((_constructionTask is ActiveTaskSetup) &&
					    ((ActiveTaskSetup)_constructionTask).Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						_constructionTask = new NoTaskSetup();
						break;
					}
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if ((_deliveryTasks[i][j] is ActiveTaskSetup) &&
							    ((ActiveTaskSetup)_deliveryTasks[i][j]).Task == task)
							{
								UnbookItemStacksAsNeededForTask(task);
								_deliveryTasks[i][j] = new NoTaskSetup();
								return;
							}
						}
					}
					break;
				case State.Deconstructing:
					if ((_deconstructionTask is ActiveTaskSetup) &&
					    ((ActiveTaskSetup)_deconstructionTask).Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						_deconstructionTask = new NoTaskSetup();
						break;
					}
					break;
				case State.Ready:
					if ((_supplyDeliveryTask is ActiveTaskSetup) &&
					    ((ActiveTaskSetup)_supplyDeliveryTask).Task == task)
					{
						_supplyDeliveryTask = new NoTaskSetup();
						break;
					}
					for (var i = 0; i < _operationTasks.Length; i++)
					{
						if ((_operationTasks[i] is ActiveTaskSetup) &&
						    ((ActiveTaskSetup) _operationTasks[i]).Task == task)
						{
							UnbookItemStacksAsNeededForTask(task);
							_operationTasks[i] = new NoTaskSetup();
							return;
						}
					}
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if ((_deliveryTasks[i][j] is ActiveTaskSetup) &&
							    ((ActiveTaskSetup)_deliveryTasks[i][j]).Task == task)
							{
								UnbookItemStacksAsNeededForTask(task);
								_deliveryTasks[i][j] = new NoTaskSetup();
								return;
							}
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Like TaskFinished, except that an aborted construction delivery adds one back to its
		/// material's needed count so a replacement gets requested. Destroying has no case in the
		/// switch and would throw, so it returns first.
		/// </summary>
		public void TaskAborted(Task task)
		{
			if (CurrentState == State.Destroying) return;
			
			switch (CurrentState)
			{
				case State.Constructing:
					if ((_constructionTask is ActiveTaskSetup) &&
					    ((ActiveTaskSetup)_constructionTask).Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						_constructionTask = new NoTaskSetup();
						break;
					}
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if ((_deliveryTasks[i][j] is ActiveTaskSetup) &&
							    ((ActiveTaskSetup)_deliveryTasks[i][j]).Task == task)
							{
								UnbookItemStacksAsNeededForTask(task);
								_deliveryTasks[i][j] = new NoTaskSetup();
								_neededMaterials[i]++;
								return;
							}
						}
					}
					break;
				case State.Deconstructing:
					if ((_deconstructionTask is ActiveTaskSetup) &&
					    ((ActiveTaskSetup)_deconstructionTask).Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						_deconstructionTask = new NoTaskSetup();
						break;
					}
					break;
				case State.Ready:
					if ((_supplyDeliveryTask is ActiveTaskSetup) &&
					    ((ActiveTaskSetup)_supplyDeliveryTask).Task == task)
					{
						_supplyDeliveryTask = new NoTaskSetup();
						break;
					}
					for (var i = 0; i < _operationTasks.Length; i++)
					{
						if ((_operationTasks[i] is ActiveTaskSetup) &&
						    ((ActiveTaskSetup)_operationTasks[i]).Task == task)
						{
							UnbookItemStacksAsNeededForTask(task);
							_operationTasks[i] = new NoTaskSetup();
							return;
						}
					}
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if ((_deliveryTasks[i][j] is ActiveTaskSetup) &&
							    ((ActiveTaskSetup)_deliveryTasks[i][j]).Task == task)
							{
								UnbookItemStacksAsNeededForTask(task);
								_deliveryTasks[i][j] = new NoTaskSetup();
								return;
							}
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Resets the queued entry holding task. A cancelled construction delivery gives its unit
		/// back to _neededMaterials, undoing the decrement made on request.
		/// </summary>
		public void TaskCancelled(Task task)
		{
			if (CurrentState == State.Destroying) return;

			switch (CurrentState)
			{
				case State.Constructing:
					if ((_constructionTask is QueuedTaskSetup) &&
					    ((QueuedTaskSetup)_constructionTask).Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						_constructionTask = new NoTaskSetup();
						break;
					}
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if ((_deliveryTasks[i][j] is QueuedTaskSetup) &&
							    ((QueuedTaskSetup)_deliveryTasks[i][j]).Task == task)
							{
								// Someone else if going to be interested in this task later on
								UnbookItemStacksAsNeededForTask(task);
								_deliveryTasks[i][j] = new NoTaskSetup();
								_neededMaterials[i]++;
								return;
							}
						}
					}
					if ((_supplyDeliveryTask is QueuedTaskSetup) &&
					    ((QueuedTaskSetup)_supplyDeliveryTask).Task == task)
					{
						_supplyDeliveryTask = new NoTaskSetup();
						break;
					}
					break;
				case State.Deconstructing:
					if ((_deconstructionTask is QueuedTaskSetup) &&
					    ((QueuedTaskSetup)_deconstructionTask).Task == task)
					{
						UnbookItemStacksAsNeededForTask(task);
						_deconstructionTask = new NoTaskSetup();
						break;
					}
					break;
				case State.Ready:
					if ((_supplyDeliveryTask is QueuedTaskSetup) &&
					    ((QueuedTaskSetup)_supplyDeliveryTask).Task == task)
					{
						_supplyDeliveryTask = new NoTaskSetup();
						break;
					}
					for (var i = 0; i < _operationTasks.Length; i++)
					{
						if ((_operationTasks[i] is QueuedTaskSetup) &&
						    ((QueuedTaskSetup)_operationTasks[i]).Task == task)
						{
							UnbookItemStacksAsNeededForTask(task);
							_operationTasks[i] = new NoTaskSetup();
							return;
						}
					}
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							if ((_deliveryTasks[i][j] is QueuedTaskSetup) &&
							    ((QueuedTaskSetup)_deliveryTasks[i][j]).Task == task)
							{
								UnbookItemStacksAsNeededForTask(task);
								_deliveryTasks[i][j] = new NoTaskSetup();
								return;
							}
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Withdraws every task the current state owns: active ones are aborted and queued ones
		/// cancelled. The entries themselves are not reset in this method.
		/// </summary>
		private void AbortAndCancelAllTasks()
		{
			switch (CurrentState)
			{
				case State.Constructing:
					switch (_constructionTask)
					{
						case ActiveTaskSetup activeTask:
							Owner.TaskManager.AbortActiveTask(activeTask.Task);
							break;
						case QueuedTaskSetup queuedTask:
							Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
							break;
						case NoTaskSetup noTask:
							break;
						default:
							throw new ArgumentOutOfRangeException(nameof(_constructionTask));
					}

					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							switch (_deliveryTasks[i][j])
							{
								case ActiveTaskSetup activeTask:
									Owner.TaskManager.AbortActiveTask(activeTask.Task);
									break;
								case QueuedTaskSetup queuedTask:
									Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
									break;
								case NoTaskSetup noTask:
									break;
								default:
									throw new ArgumentOutOfRangeException(nameof(_deliveryTasks));
							}
						}
					}
					break;
				case State.Deconstructing:
					switch (_deconstructionTask)
					{
						case ActiveTaskSetup activeTask:
							Owner.TaskManager.AbortActiveTask(activeTask.Task);
							break;
						case QueuedTaskSetup queuedTask:
							Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
							break;
						case NoTaskSetup noTask:
							break;
						default:
							throw new ArgumentOutOfRangeException(nameof(_constructionTask));
					}
					break;
				case State.Ready:
					for (var i = 0; i < _operationTasks.Length; i++)
						switch (_operationTasks[i])
					{
						case ActiveTaskSetup activeTask:
							Owner.TaskManager.AbortActiveTask(activeTask.Task);
							break;
						case QueuedTaskSetup queuedTask:
							Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
							break;
						case NoTaskSetup noTask:
							break;
						default:
							throw new ArgumentOutOfRangeException(nameof(_operationTasks));
					}
						
					for (var i = 0; i < _deliveryTasks.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							switch (_deliveryTasks[i][j])
							{
								case ActiveTaskSetup activeTask:
									Owner.TaskManager.AbortActiveTask(activeTask.Task);
									break;
								case QueuedTaskSetup queuedTask:
									Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
									break;
								case NoTaskSetup noTask:
									break;
								default:
									throw new ArgumentOutOfRangeException(nameof(_deliveryTasks));
							}
						}
					}

					if (BuildingDefinition.wantedSupplies != BuildingDefinition.SuppliedItem.None)
					{
						switch (_supplyDeliveryTask)
						{
							case ActiveTaskSetup activeTask:
								Owner.TaskManager.AbortActiveTask(activeTask.Task);
								break;
							case QueuedTaskSetup queuedTask:
								Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
								break;
							case NoTaskSetup noTask:
								break;
							default:
								throw new ArgumentOutOfRangeException(nameof(_supplyDeliveryTask));
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Reserves stack space for a task's expected result: one output slot when it makes an
		/// output item, one input slot when it brings an input item. In Constructing the input slot
		/// is indexed by construction material, in Ready by input item or slot 0 for storage; a
		/// Deconstructing task with input throws.
		/// </summary>
		private void BookItemStacksAsNeededForTask([NotNull] Task task)
		{
			if (task is ITaskWithPotentialOutput taskWithPotentialOutput && taskWithPotentialOutput.ProducesOutputItem)
			{
				var producedStackIndex = GetOutputItemStackIndex(taskWithPotentialOutput.ProducedOutputItem);
				_bookedOutputStackSlots[producedStackIndex]++;
			}

			if (task is ITaskWithPotentialInput taskWithPotentialInput && taskWithPotentialInput.ProducesInputItem)
			{
				switch (CurrentState)
				{
					case State.Constructing:
						var producedConstructionStackIndex = GetConstructionItemStackIndex(taskWithPotentialInput.ProducedInputItem);
						_bookedInputSlots[producedConstructionStackIndex]++;
						break;
					case State.Ready:
						switch (BuildingDefinition.inputItemUsage)
						{
							case BuildingDefinition.InputItemUsage.NormalInput:
								var producedInputStackIndex = GetInputItemStackIndex(taskWithPotentialInput.ProducedInputItem);
								_bookedInputSlots[producedInputStackIndex]++;
								break;
							case BuildingDefinition.InputItemUsage.ForStorage:
								_bookedInputSlots[0]++;
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
						break;
					case State.Deconstructing:
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Reverses BookItemStacksAsNeededForTask. When an output-making task reports no output
		/// item, the method returns before any input slot is touched. In Ready with normal input
		/// the count is never taken below zero.
		/// </summary>
		private void UnbookItemStacksAsNeededForTask([NotNull] Task task)
		{
			if (task is ITaskWithPotentialOutput taskWithPotentialOutput && taskWithPotentialOutput.ProducesOutputItem)
			{
				if (!taskWithPotentialOutput.ProducedOutputItem) return;
				
				var producedStackIndex = GetOutputItemStackIndex(taskWithPotentialOutput.ProducedOutputItem);
				_bookedOutputStackSlots[producedStackIndex]--;
			}

			if (task is ITaskWithPotentialInput taskWithPotentialInput && taskWithPotentialInput.ProducesInputItem)
			{
				switch (CurrentState)
				{
					case State.Constructing:
						var producedConstructionStackIndex = GetConstructionItemStackIndex(taskWithPotentialInput.ProducedInputItem);
						_bookedInputSlots[producedConstructionStackIndex]--;
						break;
					case State.Ready:
						switch (BuildingDefinition.inputItemUsage)
						{
							case BuildingDefinition.InputItemUsage.NormalInput:
								var producedInputStackIndex = GetInputItemStackIndex(taskWithPotentialInput.ProducedInputItem);
								if (_bookedInputSlots[producedInputStackIndex] != 0)
								{
									_bookedInputSlots[producedInputStackIndex]--;
								}
								break;
							case BuildingDefinition.InputItemUsage.ForStorage:
								_bookedInputSlots[0]--;
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
						break;
					case State.Deconstructing:
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Adds the item to its stack, then tells every item in that stack the stack index, the new
		/// count and its own position; the third of three items gets (stack, 3, 2). Items not
		/// listed in the definition fall into stack 0.
		/// </summary>
		public void StockInputItem([NotNull] Item item)
		{
			switch (CurrentState)
			{
				case State.Constructing:
					var constructionStackIndex = GetConstructionItemStackIndex(item.ItemDefinition);
					_inputItems[constructionStackIndex].Add(item);
					for (var i = 0; i < _inputItems[constructionStackIndex].Count; i++)
					{
						_inputItems[constructionStackIndex][i].StockedSiblingsChanged(constructionStackIndex, _inputItems[constructionStackIndex].Count, i);
					}
					InvokeSomethingChanged();
					break;
				case State.Ready:
					var inputStackIndex = GetInputItemStackIndex(item.ItemDefinition);
					_inputItems[inputStackIndex].Add(item);
					for (var i = 0; i < _inputItems[inputStackIndex].Count; i++)
					{
						_inputItems[inputStackIndex][i].StockedSiblingsChanged(inputStackIndex, _inputItems[inputStackIndex].Count, i);
					}
					InvokeSomethingChanged();
					break;
				case State.Deconstructing:
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Storage uses input stack 0 for any item type; the storageSpace limit is checked by the
		/// callers, not here.
		/// </summary>
		public void StockStorageItem([NotNull] Item item)
		{
			// Stocked to input but consumed by this action
			_inputItems[0].Add(item);
			for (var i = 0; i < _inputItems[0].Count; i++)
			{
				_inputItems[0][i].StockedSiblingsChanged(0, _inputItems[0].Count, i);
			}
			ItemsConsumed++;
			InvokeSomethingChanged();
		}

		/// <summary>
		/// Each item in the output stack is told its position and the new count, with 0 passed as
		/// the stack index.
		/// </summary>
		public void StockOutputItem([NotNull] Item item)
		{
			// Stock ProduceItem tasks onto output stack
			var outputStackIndex = GetOutputItemStackIndex(item.ItemDefinition);
			_outputItemStacks[outputStackIndex].Add(item);
			for (var i = 0; i < _outputItemStacks[outputStackIndex].Count; i++)
			{
				_outputItemStacks[outputStackIndex][i].StockedSiblingsChanged(0, _outputItemStacks[outputStackIndex].Count, i);
			}
			InvokeSomethingChanged();
		}

		/// <summary>
		/// The stack lookup follows the state: input items in Ready, construction materials
		/// otherwise. The remaining items are renumbered after the removal.
		/// </summary>
		public void RetrieveInputItem([NotNull] Item item)
		{
			var inputStackIndex = CurrentState == State.Ready
				? GetInputItemStackIndex(item.ItemDefinition)
				: GetConstructionItemStackIndex(item.ItemDefinition);
			_inputItems[inputStackIndex].Remove(item);
			for (var i = 0; i < _inputItems[inputStackIndex].Count; i++)
			{
				_inputItems[inputStackIndex][i].StockedSiblingsChanged(inputStackIndex, _inputItems[inputStackIndex].Count, i);
			}
			InvokeSomethingChanged();
		}

		public void RetrieveOutputItem([NotNull] Item item)
		{
			var outputStackIndex = GetOutputItemStackIndex(item.ItemDefinition);
			// A building with no output stacks maps every item to index 0, which is past the empty
			// list, so only the change event is raised.
			if (outputStackIndex >= _outputItemStacks.Count)
			{
				InvokeSomethingChanged();
				return;
			}
			_outputItemStacks[outputStackIndex].Remove(item);
			for (var i = 0; i < _outputItemStacks[outputStackIndex].Count; i++)
			{
				_outputItemStacks[outputStackIndex][i].StockedSiblingsChanged(0, _outputItemStacks[outputStackIndex].Count, i);
			}
			InvokeSomethingChanged();
		}

		public void RetrieveStorageItem([NotNull] Item item)
		{
			_inputItems[0].Remove(item);
			for (var i = 0; i < _inputItems[0].Count; i++)
			{
				_inputItems[0][i].StockedSiblingsChanged(0, _inputItems[0].Count, i);
			}
			InvokeSomethingChanged();
		}

		/// <summary>
		/// Ends the current step when a worker reports completion. Stats are recorded first, while
		/// Step still names the finished step, then the result is applied and the next step
		/// entered.
		/// </summary>
		public void DirectTaskCompleted([NotNull] Unit unit)
		{
			var stepEntry = GetCurrentStepEntry();
			RecordCompletedStepStats();
			PerformOperationResult(stepEntry);
			SwitchStep(stepEntry.nextStep);
		}

		/// <summary>
		/// True when any stack holds at least one item.
		/// </summary>
		public bool HasAnyMaterialForConstruction()
		{
			return _inputItems.Any(i => i.Count > 0);
		}

		/// <summary>
		/// Real consumption takes the last item of a randomly chosen non-empty stack and removes it
		/// from the world. Virtual consumption only lowers a random material that is still needed,
		/// for replaying progress without real items.
		/// </summary>
		public void ConsumeInputForConstruction(bool virtualConsumption)
		{
			if (virtualConsumption == false)
			{
				var selectedList = _inputItems.Where(i => i.Count > 0).ToList().GetRandom();
				var item = selectedList[selectedList.Count - 1];
				RetrieveInputItem(item);
				item.LeftOnGround();
				Owner.Items.RemoveItem(item, Items.RemovalReason.Consumed);
			}
			else
			{
				// There is a cheat in here, where the amount required is just tracked in a separate array
				var potentialIndicesList = new List<int>(_neededMaterials.Count);

				for (var i = 0; i < _neededMaterials.Count; i++)
				{
					if (_neededMaterials[i] > 0) potentialIndicesList.Add(i);
				}

				var selected = potentialIndicesList.GetRandom();
				_neededMaterials[selected]--;
			}
		}

		/// <summary>
		/// Picks a random material with units left; the real path spawns one item at that
		/// material's construction position and counts it down, the virtual path only counts it
		/// down. A building whose constructionCost is 0 reclaims nothing.
		/// </summary>
		public void ReclaimInputForDeconstruction(bool virtualReclamation)
		{
			if (virtualReclamation == false)
			{
				if (BuildingDefinition.constructionCost != 0)
				{
					var selected = _reclaimableMaterials.GetRandomIndex(i => i > 0);
					var item = BuildingDefinition.deconstructionMaterials[selected].Item1;
					Owner.Items.AddItem(item, Coord.HexShiftVisual(GetConstructionItemPositionOffset(item)), Items.AdditionReason.Unspecified);
					_reclaimableMaterials[selected]--;
				}
			}
			else
			{
				if (BuildingDefinition.constructionCost != 0)
				{
					var selected = _reclaimableMaterials.GetRandomIndex(i => i > 0);
					_reclaimableMaterials[selected]--;
				}
			}
		}

		/// <summary>
		/// Switching to Ready runs StateSwitched, which builds the Ready stock and task
		/// collections.
		/// </summary>
		public void Constructed()
		{
			SwitchState(State.Ready);
		}

		/// <summary>
		/// Removes the building from the world, not as a redeploy.
		/// </summary>
		public void Deconstructed()
		{
			Owner.Buildings.RemoveBuilding((Building)this, false);
		}

		/// <summary>
		/// Withdraws all construction work, notifies the task manager and drops stocked items, then
		/// either removes the building outright when construction can be cancelled at once, or
		/// switches to deconstruction carrying the progress across. The cast needs BuildProgress to
		/// be a ConstructionBuildProgress, which holds while constructing.
		/// </summary>
		public void CancelConstructing()
		{
			AbortAndCancelAllTasks();
			Owner.TaskManager.BuildingBeingAltered((Building)this);
			LeaveAllItemsOnGround(false);

			var constructionProgress = (ConstructionBuildProgress) BuildProgress;

			if (constructionProgress.CanCancelImmediately())
			{
				Owner.Buildings.RemoveBuilding((Building)this, false);
				return;
			}

			SwitchState(State.Deconstructing);

			((DeconstructionBuildProgress) BuildProgress).ProgressFromSwapped(constructionProgress);

			// One virtual reclamation per completed stage: at stage 2, two random materials are
			// each counted down by one.
			for (var i = 0; i < BuildProgress.Stage; i++)
			{
				ReclaimInputForDeconstruction(true);
			}
			InvokeSomethingChanged();
		}

		/// <summary>
		/// Tasks are withdrawn and workers dismissed before the step is cleared, and items are
		/// dropped before SwitchState, because StateSwitched empties the stock lists without
		/// releasing their items.
		/// </summary>
		public void StartDeconstructing()
		{
			AbortAndCancelAllTasks();
			DismissAllWorkers();
			Owner.TaskManager.BuildingBeingAltered((Building)this);
			SwitchStep(BuildingDefinition.Step.None);
			LeaveAllItemsOnGround(false);
			SwitchState(State.Deconstructing);
		}

		/// <summary>
		/// Returns straight to Ready when deconstruction can be undone at once. Otherwise it
		/// switches to Constructing, carries progress across, lowers one needed material per
		/// completed stage and then picks up matching items lying on the tile; unlike
		/// CancelConstructing, no items are dropped here.
		/// </summary>
		public void CancelDeconstructing()
		{
			AbortAndCancelAllTasks();
			Owner.TaskManager.BuildingBeingAltered((Building)this);

			var deconstructionProgress = (DeconstructionBuildProgress)BuildProgress;

			if (deconstructionProgress.CanCancelImmediately())
			{
				SwitchState(State.Ready);
				return;
			}

			SwitchState(State.Constructing);

			((ConstructionBuildProgress) BuildProgress).ProgressFromSwapped(deconstructionProgress);

			for (var i = 0; i < BuildProgress.Stage; i++)
			{
				ConsumeInputForConstruction(true);
			}

			SuckUpCompatibleItemsFromGround();
			InvokeSomethingChanged();
		}

		/// <summary>
		/// Releases every stocked input and output item: the task manager and every unit are told
		/// the item is changing, then it is put on the ground. Each list is emptied only after its
		/// inner loop so the indices stay valid while iterating.
		/// </summary>
		private void LeaveAllItemsOnGround(bool checkToFixLinks)
		{
			for (var i = 0; i < _inputItems.Count; i++)
			{
				for (var j = 0; j < _inputItems[i].Count; j++)
				{
					// Messes with the next one, so we have to separate it into another loop
					Owner.TaskManager.ItemBeingAltered(_inputItems[i][j]);
					foreach (var unit in Owner.Units.Entities)
					{
						unit.ItemAltered(_inputItems[i][j]);
					}
					_inputItems[i][j].LeftOnGround();
				}

				_inputItems[i].Clear();
			}

			for (var i = 0; i < _outputItemStacks.Count; i++)
			{
				for (var j = 0; j < _outputItemStacks[i].Count; j++)
				{
					// Messes with the next one, so we have to separate it into another loop
					Owner.TaskManager.ItemBeingAltered(_outputItemStacks[i][j]);
					foreach (var unit in Owner.Units.Entities)
					{
						unit.ItemAltered(_outputItemStacks[i][j]);
					}
					_outputItemStacks[i][j].LeftOnGround();
				}

				_outputItemStacks[i].Clear();
			}
			
			if (checkToFixLinks) CheckThatItemsAreLinkedProperly();
		}

		/// <summary>
		/// Moves matching loose items on the building's tile into its stacks, taking reserved items
		/// only when their reserver gives them up. Each item must fit its stack counting booked
		/// slots; during construction it must also still be needed, and taking it lowers the needed
		/// count. A building being deconstructed takes nothing.
		/// </summary>
		private void SuckUpCompatibleItemsFromGround()
		{
			var potentialItems = Owner.Items.GetAllAt(TileCoord)?.Where(i => i.CurrentState == Item.State.OnGround).ToList();    // State needed to rule out reserved ones
			if (potentialItems == null) return;

			switch (CurrentState)
			{
				case State.Constructing:
					foreach (var item in potentialItems)
					{
						var neededItemDefinition = BuildingDefinition.constructionMaterials.FirstOrDefault(ii => ii.Item1 == item.ItemDefinition);

						if (neededItemDefinition.Item1 != null)
						{
							var constructionInputStackIndex = GetConstructionMaterialInputItemStackIndex(neededItemDefinition.Item1);

							if (_inputItems[constructionInputStackIndex].Count + _bookedInputSlots[constructionInputStackIndex] >= ItemDefinition.maxStackSize) continue;
							if (_neededMaterials[constructionInputStackIndex] == 0) continue;

							var reserver = Owner.ItemReservationManager.GetReserver(item);
							if (reserver == null || reserver.RelinquishItem())
							{
								item.StockedToBuildingAsInput((Building)this, Coord.HexShiftVisual(GetConstructionItemPositionOffset(item.ItemDefinition)));
								StockInputItem(item);
								_neededMaterials[constructionInputStackIndex]--;
							}
						}
					}

					break;
				case State.Ready:
					foreach (var item in potentialItems)
					{
						switch (BuildingDefinition.inputItemUsage)
						{
							case BuildingDefinition.InputItemUsage.NormalInput:
								var potentialInputItemDefinition = BuildingDefinition.inputItems.FirstOrDefault(ii => ii.item == item.ItemDefinition);

								if (potentialInputItemDefinition != null)
								{
									var inputStackIndex = GetInputItemStackIndex(item.ItemDefinition);

									if (_inputItems[inputStackIndex].Count + _bookedInputSlots[inputStackIndex] >= ItemDefinition.maxStackSize) continue;

									var reserver = Owner.ItemReservationManager.GetReserver(item);
									if (reserver == null || reserver.RelinquishItem())
									{
										item.StockedToBuildingAsInput((Building)this, Coord.HexShiftVisual(GetInputItemPositionOffset(item.ItemDefinition)));
										StockInputItem(item);
									}
								}
								break;
							case BuildingDefinition.InputItemUsage.ForStorage:
								if (StorableItem != item.ItemDefinition) continue;

								if (_inputItems[0].Count + _bookedInputSlots[0] >= BuildingDefinition.storageSpace) continue;
								
								var reserverForInput = Owner.ItemReservationManager.GetReserver(item);
								if (reserverForInput == null || reserverForInput.RelinquishItem())
								{
									item.StockedToBuildingAsStorage((Building)this, Coord);
									StockStorageItem(item);
								}
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
					}
					break;
				case State.Deconstructing:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Tells each unit in a slot that the building is changing; the slot arrays are not cleared
		/// here.
		/// </summary>
		private void DismissAllWorkers()
		{
			for (var i = 0; i < _slots.Length; i++)
			{
				if (_slotWorkers[i] == null) continue;

				_slotWorkers[i].BuildingAltered(this);
			}
		}

		/// <summary>
		/// Sets the new storable item and, in Ready, withdraws every storage delivery; items
		/// already stored are not touched.
		/// </summary>
		public void ChangeStorageItem(ItemDefinition newStorableItem)
		{
			StorableItem = newStorableItem;

			if (CurrentState == State.Ready)
			{
			    for (var i = 0; i < _deliveryTasks[0].Count; i++)
			    {
			        switch (_deliveryTasks[0][i])
			        {
			            case ActiveTaskSetup activeTask:
			                Owner.TaskManager.AbortActiveTask(activeTask.Task);
			                break;
			            case QueuedTaskSetup queuedTask:
			                Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
			                break;
			            case NoTaskSetup noTask:
			                break;
			            default:
			                throw new ArgumentOutOfRangeException();
			        }
			    }
			}
		}

		/// <summary>
		/// Only valid for a slot with a queued or active task; an idle slot throws, so
		/// IsTaskSelected is the check to make first.
		/// </summary>
		[Pure, NotNull]
		public string GetCurrentTaskString(int slotIndex)
		{
			switch (_operationTasks[slotIndex])
			{
				case ActiveTaskSetup activeTask:
					return activeTask.Task.DescriptionString;
				case QueuedTaskSetup queuedTask:
					return queuedTask.Task.DescriptionString;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// The slot must belong to this building; otherwise FindIndex returns -1 and the array
		/// write throws.
		/// </summary>
		public void OccupyingSlot([NotNull] Unit worker, [NotNull] BuildingSlot buildingSlot)
		{
			var index = Array.FindIndex(_slots, s => s == buildingSlot);
			_slotWorkers[index] = worker;
		}

		/// <summary>
		/// Ignored while Destroying; otherwise the slot's worker is cleared.
		/// </summary>
		public void FreeingSlot(Unit worker, BuildingSlot buildingSlot)
		{
			if (CurrentState == State.Destroying) return;
			
			var index = Array.FindIndex(_slots, s => s == buildingSlot);
			_slotWorkers[index] = null;
		}

		/// <summary>
		/// Answers whether the unit in the slot should keep working, which is simply the slot's
		/// enabled flag; a slot of another building throws.
		/// </summary>
		public bool ShouldContinueWorking([NotNull] Unit worker, [NotNull] BuildingSlot buildingSlot)
		{
			for (var i = 0; i < _slots.Length; i++)
			{
				if (_slots[i] == buildingSlot) return _slotEnabled[i];
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Only flips the flag; a queued task of the slot is cancelled at the next requested-step
		/// check.
		/// </summary>
		public void DisableSlot(int slotIndex)
		{
			_slotEnabled[slotIndex] = false;
		}

		public void EnableSlot(int slotIndex)
		{
			_slotEnabled[slotIndex] = true;
		}

		[Pure]
		public bool IsSlotEnabled(int slotIndex)
		{
			return _slotEnabled[slotIndex];
		}

		[Pure]
		public bool IsTaskSelected(int slotIndex)
		{
			return !(_operationTasks[slotIndex] is NoTaskSetup);
		}

		/// <summary>
		/// Counts items per definition in stack 0, where storage keeps its items.
		/// </summary>
		[Pure]
		public List<(ItemDefinition, int)> GetStoredItems()
		{
			return _inputItems[0].CountDistinctFrom(i => i.ItemDefinition, true);
		}

		/// <summary>
		/// Per construction material: the item, the required count, the stocked count, the booked
		/// count and the count still to request. Only valid while Constructing, since
		/// _neededMaterials exists only then.
		/// </summary>
		[Pure]
		public List<(ItemDefinition, int, int, int, int)> GetNeededConstructionMaterials()
		{
			var list = new List<(ItemDefinition, int, int, int, int)>(BuildingDefinition.constructionMaterials.Count);
			for (var i = 0; i < BuildingDefinition.constructionMaterials.Count; i++)
			{
				list.Add((BuildingDefinition.constructionMaterials[i].Item1, BuildingDefinition.constructionMaterials[i].Item2,
					_inputItems[i].Count, _bookedInputSlots[i], _neededMaterials[i]));
			}
			return list;
		}

		/// <summary>
		/// Per deconstruction material: the item, the full amount and the amount left to reclaim;
		/// only valid while Deconstructing.
		/// </summary>
		[Pure]
		public List<(ItemDefinition, int, int)> GetReclaimableConstructionMaterials()
		{
			var list = new List<(ItemDefinition, int, int)>(BuildingDefinition.constructionMaterials.Count);
			for (var i = 0; i < BuildingDefinition.deconstructionMaterials.Count; i++)
			{
				list.Add((BuildingDefinition.deconstructionMaterials[i].Item1, BuildingDefinition.deconstructionMaterials[i].Item2,
					_reclaimableMaterials[i]));
			}
			return list;
		}

		/// <summary>
		/// Enters newStep and resets its timing. Automated steps get a fresh duration from
		/// GetDuration, progression 0 and their startup action, such as consuming an input item;
		/// other steps get progression -1 so their progress reads 0. The animation becomes the
		/// step's custom one or Idling, and the timer is zeroed so the next frame's checks run at
		/// once.
		/// </summary>
		private void SwitchStep(BuildingDefinition.Step newStep, bool sendEvent = true)
		{
			Step = newStep;
			
			if (Step != BuildingDefinition.Step.None)
			{
				var newStepEntry = GetCurrentStepEntry();

				if (newStepEntry.actuation == BuildingDefinition.Actuation.AutomatedTimed)
				{
					_stepTimeDuration = GetCurrentStepEntry().GetDuration();
					_stepTimeLeft = _stepTimeDuration;
					_stepProgression = 0;

					DoAutomationStartup(newStepEntry);
					QuickAnimator.SwitchAnimation(newStepEntry.customAnimation != ""
						? newStepEntry.customAnimation
						: "Idling");
				}
				else
				{
					_stepTimeDuration = 0;
					_stepTimeLeft = 0;
					_stepProgression = -1;

					QuickAnimator.SwitchAnimation(newStepEntry.customAnimation != ""
						? newStepEntry.customAnimation
						: "Idling");
				}
			}
			else
			{
				QuickAnimator.SwitchAnimation("Idling");
			}

			if (sendEvent) InvokeSomethingChanged();
			_taskCheckTimer = 0f;
		}

		/// <summary>
		/// Applies the effect a finished step has; None does nothing and any unlisted value throws.
		/// SpawnUnit adds a villager at a small offset of -0.3 on the second axis from the
		/// building's position.
		/// </summary>
		private void PerformOperationResult(BuildingDefinition.StepEntry stepEntry)
		{
			switch (stepEntry.operationResult)
			{
				case BuildingDefinition.OperationResult.IncreaseHappiness:
					HappinessIncreasedFromOperation();
					break;
				case BuildingDefinition.OperationResult.IncreaseKnowledge:
					Owner.IncreaseKnowledge();
					break;
				case BuildingDefinition.OperationResult.SpawnUnit:
					Owner.Units.AddUnit(DefinitionManager.Instance.unitDefinitions.GetDefinition(UnitDefinition.Designation.Villager),
						Coord.HexShiftVisual(new QuickCoord.Coord(0f, -0.3f)));
					UnitsSpawned++;
					break;
				case BuildingDefinition.OperationResult.RecordPendingProduction:
					PendingProductionItem = ProductionItem;
					break;
				case BuildingDefinition.OperationResult.ClearPendingProduction:
					PendingProductionItem = null;
					break;
				case BuildingDefinition.OperationResult.IncreaseEmbeddedAmount:
					EmbededAmount++;
					break;
				case BuildingDefinition.OperationResult.None:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// ConsumeInputItem removes the last item of input stack 0 from the world as the step
		/// starts. The stack must hold at least one item, and the remaining items are not
		/// renumbered.
		/// </summary>
		private void DoAutomationStartup(BuildingDefinition.StepEntry stepEntry)
		{
			switch (stepEntry.automaticStartup)
			{
				case BuildingDefinition.AutomaticStartup.None:
					break;
				case BuildingDefinition.AutomaticStartup.ConsumeInputItem:
					var items = _inputItems[0];
					var item = items[items.Count - 1];
					items.RemoveAt(items.Count - 1);
					item.LeftOnGround();
					Owner.Items.RemoveItem(item, Items.RemovalReason.Consumed);
					ItemsConsumed++;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Counts one consumed item when the finished step needs an input and one produced item
		/// when its output resolves to an item.
		/// </summary>
		private void RecordCompletedStepStats()
		{
			if (Step == BuildingDefinition.Step.None) return;
			
			var doneStepEntry = GetCurrentStepEntry();

			if (doneStepEntry.neededInputItem != null)
				ItemsConsumed++;

			if (GetProducedOutputItem(doneStepEntry) != null)
				ItemsProduced++;
		}

		/// <summary>
		/// Clothing wears out with time at the owner's clothing usage speed; at speed 0.1 one unit
		/// lasts for deltaTime totalling 10. Tools wear out only in SpendWorkEfficiency. The amount
		/// may end a little below zero.
		/// </summary>
		private void UseSupplies(float deltaTime)
		{
			switch (BuildingDefinition.wantedSupplies)
			{
				case BuildingDefinition.SuppliedItem.Clothing:
					if (SupplyAmount > 0f)
						SupplyAmount -= deltaTime * Owner.GetClothingUsageSpeed();
					break;
				case BuildingDefinition.SuppliedItem.None:
				case BuildingDefinition.SuppliedItem.Tools:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// A step with one sprite uses it throughout; an automated step with several shows the
		/// sprite for its current progression, so progression 1 picks the second. Each sprite is
		/// resolved for the pending production item.
		/// </summary>
		[Pure, CanBeNull]
		public Sprite GetStepSprite()
		{
			if (Step == BuildingDefinition.Step.None) return null;
			var stepEntry = GetCurrentStepEntry();

			if (stepEntry.stepSprites.Count == 0) return null;
			if (stepEntry.stepSprites.Count == 1) return stepEntry.stepSprites[0].GetSpriteFor(PendingProductionItem);

			switch (stepEntry.actuation)
			{
				case BuildingDefinition.Actuation.AutomatedTimed:
					return stepEntry.stepSprites[_stepProgression].GetSpriteFor(PendingProductionItem);
				case BuildingDefinition.Actuation.RequestedAsAuxiliary:
				case BuildingDefinition.Actuation.Requested:
					return stepEntry.stepSprites[0].GetSpriteFor(PendingProductionItem);
				case BuildingDefinition.Actuation.Passive:
				default:
					throw new NotImplementedException($"Don't know how to get extra sprites for {stepEntry.actuation} actuation");
			}
		}

		[Pure, NotNull]
		public string GetUnitOperationAnimation()
		{
			return GetCurrentStepEntry().unitAnimation;
		}

		[Pure, CanBeNull]
		public Unit GetWorkerInSlot(int slotIndex)
		{
			return _slotWorkers[slotIndex];
		}

		/// <summary>
		/// Choosing the same item does nothing. When the current step may be abandoned, the pending
		/// item is dropped, the task manager is told the building changed with a production-changed
		/// reason, and the building returns to no step.
		/// </summary>
		public void ChangeProductionItem(ItemDefinition newProductionItem)
		{
			if (newProductionItem == ProductionItem) return;

			ProductionItem = newProductionItem;

			if (Step != BuildingDefinition.Step.None && GetCurrentStepEntry().canAbandonEarlyToChangeProducedItem)
			{
				PendingProductionItem = null;
				Owner.TaskManager.BuildingBeingAltered((Building)this, new BuildingProductionChangedTaskAbortReason((Building)this));
				SwitchStep(BuildingDefinition.Step.None);
			}
		}

		/// <summary>
		/// Processing spot for the access layout, shifted by the definition's
		/// operationLocationOffset.
		/// </summary>
		[Pure]
		public QuickCoord.Coord GetProcessingPositionVisualOffset()
		{
			var baseLocation = new QuickCoord.Coord(
				DefinitionManager.Instance.buildingLocations.GetLocation(BuildingDefinition.accessLayout, BuildingLocations.Location.Processing, 0, 1)
				);

			return baseLocation.HexShiftVisual(BuildingDefinition.operationLocationOffset);
		}

		/// <summary>
		/// Waiting spot for the given slot, out of as many spots as the building has slots.
		/// </summary>
		[Pure]
		public QuickCoord.Coord GetWaitingPositionOffset(int slotIndex)
		{
			return new QuickCoord.Coord(DefinitionManager.Instance.buildingLocations.GetLocation(BuildingDefinition.accessLayout, BuildingLocations.Location.Waiting,
					slotIndex, _slots.Length));
		}

		/// <summary>
		/// One input spot per input stack, indexed like the stacks.
		/// </summary>
		[Pure]
		public QuickCoord.Coord GetInputItemPositionOffset([NotNull] ItemDefinition itemDefinition)
		{
			var stackIndex = GetInputItemStackIndex(itemDefinition);
			return new QuickCoord.Coord(DefinitionManager.Instance.buildingLocations.GetLocation(BuildingDefinition.accessLayout,
					BuildingLocations.Location.Input, stackIndex, BuildingDefinition.inputItems.Count));
		}

		/// <summary>
		/// One input spot per construction material, indexed like constructionMaterials.
		/// </summary>
		[Pure]
		public QuickCoord.Coord GetConstructionItemPositionOffset([NotNull] ItemDefinition itemDefinition)
		{
			var stackIndex = GetConstructionItemStackIndex(itemDefinition);
			return new QuickCoord.Coord(DefinitionManager.Instance.buildingLocations.GetLocation(BuildingDefinition.accessLayout,
				BuildingLocations.Location.Input, stackIndex, BuildingDefinition.constructionMaterials.Count));
		}

		[Pure]
		public QuickCoord.Coord GetOutputItemPositionOffset()
		{
			return new QuickCoord.Coord(DefinitionManager.Instance.buildingLocations.GetLocation(BuildingDefinition.accessLayout,
					BuildingLocations.Location.Output, 0, 1));
		}

		/// <summary>
		/// Effects of the current step, or null when the building is not Ready or has no step.
		/// </summary>
		[Pure, CanBeNull]
		public List<EffectSetup> GetEffects()
		{
			if (CurrentState != State.Ready) return null;
			if (Step == BuildingDefinition.Step.None) return null;
			var stepEntry = GetCurrentStepEntry();
			return stepEntry.effects;
		}

		public void TriggerEffectBurst()
		{
			EffectBurstTriggered?.Invoke();
		}

		/// <summary>
		/// Marks this frame as operated and sets progression 0 and the remaining time from the
		/// caller, with the duration taken from the current step, so GetCurrentStepProgress reports
		/// the operator's progress.
		/// </summary>
		public void BeingOperated(float timeLeft, float duration)
		{
			Operated = true;
			_stepProgression = 0;
			_stepTimeLeft = timeLeft;
			_stepTimeDuration = GetCurrentStepEntry().GetDuration();
		}

		/// <summary>
		/// Returns the owner's productivity, raised while tools last: productivity 1 with
		/// extraToolEfficiency 0.5 gives 1.5. The same call wears the tools down by deltaTime times
		/// the tool usage speed, so the result must be used.
		/// </summary>
		[MustUseReturnValue]
		public float SpendWorkEfficiency(float deltaTime)
		{
			var productivity = Owner.Productivity;

			if (BuildingDefinition.wantedSupplies == BuildingDefinition.SuppliedItem.Tools &&
			    SupplyAmount > 0f)
			{
				productivity *= 1f + DefinitionManager.Instance.globalValues.extraToolEfficiency;
				SupplyAmount -= deltaTime * Owner.GetToolUsageSpeed();
			}

			return productivity;
		}

		/// <summary>
		/// Whole step length, progressions times one progression's duration.
		/// </summary>
		[Pure]
		public float GetCurrentStepDuration()
		{
			var stepEntry = GetCurrentStepEntry();
			return stepEntry.progressions * _stepTimeDuration;
		}

		/// <summary>
		/// Fraction of the step done. With progressions 3, a duration of 2, progression 1 and 0.5
		/// left, it is (2 + 1.5) / 6, about 0.58; a non-automated step reads 0.
		/// </summary>
		[Pure]
		public float GetCurrentStepProgress()
		{
			if (_stepProgression == -1) return 0;
			var stepEntry = GetCurrentStepEntry();
			return (_stepProgression * _stepTimeDuration + (_stepTimeDuration - _stepTimeLeft))
					/ (stepEntry.progressions * _stepTimeDuration);
		}

		public void SetOperationOffset(QuickCoord.TileCoord newOffset)
		{
			OperationOffset = newOffset;
			InvokeSomethingChanged();
		}

		/// <summary>
		/// DisabledProduction exists only when the definition allows toggling auxiliaries. Remove
		/// takes out one occurrence, while DisableProduction adds without checking for duplicates.
		/// </summary>
		public void EnableProduction([NotNull] ItemDefinition item)
		{
			DisabledProduction.Remove(item.designation);
		}

		public void DisableProduction([NotNull] ItemDefinition item)
		{
			DisabledProduction.Add(item.designation);
		}

		/// <summary>
		/// One delivery adds one whole unit of supply.
		/// </summary>
		public void SupplyItemDelivered()
		{
			SupplyAmount += 1f;
		}

		/// <summary>
		/// Clears the flag and, in Ready, withdraws a queued or active supply delivery.
		/// </summary>
		public void DisableSupplyItemDelivery()
		{
			SupplyItemDeliveryEnabled = false;
			if (CurrentState == State.Ready)
			{
				switch (_supplyDeliveryTask)
				{
					case ActiveTaskSetup activeTask:
						Owner.TaskManager.AbortActiveTask(activeTask.Task);
						break;
					case QueuedTaskSetup queuedTask:
						Owner.TaskManager.CancelQueuedTask(queuedTask.Task);
						break;
					case NoTaskSetup noTask:
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(_supplyDeliveryTask));
				}
			}
		}

		/// <summary>
		/// Only sets the flag; the next Ready frame may request a delivery.
		/// </summary>
		public void EnableSupplyItemDelivery()
		{
			SupplyItemDeliveryEnabled = true;
		}

		/// <summary>
		/// Stores the priority and pushes it to the current state's queued and active tasks.
		/// </summary>
		public void SetConstructionPriority(ConstructionPriority newPriority)
		{
			ConstructionPriority = newPriority;
			UpdateAllTaskPriority();
		}

		public void SetDeconstructionPriority(DeconstructionPriority newPriority)
		{
			DeconstructionPriority = newPriority;
			UpdateAllTaskPriority();
		}

		/// <summary>
		/// Construction updates the build task and every material delivery entry; deconstruction
		/// updates only its task.
		/// </summary>
		private void UpdateAllTaskPriority()
		{
			switch (CurrentState)
			{
				case State.Constructing:
					var constructionPriority = ConstructionPriorityToTaskPriority(ConstructionPriority);
					UpdateTaskPriority(_constructionTask, constructionPriority);
					for (var i = 0; i < BuildingDefinition.constructionMaterials.Count; i++)
					{
						for (var j = 0; j < _deliveryTasks[i].Count; j++)
						{
							UpdateTaskPriority(_deliveryTasks[i][j], constructionPriority);
						}
					}
					break;
				case State.Ready:
					throw new NotImplementedException();
				case State.Deconstructing:
					var deconstructionPriority = DeconstructionPriorityToTaskPriority(DeconstructionPriority);
					UpdateTaskPriority(_deconstructionTask, deconstructionPriority);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Maps a construction priority to the task priority; None throws, so None must be replaced
		/// before tasks are requested.
		/// </summary>
		public static TaskPriority ConstructionPriorityToTaskPriority(ConstructionPriority constructionPriority)
		{
			switch (constructionPriority)
			{
				case ConstructionPriority.Normal:
					return TaskPriority.Normal;
				case ConstructionPriority.High:
					return TaskPriority.High;
				case ConstructionPriority.Highest:
					return TaskPriority.Highest;
				case ConstructionPriority.None:
				default:
					throw new ArgumentOutOfRangeException(nameof(constructionPriority), constructionPriority, null);
			}
		}

		/// <summary>
		/// Same mapping for deconstruction; None throws as well.
		/// </summary>
		public static TaskPriority DeconstructionPriorityToTaskPriority(DeconstructionPriority deconstructionPriority)
		{
			switch (deconstructionPriority)
			{
				case DeconstructionPriority.Normal:
					return TaskPriority.Normal;
				case DeconstructionPriority.High:
					return TaskPriority.High;
				case DeconstructionPriority.Highest:
					return TaskPriority.Highest;
				case DeconstructionPriority.None:
				default:
					throw new ArgumentOutOfRangeException(nameof(deconstructionPriority), deconstructionPriority, null);
			}
		}

		/// <summary>
		/// Changes the priority of a queued or active task; an idle entry is left alone.
		/// </summary>
		private void UpdateTaskPriority(EmployerTaskSetup taskSetup, TaskPriority taskPriority)
		{
			switch (taskSetup)
			{
				case QueuedTaskSetup queuedTask:
					Owner.TaskManager.ChangeTaskPriority(queuedTask.Task, taskPriority);
					break;
				case ActiveTaskSetup activeTask:
					Owner.TaskManager.ChangeTaskPriority(activeTask.Task, taskPriority);
					break;
				case NoTaskSetup noTask:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(taskSetup));
			}
		}

		/// <summary>
		/// Index of the item in inputItems; an unlisted item returns 0 and so shares stack 0
		/// instead of failing.
		/// </summary>
		private int GetInputItemStackIndex([NotNull] ItemDefinition itemDefinition)
		{
			var inputs = BuildingDefinition.inputItems;
			for (var i = 0; i < inputs.Count; i++)
			{
				if (inputs[i].item == itemDefinition) return i;
			}

			return 0;
		}

		/// <summary>
		/// Index in constructionMaterials, with unlisted items falling back to 0.
		/// </summary>
		private int GetConstructionMaterialInputItemStackIndex([NotNull] ItemDefinition itemDefinition)
		{
			var constructionMaterials = BuildingDefinition.constructionMaterials;
			for (var i = 0; i < constructionMaterials.Count; i++)
			{
				if (constructionMaterials[i].Item1 == itemDefinition) return i;
			}

			return 0;
		}

		/// <summary>
		/// Index in outputItems, with unlisted items falling back to 0.
		/// </summary>
		private int GetOutputItemStackIndex([NotNull] ItemDefinition itemDefinition)
		{
			var outputs = BuildingDefinition.outputItems;
			for (var i = 0; i < outputs.Count; i++)
			{
				if (outputs[i].item == itemDefinition) return i;
			}

			return 0;
		}

		/// <summary>
		/// Index in constructionMaterials, with unlisted items falling back to 0.
		/// </summary>
		private int GetConstructionItemStackIndex([NotNull] ItemDefinition itemDefinition)
		{
			var constructionMaterials = BuildingDefinition.constructionMaterials;
			for (var i = 0; i < constructionMaterials.Count; i++)
			{
				if (constructionMaterials[i].Item1 == itemDefinition) return i;
			}

			return 0;
		}

		private void OnSomethingInAnimatorChanged()
		{
			InvokeSomethingChanged();
		}

		/// <summary>
		/// Hands out the live lists themselves; changes made through them skip booking and sibling
		/// updates.
		/// </summary>
		public List<List<Item>> __InputItems => _inputItems;
		public List<int> __BookedInputSlots => _bookedInputSlots;
		/// <summary>
		/// Rebuilds this building in its current state; the building Redeploy returns is discarded
		/// here.
		/// </summary>
		public void __Redeploy()
		{
			Redeploy(CurrentState);
		}
	}
}
