/*
 * Drives one unit of the town simulation as a state machine over command objects. Each live frame,
 * ManagedUpdate passes the current command to a type switch that runs one Process method. Most
 * Process methods advance a walk or a timed action and, when it ends, hand over to the next
 * command of a chain such as fetch, pick up, carry and drop. Every change of command goes through
 * SwitchCommand, which settles the old task with the task manager according to a TaskAction,
 * releases the old command's reservations, takes the new ones and reports readiness for work. The
 * task manager talks back through TaskDesired, TaskDoable, TaskAssigned, TaskAborted,
 * TaskSwapWantedTo and RelinquishItem. The carried item, the shared check timer and horde
 * membership are the state that outlives single commands and is saved with the unit.
 */
using System;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MicroTown
{
	/// <summary>
	/// Only members tagged Save or SaveExternal carry state through a save. The world object has
	/// neither tag here, so OnLoaded rebuilds it through Initialize instead of restoring it.
	/// </summary>
	[Saveable]
	public class Unit : AnimatingUnit
	{
		/// <summary>
		/// Tells SwitchCommand how to settle the task of the command it leaves. Complete and Abort
		/// report to the task manager, while Keep, NotExpecting and ExpectingAborted leave the task
		/// as it is. ExpectingJustAssigned has no case there, so it reaches the throwing default
		/// whenever the old command carries a task; it can only be passed when the unit leaves a
		/// command without a task. When the old command carries no task, no value has any effect.
		/// </summary>
		private enum TaskAction
		{
			Keep,
			Complete,
			Abort,
			NotExpecting,
			ExpectingAborted,
			ExpectingJustAssigned
		}

		/// <summary>
		/// Read straight from the current command, so it changes on every SwitchCommand.
		/// </summary>
		public UnitWorkPurpose CurrentWorkPurpose => _command.Purpose;

		public Command Command => _command;

		/// <summary>
		/// True when the current command carries a task. SwitchCommand uses the same test to decide
		/// whether its TaskAction matters.
		/// </summary>
		public bool HasTask => _command is ICommandForTask;

		/// <summary>
		/// Derived from the command on every read. A task command yields the task's own profession,
		/// or Generic when the task has none. A waiting command yields Worker only when it is bound
		/// to a building slot. Any other command yields Carrier. The second case calls
		/// IsWaitingDedicatedToWorking, which throws for waiting commands other than its three
		/// known types.
		/// </summary>
		public UnitProfession CurrentProfession => _command switch
		{
			// official command
			ICommandForTask commandForTask => commandForTask.Task is ITaskWithProfession taskWithProfession
				? taskWithProfession.TaskProfession
				: UnitProfession.Generic,
			// unofficial command
			ITaskWaitingCommand when IsWaitingDedicatedToWorking() => UnitProfession.Worker,
			// nothing specific, therefore carrier
			_ => UnitProfession.Carrier,
		};

		/// <summary>
		/// Starts as Worker in the constructor and changes only through SwitchOccupation.
		/// ProcessIdleCommand and TryShuffleOutOfTheWay branch on it and throw for None.
		/// </summary>
		[Save] public UnitOccupation CurrentOccupation { get; private set; }

		/// <summary>
		/// Item definition tied to the occupation, for example the weapon a unit practised with
		/// before becoming a Soldier. It may be null.
		/// </summary>
		[SaveExternal]
		public ItemDefinition OccupationItem { get; private set; }

		/// <summary>
		/// Assigned in the constructor through SwitchCommand and replaced only by SwitchCommand, so
		/// Process methods read it without a null check. ProcessCurrentCommand throws if it is ever
		/// null.
		/// </summary>
		[Save, NotNull]
		private Command _command;

		/// <summary>
		/// Set by the PickUp helpers and cleared by DropCarriedItemToGround or the Stock helpers.
		/// While it is set, ManagedUpdate moves the item with the unit every live frame. The drop
		/// and stock helpers dereference it, so they must only be called while something is
		/// carried.
		/// </summary>
		[Save]
		private Item _carriedItem;

		/// <summary>
		/// Countdown in seconds, shared by every command that polls now and then. CheckTimer lowers
		/// it, ResetTimer sets it to 0.5 and ClearTimer to 0. SwitchCommand resets it, so a fresh
		/// command waits half a second before its first periodic check.
		/// </summary>
		[Save]
		private float _commandCheckTimer;

		/// <summary>
		/// Horde this zombie has joined. ProcessIdleCommand sets it from the world's horde; it is
		/// cleared after Leave when the unit dies or is destroyed.
		/// </summary>
		[Save]
		private Horde _horde;

		/// <summary>
		/// Seconds spent waiting on one construction task before a swap is tried. SwitchCommand
		/// zeroes it, so only three unbroken seconds inside one wait-to-construct command lead to
		/// TrySwapBuildTask.
		/// </summary>
		[Save]
		private float _taskSwapTimer;

		/// <summary>
		/// Builds a new live unit: occupation Worker, a pooled world object, then an idle command.
		/// </summary>
		public Unit([NotNull] World owner, [NotNull] UnitDefinition definition, Coord coord) : base(owner, definition, coord)
		{
			CurrentOccupation = UnitOccupation.Worker;
			// The world object exists before the idle command is set. _command is still null when
			// SwitchCommand runs below, so it skips its old-command block and only reserves for
			// and animates the idle command.
			Initialize();
			// start off work
			SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
		}

		/// <summary>
		/// Empty instance for the save system; OnLoaded fills in the runtime parts afterward.
		/// </summary>
		[LoadConstructor]
		private Unit()
		{
		}

		/// <summary>
		/// Runs in the unit stage of loading, after the saved fields are restored.
		/// </summary>
		[OnLoaded(LoadOrder.unit)]
		private void OnLoaded()
		{
			// A loaded unit that is not in the world's unit list gets no world object and no
			// post-load checks.
			if (!Owner.Units.Entities.Contains(this))
			{
				return;
			}

			// The world object is created before CheckThingsAfterLoad, whose SwitchCommand call
			// ends in SwitchAnimation.
			Initialize();
			CheckThingsAfterLoad();
		}

		private void Initialize()
		{
			CreateWorldObject(UnitDefinition.prefab);
		}

		/// <summary>
		/// Runs once after loading. It aborts, through the task manager, a production or conversion
		/// task whose ItemDefinition came back null, and leaves the unit idle. Other tasks and
		/// commands without a task stay as loaded.
		/// </summary>
		private void CheckThingsAfterLoad()
		{
			// Check if current process task is still valid
			if (_command is ICommandForTask commandForTask)
			{
				// Covers the four task types that produce or convert an item, at a building or at
				// an auxiliary building. Any one of them with a null definition triggers the
				// abort.
				if ((commandForTask.Task is ProduceItemTask produceItemTask && produceItemTask.ItemDefinition == null)
				    || (commandForTask.Task is ConvertItemTask convertItemTask && convertItemTask.ItemDefinition == null)
				    || (commandForTask.Task is ProduceItemAtAuxiliaryBuildingTask produceItemAtAuxiliaryBuildingTask &&
				        produceItemAtAuxiliaryBuildingTask.ItemDefinition == null)
				    || (commandForTask.Task is ConvertItemAtAuxiliaryBuildingTask convertItemAtAuxiliaryBuildingTask &&
				        convertItemAtAuxiliaryBuildingTask.ItemDefinition == null))
				{
					// Abort, not NotExpecting, so the task manager learns that the task is
					// dropped.
					SwitchCommand(new IdleCommand(), TaskAction.Abort);
					return;
				}
			}
		}

		/// <summary>
		/// Per-frame entry point. The base update runs first. Only units in the Live state process
		/// their command, so a dying unit keeps the idle command and the Dying animation that
		/// StateSwitched set.
		/// </summary>
		public void ManagedUpdate(float deltaTime)
		{
			base.ManagedUpdate(deltaTime);

			if (CurrentState == State.Live)
			{
				ProcessCurrentCommand(deltaTime);
				// The animation is read after processing, so a command switched during this frame
				// shows its own animation at once.
				var wantedAnimation = _command.AnimationName;
				SwitchAnimation(wantedAnimation);

				// Moves a carried item to the unit's position after this frame's movement.
				if (_carriedItem != null)
				{
					_carriedItem.CarryingAt(Coord);
				}
			}
		}

		/// <summary>
		/// Aborts the current task, drops any carried item where the unit stands, leaves the horde,
		/// then destroys the base entity and hands the world object back to the pool.
		/// </summary>
		public override void Destroy(bool redeploying)
		{
			// Abort reports the task to the task manager and releases the command's reservations
			// before base.Destroy runs.
			SwitchCommand(new IdleCommand(this), TaskAction.Abort);
			if (_carriedItem != null)
			{
				DropCarriedItemToGround(Coord);
			}

			if (_horde != null)
			{
				_horde.Leave(this);
				_horde = null;
			}

			base.Destroy(redeploying);
			// The world object goes back to the pool only after the base entity is destroyed.
			PoolManager.Instance.ReturnUnit(worldObject);
		}

		/// <summary>
		/// Returns the pooled world object without the task, item and horde cleanup that Destroy
		/// performs.
		/// </summary>
		public override void Recycle()
		{
			base.Recycle();
			PoolManager.Instance.ReturnUnit(worldObject);
		}

		/// <summary>
		/// Every state change ends the current command with Abort and leaves the unit idle.
		/// Entering Dying also drops any carried item, leaves the horde and plays the Dying
		/// animation.
		/// </summary>
		protected override void StateSwitched()
		{
			SwitchCommand(new IdleCommand(this), TaskAction.Abort);
			if (CurrentState == State.Dying)
			{
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}

				if (_horde != null)
				{
					_horde.Leave(this);
					_horde = null;
				}

				// Set after SwitchCommand has already played the idle command's animation, so
				// Dying is the one that shows.
				SwitchAnimation("Dying");
			}

			base.StateSwitched();
		}

		#region Altery

		/// <summary>
		/// Called when a building changes. If the current command is tied to that building
		/// directly, through its slot or as its auxiliary building, the unit goes idle and drops
		/// what it carries. NotExpecting means the task is neither completed nor aborted here.
		/// </summary>
		public void BuildingAltered(EmployerBuilding building)
		{
			// command related
			if (_command is ICommandWithBuilding commandWithBuilding && commandWithBuilding.Building == building)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}
			}

			// A separate check from the direct-building case, because a slot command reaches the
			// building only through its BuildingSlot.
			if (_command is ICommandWithBuildingSlot commandWithBuildingSlot && commandWithBuildingSlot.BuildingSlot.Building == building)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}
			}

			// Auxiliary buildings are compared with the same changed building, so units working
			// there as at a facility are released as well.
			if (_command is ICommandWithAuxiliaryBuilding commandWithAuxiliaryBuilding && commandWithAuxiliaryBuilding.AuxiliaryBuilding == building)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}
			}
		}

		/// <summary>
		/// Same release as BuildingAltered, for the item a command refers to.
		/// </summary>
		public void ItemAltered(Item item)
		{
			// command related
			if (_command is ICommandWithItem commandWithItem && commandWithItem.Item == item)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}
			}
		}

		/// <summary>
		/// A change to the road releases both commands that work the road and commands that only
		/// pass it. Only the former hold a road reservation in ReserveCommandStuff.
		/// </summary>
		public void RoadAltered(EmployerRoad road)
		{
			// command related
			if (_command is ICommandWithRoadFull commandWithRoadFull && commandWithRoadFull.Road == road)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}
			}

			if (_command is ICommandWithRoadPassing commandWithRoadPassing && commandWithRoadPassing.Road == road)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}
			}
		}

		/// <summary>
		/// Releases this unit when its command targets the changed unit.
		/// </summary>
		public void UnitAltered(Unit unit)
		{
			// command related
			if (_command is ICommandWithUnit commandWithUnit && commandWithUnit.Unit == unit)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}
			}
		}

		/// <summary>
		/// Same handling as UnitAltered, used when the referenced unit leaves the world.
		/// </summary>
		public void UnitRemoved(Unit unit)
		{
			// command related
			if (_command is ICommandWithUnit commandWithUnit && commandWithUnit.Unit == unit)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				if (_carriedItem != null)
				{
					DropCarriedItemToGround(Coord);
				}
			}
		}

		#endregion

		#region Animation related stuff

		/// <summary>
		/// Height of the carried item: the definition's base elevation plus the animator's current
		/// offset. Example: a base of 0.5 and an offset of 0.05 give 0.55.
		/// </summary>
		public float GetItemCarryElevation()
		{
			return UnitDefinition.baseItemCarryElevation + QuickAnimator.CurrentItemCarryElevationOffset;
		}

		/// <summary>
		/// Text of the current command, for display.
		/// </summary>
		public string GetCurrentCommandString()
		{
			return _command.DescriptionString;
		}

		#endregion	


		#region Occupation

		/// <summary>
		/// Changes the occupation and its item, ends the current task with Abort through an idle
		/// command, then notifies listeners.
		/// </summary>
		public void SwitchOccupation(UnitOccupation newOccupation, [CanBeNull] ItemDefinition occupationItem)
		{
			CurrentOccupation = newOccupation;
			OccupationItem = occupationItem;

			// The idle command's next tick branches on the new occupation, so a new Soldier looks
			// for an attack target instead of waiting for a task.
			SwitchCommand(new IdleCommand(this), TaskAction.Abort);

			InvokeSomethingChanged();
		}

		#endregion

		#region Command processing

		/// <summary>
		/// Dispatches the current command to its Process method by runtime type. Each Process
		/// method either advances the command or replaces it through SwitchCommand. Only one
		/// Process method runs per frame, so a command set during this call first runs on the next
		/// frame.
		/// </summary>
		private void ProcessCurrentCommand(float deltaTime)
		{
			// Cases are tested top to bottom, so if a listed command type derives from another,
			// the one listed first wins. A command type not listed throws in the default case, so
			// every new command class needs a case here.
			switch (_command)
			{
				case null:
					throw new ArgumentOutOfRangeException();
				// stuff
				case IdleCommand idleCommand:
					ProcessIdleCommand(deltaTime);
					break;
				case WaitForTaskCommand waitForTaskCommand:
					ProcessWaitForTaskCommand(deltaTime);
					break;
				case WaitForTaskAtBuildingCommand waitForTaskAtBuildingCommand:
					ProcessWaitForTaskAtBuildingCommand(waitForTaskAtBuildingCommand);
					break;
				// go
				case GoToWaitForTaskAtBuildingCommand goToWaitForTaskAtBuildingCommand:
					ProcessGoToWaitForTaskAtBuildingCommand(deltaTime, goToWaitForTaskAtBuildingCommand);
					break;
				case GoToOccupyBuildingCommand goToOccupyBuildingCommand:
					ProcessGoToOccupyBuildingCommand(deltaTime, goToOccupyBuildingCommand);
					break;
				// Tested after the other go-to commands above it.
				case GoToCommand goToCommand:
					ProcessGoToCommand(deltaTime, goToCommand);
					break;
				case GoToOnGuardCommand goToOnGuardCommand:
					PrcoessGoToOnGuardCommand(deltaTime, goToOnGuardCommand);
					break;
				// fetch from ground
				case FetchItemForDeliveryToBuildingCommand fetchItemForDeliveryToBuildingCommand:
					ProcessFetchItemForDeliveryToBuildingCommand(deltaTime, fetchItemForDeliveryToBuildingCommand);
					break;
				case FetchItemForStorageAtBuildingCommand fetchItemForStorageAtBuildingCommand:
					ProcessFetchItemForStorageAtBuildingCommand(deltaTime, fetchItemForStorageAtBuildingCommand);
					break;
				case FetchItemForSupplyAtBuildingCommand fetchItemForSupplyAtBuildingCommand:
					ProcessFetchItemForSupplyAtBuildingCommand(deltaTime, fetchItemForSupplyAtBuildingCommand);
					break;
				case FetchItemForConstructingAtBuildingCommand fetchItemForConstructingAtBuildingCommand:
					ProcessFetchItemForConstructingAtBuildingCommand(deltaTime, fetchItemForConstructingAtBuildingCommand);
					break;
				case FetchItemForConstructingAtRoadCommand fetchItemForConstructingAtRoadCommand:
					ProcessFetchItemForConstructingAtRoadCommand(deltaTime, fetchItemForConstructingAtRoadCommand);
					break;
				// pick up
				case PickUpItemForDeliveryToBuildingCommand pickUpItemForDeliveryToBuildingCommand:
					ProcessPickUpItemForDeliveryToBuildingCommand(deltaTime, pickUpItemForDeliveryToBuildingCommand);
					break;
				case PickUpItemForStorageAtBuildingCommand pickUpItemForStorageAtBuildingCommand:
					ProcessPickUpItemForStorageAtBuildingCommand(deltaTime, pickUpItemForStorageAtBuildingCommand);
					break;
				case PickUpItemForSupplyAtBuildingCommand pickUpItemForSupplyAtBuildingCommand:
					ProcessPickUpItemForSupplyAtBuildingCommand(deltaTime, pickUpItemForSupplyAtBuildingCommand);
					break;
				case PickUpItemForConstructingAtBuildingCommand pickUpItemForConstructingAtBuildingCommand:
					ProcessPickUpItemForConstructingAtBuildingCommand(deltaTime, pickUpItemForConstructingAtBuildingCommand);
					break;
				case PickUpItemForConstructingAtRoadCommand pickUpItemForConstructingAtRoadCommand:
					ProcessPickUpItemForConstructingAtRoadCommand(deltaTime, pickUpItemForConstructingAtRoadCommand);
					break;
				// carry
				case CarryItemForDeliveryToBuildingCommand carryItemForDeliveryToBuildingCommand:
					ProcessCarryItemForDeliveryToBuildingCommand(deltaTime, carryItemForDeliveryToBuildingCommand);
					break;
				case CarryItemForStorageAtBuildingCommand carryItemForStorageAtBuildingCommand:
					ProcessCarryItemForStorageAtBuildingCommand(deltaTime, carryItemForStorageAtBuildingCommand);
					break;
				case CarryItemForSupplyAtBuildingCommand carryItemForSupplyAtBuildingCommand:
					ProcessCarryItemForSupplyAtBuildingCommand(deltaTime, carryItemForSupplyAtBuildingCommand);
					break;
				case CarryItemForConstructingAtBuildingCommand carryItemForConstructingAtBuildingCommand:
					ProcessCarryItemForConstructingAtBuildingCommand(deltaTime, carryItemForConstructingAtBuildingCommand);
					break;
				case CarryItemForConstructingAtRoadCommand carryItemForConstructingAtRoadCommand:
					ProcessCarryItemForConstructingAtRoadCommand(deltaTime, carryItemForConstructingAtRoadCommand);
					break;
				// put
				case DropItemForDeliveryToBuildingCommand dropItemForDeliveryToBuildingCommand:
					ProcessDropItemForDeliveryToBuildingCommand(deltaTime, dropItemForDeliveryToBuildingCommand);
					break;
				case DropItemForStorageAtBuildingCommand dropItemForStorageAtBuildingCommand:
					ProcessDropItemForStorageAtBuildingCommand(deltaTime, dropItemForStorageAtBuildingCommand);
					break;
				case DropItemForSupplyAtBuildingCommand dropItemForSupplyAtBuildingCommand:
					ProcessDropItemForSupplyAtBuildingCommand(deltaTime, dropItemForSupplyAtBuildingCommand);
					break;
				case DropItemForConstructingAtBuildingCommand dropItemForConstructingAtBuildingCommand:
					ProcessDropItemForConstructingAtBuildingCommand(deltaTime, dropItemForConstructingAtBuildingCommand);
					break;
				case DropItemForConstructingAtRoadCommand dropItemForConstructingAtRoadCommand:
					ProcessDropItemForConstructingAtRoadCommand(deltaTime, dropItemForConstructingAtRoadCommand);
					break;
				// construct/deconstruct
				case GoToBuildingCommand goToBuildingCommand:
					ProcessGoToBuildingCommand(deltaTime, goToBuildingCommand);
					break;
				case GoToRoadCommand goToRoadCommand:
					ProcessGoToRoadCommand(deltaTime, goToRoadCommand);
					break;
				case WaitToConstructBuildingCommand waitToConstructBuildingCommand:
					ProcessWaitToConstructBuildingCommand(deltaTime, waitToConstructBuildingCommand);
					break;
				case PrepareConstructionBuildingCommand prepareConstructionBuildingCommand:
					ProcessPrepareConstructionBuildingCommand(deltaTime, prepareConstructionBuildingCommand);
					break;
				case ConstructBuildingCommand constructBuildingCommand:
					ProcessConstructBuildingCommand(deltaTime, constructBuildingCommand);
					break;
				case WaitToDeconstructBuildingCommand waitToDeconstructBuildingCommand:
					ProcessWaitToDeconstructBuildingCommand(deltaTime, waitToDeconstructBuildingCommand);
					break;
				case DeconstructBuildingCommand deconstructBuildingCommand:
					ProcessDeconstructBuildingCommand(deltaTime, deconstructBuildingCommand);
					break;
				case WaitToConstructRoadCommand waitToConstructRoadCommand:
					ProcessWaitToConstructRoadCommand(deltaTime, waitToConstructRoadCommand);
					break;
				case PrepareConstructionRoadCommand prepareConstructionRoadCommand:
					ProcessPrepareConstructionRoadCommand(deltaTime, prepareConstructionRoadCommand);
					break;
				case ConstructRoadCommand constructRoadCommand:
					ProcessConstructRoadCommand(deltaTime, constructRoadCommand);
					break;
				case WaitToDeconstructRoadCommand waitToDeconstructRoadCommand:
					ProcessWaitToDeconstructRoadCommand(deltaTime, waitToDeconstructRoadCommand);
					break;
				case DeconstructRoadCommand deconstructRoadCommand:
					ProcessDeconstructRoadCommand(deltaTime, deconstructRoadCommand);
					break;
				// do
				case GoToBuildingSlotCommand goToBuildingSlotCommand:
					ProcessGoToBuildingSlotCommand(deltaTime, goToBuildingSlotCommand);
					break;
				case DoOperationAtBuildingCommand doOperationAtBuildingCommand:
					ProcessDoOperationAtBuildingCommand(deltaTime, doOperationAtBuildingCommand);
					break;
				case GoToAuxiliaryBuildingCommand goToAuxiliaryBuildingCommand:
					ProcessGoToAuxiliaryBuildingCommand(deltaTime, goToAuxiliaryBuildingCommand);
					break;
				case DoOperationAtAuxiliaryBuildingCommand doOperationAtAuxiliaryBuildingCommand:
					ProcessDoOperationAtAuxiliaryBuildingCommand(deltaTime, doOperationAtAuxiliaryBuildingCommand);
					break;
				// generic
				case FetchItemFromInputCommand fetchItemFromInputCommand:
					ProcessFetchItemFromInputCommand(deltaTime, fetchItemFromInputCommand);
					break;
				case PickUpItemFromInputCommand pickUpItemFromInputCommand:
					ProcessPickUpItemFromInputCommand(deltaTime, pickUpItemFromInputCommand);
					break;
				case FetchItemForAuxiliaryBuildingCommand fetchItemForAuxiliaryBuildingCommand:
					ProcessFetchItemForAuxiliaryBuildingCommand(deltaTime, fetchItemForAuxiliaryBuildingCommand);
					break;
				case PickUpItemForAuxiliaryBuildingCommand pickUpItemForAuxiliaryBuildingCommand:
					ProcessPickUpItemForAuxiliaryBuildingCommand(deltaTime, pickUpItemForAuxiliaryBuildingCommand);
					break;
				// props
				case FetchItemForPlacingPropCommand fetchItemForPlacingPropCommand:
					ProcessFetchItemForPlacingPropCommand(deltaTime, fetchItemForPlacingPropCommand);
					break;
				case PickUpItemForPlacePropWithItemCommand pickUpItemForPlacePropWithItemCommand:
					ProcessPickUpItemForPlacePropWithItemCommand(deltaTime, pickUpItemForPlacePropWithItemCommand);
					break;
				// process
				case CarryItemToProcessingAtBuildingCommand carryItemToProcessingAtBuildingCommand:
					ProcessCarryItemToProcessingAtBuildingCommand(deltaTime, carryItemToProcessingAtBuildingCommand);
					break;
				case DropItemForProcessingAtBuildingCommand dropItemForProcessingAtBuildingCommand:
					ProcessDropItemForProcessingAtBuildingCommand(deltaTime, dropItemForProcessingAtBuildingCommand);
					break;
				case CarryItemToProcessingAtAuxiliaryBuildingCommand carryItemToProcessingAtAuxiliaryBuildingCommand:
					ProcessCarryItemToProcessingAtAuxiliaryBuildingCommand(deltaTime, carryItemToProcessingAtAuxiliaryBuildingCommand);
					break;
				case DropItemForProcessingAtAuxiliaryBuildingCommand dropItemForProcessingAtAuxiliaryBuildingCommand:
					ProcessDropItemForProcessingAtAuxiliaryBuildingCommand(deltaTime, dropItemForProcessingAtAuxiliaryBuildingCommand);
					break;
				// acquire
				case CarryAcquiredItemToBuildingCommand carryAcquiredItemToBuildingCommand:
					ProcessCarryAcquiredItemToBuildingCommand(deltaTime, carryAcquiredItemToBuildingCommand);
					break;
				case DropAcquiredItemAtBuildingCommand dropAcquiredItemAtBuildingCommand:
					ProcessDropAcquiredItemAtBuildingCommand(deltaTime, dropAcquiredItemAtBuildingCommand);
					break;
				// nature
				case GoToTillTileUnderAuxiliaryBuildingCommand goToTillTileUnderAuxiliaryBuildingCommand:
					ProcessGoToTillTileUnderAuxiliaryBuildingCommand(deltaTime, goToTillTileUnderAuxiliaryBuildingCommand);
					break;
				case TillTileUnderAuxiliaryBuildingCommand tillTileUnderAuxiliaryBuildingCommand:
					ProcessTillTileUnderAuxiliaryBuildingCommand(deltaTime, tillTileUnderAuxiliaryBuildingCommand);
					break;
				case GoToChoppableTreeForBuildingCommand goToChoppableTreeForBuildingCommand:
					ProcessGoToChoppableTreeForBuildingCommand(deltaTime, goToChoppableTreeForBuildingCommand);
					break;
				case ChopTreeCommand chopTreeCommand:
					ProcessChopTreeCommand(deltaTime, chopTreeCommand);
					break;
				case GoToPlacePropWithItemLocationCommand goToPlacePropWithItemLocationCommand:
					ProcessGoToPlacePropWithItemLocationCommand(deltaTime, goToPlacePropWithItemLocationCommand);
					break;
				case DropPlacePropWithItemLocationCommand dropPlacePropWithItemLocationCommand:
					ProcessDropPlacePropWithItemLocationCommand(deltaTime, dropPlacePropWithItemLocationCommand);
					break;
				case PlacePropWithItemForBuildingCommand placePropWithItemForBuildingCommand:
					ProcessPlacePropWithItemForBuildingCommand(deltaTime, placePropWithItemForBuildingCommand);
					break;
				case GoToPlacePropWithoutItemLocationCommand goToPlacePropWithoutItemLocationCommand:
					ProcessGoToPlacePropWithoutItemLocationCommand(deltaTime, goToPlacePropWithoutItemLocationCommand);
					break;
				case PlacePropWithoutItemForBuildingCommand placePropWithoutItemForBuildingCommand:
					ProcessPlacePropWithoutItemForBuildingCommand(deltaTime, placePropWithoutItemForBuildingCommand);
					break;
				case GoToForageCommand goToForageCommand:
					ProcessGoToForageCommand(deltaTime, goToForageCommand);
					break;
				case ForageCommand forageCommand:
					ProcessForageCommand(deltaTime, forageCommand);
					break;
				case FetchWeaponForPracticeAtAuxiliaryCommand fetchWeaponForPracticeAtAuxiliaryCommand:
					ProcessFetchWeaponForPracticeAtAuxiliaryCommand(deltaTime, fetchWeaponForPracticeAtAuxiliaryCommand);
					break;
				case PickUpWeaponForPracticeAtAuxiliaryCommand pickUpWeaponForPracticeAtAuxiliaryCommand:
					ProcessPickUpWeaponForPracticeAtAuxiliaryCommand(deltaTime, pickUpWeaponForPracticeAtAuxiliaryCommand);
					break;
				case PracticeAtAuxiliaryCommand practiceAtAuxiliaryCommand:
					ProcessPracticeAtAuxiliaryCommand(deltaTime, practiceAtAuxiliaryCommand);
					break;
				// horde
				case GoToHordeCommand goToHordeCommand:
					ProcessGoToHordeCommand(goToHordeCommand, deltaTime);
					break;
				case WaitWithHordeCommand waitWithHordeCommand:
					ProcessWaitWithHordeCommand(waitWithHordeCommand, deltaTime);
					break;
				// combat
				case GoToAttackUnitCommand goToAttackUnitCommand:
					ProcessGoToAttackUnitCommand(goToAttackUnitCommand, deltaTime);
					break;
				case WaitToAttackUnitCommand waitToAttackUnitCommand:
					ProcessWaitToAttackUnitCommand(waitToAttackUnitCommand, deltaTime);
					break;
				case PositionToAttackUnitCommand positionToAttackUnitCommand:
					ProcessPositionToAttackUnitCommand(positionToAttackUnitCommand, deltaTime);
					break;
				case AttackUnitCommand attackUnitCommand:
					ProcessAttackUnitCommand(attackUnitCommand, deltaTime);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion
		
		#region Horde

		/// <summary>
		/// Runs every half second. Villager workers try to step aside and otherwise start waiting
		/// for a task. Villager soldiers attack a target in range or step aside. Zombies join the
		/// world's horde and walk to it or wait with it. Any other designation or occupation
		/// throws.
		/// </summary>
		private void ProcessIdleCommand(float deltaTime)
		{
			// every now and then
			if (!CheckTimer(deltaTime))
			{
				return;
			}

			switch (UnitDefinition.designation)
			{
				case UnitDefinition.Designation.Villager:
					switch (CurrentOccupation)
					{
						case UnitOccupation.Worker:
							// TryShuffleOutOfTheWay switches the command itself when it starts a
							// move.
							var isShifting = TryShuffleOutOfTheWay();
							if (!isShifting)
							{
								// Set only when TryShuffleOutOfTheWay returned false. When it
								// returned true without a free spot, the unit stays idle until the
								// next check.
								SwitchCommand(new WaitForTaskCommand(), TaskAction.NotExpecting);
							}
							break;
						case UnitOccupation.Soldier:
							// Soldiers never wait for tasks; they fight or stand aside.
							var attackTarget = FindAttackTarget();
							if (attackTarget != null)
							{
								SwitchCommand(new GoToAttackUnitCommand(this, attackTarget), TaskAction.NotExpecting);
								break;
							}

							// The result is not needed: with no target and no crowding, the
							// soldier simply stays idle.
							TryShuffleOutOfTheWay();
							break;
						case UnitOccupation.None:
						default:
							throw new ArgumentOutOfRangeException();
					}

					break;
				case UnitDefinition.Designation.Zombie:
					// Joins only once: when not yet in a horde and the world has one. With no
					// world horde the zombie stays idle.
					if ((_horde == null) && (Owner.Horde != null))
					{
						Owner.Horde.Join(this);
						_horde = Owner.Horde;
					}

					if (_horde != null)
					{
						// More than 6 from the gathering point means walking there; otherwise the
						// zombie waits with the horde. Example: at distance 8 it walks, at 5 it
						// waits.
						if (Coord.DistanceTo(_horde.GatheringCoord) > 6)
						{
							SwitchCommand(new GoToHordeCommand(_horde), TaskAction.NotExpecting);
						}
						else
						{
							SwitchCommand(new WaitWithHordeCommand(_horde), TaskAction.NotExpecting);
						}
					}
					break;
				case UnitDefinition.Designation.None:
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Walks toward the horde's gathering point and stops within 2 of it or when GoTo reports
		/// arrival. While walking it checks every half second for an attack target and breaks off
		/// to attack if one is found.
		/// </summary>
		private void ProcessGoToHordeCommand(GoToHordeCommand command, float deltaTime)
		{
			// Has arrived at gathering coord?
			if ((Coord.DistanceTo(command.Horde.GatheringCoord) <= 2f) ||
			    GoTo(deltaTime, command.Horde.GatheringCoord, command))
			{
				// Uses the horde stored on the unit for the wait command.
				SwitchCommand(new WaitWithHordeCommand(_horde), TaskAction.NotExpecting);
				return;
			}

			// Reached only while still walking, so arrival is tested every frame but the target
			// search only on the timer.
			if (!CheckTimer(deltaTime))
			{
				return;
			}

			var attackTarget = FindAttackTarget();
			if (attackTarget != null)
			{
				SwitchCommand(new GoToAttackUnitCommand(this, attackTarget), TaskAction.NotExpecting);
			}
		}

		/// <summary>
		/// Every half second: attack a target in range, else follow the horde once it is more than
		/// 7 away, else step aside. The limit of 7 here against 6 in ProcessIdleCommand leaves a
		/// band: a zombie waiting at 6.5 keeps waiting, while an idle zombie at 6.5 walks back to
		/// within 2.
		/// </summary>
		private void ProcessWaitWithHordeCommand(WaitWithHordeCommand command, float deltaTime)
		{
			// However only (semi-)every now and then
			if (!CheckTimer(deltaTime))
			{
				return;
			}

			// Let's see if someone is around
			var attackTarget = FindAttackTarget();
			// An enemy in range takes precedence over following the horde.
			if (attackTarget != null)
			{
				SwitchCommand(new GoToAttackUnitCommand(this, attackTarget), TaskAction.NotExpecting);
				return;
			}

			// Oh, the horde has moved, let's go and follow it
			if (Coord.DistanceTo(command.Horde.GatheringCoord) > 7)
			{
				SwitchCommand(new GoToHordeCommand(_horde), TaskAction.NotExpecting);
				return;
			}

			// Hm, still the horde did not move, what is wrong? 
			TryShuffleOutOfTheWay();
		}

		#endregion
		
		#region Combat

		/// <summary>
		/// Chases the target unit and reads its coord every frame, so a moving target is followed.
		/// Beyond cancelAttackDistance the chase stops and the unit idles. Within
		/// approachToAttackDistance, or when GoTo arrives, it switches to WaitToAttack.
		/// </summary>
		private void ProcessGoToAttackUnitCommand(GoToAttackUnitCommand command, float deltaTime)
		{
			var target = command.Unit;
			var targetCoord = target.Coord;
			var distance = Coord.DistanceTo(targetCoord);
			// Checked first, so a target that ran too far is dropped before any movement this
			// frame.
			if (distance > UnitDefinition.cancelAttackDistance)
			{
				// too far away, cancel
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
				return;
			}

			// The distance test lets a unit already close enough skip the GoTo call.
			if ((distance <= UnitDefinition.approachToAttackDistance) ||
			    (GoTo(deltaTime, targetCoord, command)))
			{
				SwitchCommand(new WaitToAttackUnitCommand(command.Unit), TaskAction.NotExpecting);
				// Clearing sets the countdown to zero, so the CheckTimer call below fires in this
				// same frame and resets it to 0.5; the retarget check then runs at once.
				ClearTimer();
			}

			// however let's check if we have a better target in range that we need to pursue
			if (!CheckTimer(deltaTime))
			{
				return;
			}

			// A different closest target replaces the current one; the same target keeps the
			// current command.
			var newTarget = FindAttackTarget();
			if (newTarget != null && (newTarget != command.Unit))
			{
				// we have a new target
				SwitchCommand(new GoToAttackUnitCommand(this, newTarget), TaskAction.NotExpecting);
			}
		}

		/// <summary>
		/// Every half second: attack when closer than attackDistance, otherwise look for a free
		/// spot just inside attackDistance around the target and move there. If no spot is found
		/// the unit keeps waiting and tries again at the next check.
		/// </summary>
		private void ProcessWaitToAttackUnitCommand(WaitToAttackUnitCommand command, float deltaTime)
		{
			// still, check if we have to switch
			if (!CheckTimer(deltaTime))
			{
				return;
			}

			// Do we still have target?

			var targetCoord = command.Unit.Coord;
			// Strictly less than: a unit exactly at attackDistance does not attack from here but
			// looks for a spot.
			if (Coord.DistanceTo(targetCoord) < UnitDefinition.attackDistance)
			{
				Face(command.Unit.Coord);
				SwitchCommand(new AttackUnitCommand(command.Unit, UnitDefinition.attackTime), TaskAction.NotExpecting);
				return;
			}

			// Find a better place to stand, hm?
			var possibleAttackCoord = GetFreeAttackCoordAround(targetCoord, UnitDefinition.attackDistance - 0.02f);
			// The spot lies 0.02 inside attackDistance, leaving 0.04 of slack before the test in
			// ProcessPositionToAttackUnitCommand, which allows up to attackDistance + 0.02.
			if (possibleAttackCoord != null)
			{
				SwitchCommand(new PositionToAttackUnitCommand(this, command.Unit, possibleAttackCoord.Value),
					TaskAction.NotExpecting);
			}
		}

		/// <summary>
		/// Walks to the chosen spot with MoveTo. On arrival it attacks if the target is still
		/// within attackDistance + 0.02, otherwise it chases again. Example with attackDistance
		/// 1.0: a target at 1.01 is attacked, one at 1.05 is chased.
		/// </summary>
		private void ProcessPositionToAttackUnitCommand(PositionToAttackUnitCommand command, float deltaTime)
		{
			var targetCoord = command.Spot.coord;
			if (MoveTo(deltaTime, targetCoord, false, command))
			{
				if (Coord.DistanceTo(command.Unit.Coord) > UnitDefinition.attackDistance + 0.02f)
				{
					// Too far away, retarget.
					SwitchCommand(new GoToAttackUnitCommand(this, command.Unit), TaskAction.NotExpecting);
				}
				else
				{
					Face(command.Unit.Coord);
					SwitchCommand(new AttackUnitCommand(command.Unit, UnitDefinition.attackTime), TaskAction.NotExpecting);
				}
			}
		}

		private void ProcessAttackUnitCommand(AttackUnitCommand command, float deltaTime)
		{
			// Perform returns true when the attack time has run out. The unit then starts a fresh
			// chase of the same target.
			if (command.Perform(deltaTime))
			{
				// for now, we go once more
				// but over time we want to include awesome animations
				// for attacking and waiting 
				SwitchCommand(new GoToAttackUnitCommand(this, command.Unit), TaskAction.NotExpecting);
				// well, actually, lets just also attack a (little) bit already
				if (Coord.DistanceTo(command.Unit.Coord) < (UnitDefinition.attackDistance + 0.1f))
				{
					// Damage comes after the switch, and only if the target is within
					// attackDistance + 0.1, so a target that moved away during the swing is not
					// hit.
					command.Unit.Damage();
				}
				// To wrap up: oddly the idea for the unit switching between "GoToAttack" and "WaitToAttack" was not really designed
				// together, hence there are lot of edge cases that can cause suboptimal behaviour where they seem waiting, but
				// in reality they "GoToAttack" -> "WaitToAttack" with super super small amounts of time, just enough to keep this going on
				// and looking like they're just waiting, although they actually constantly initiate and attack but behind some veil.
			}
		}

		#endregion
		#region Nature

		/// <summary>
		/// When the practice time ends, the auxiliary building is told the task is done and the
		/// unit becomes a Soldier with the practised weapon definition. SwitchOccupation then ends
		/// the task with Abort and idles the unit. Any task other than the two practice tasks
		/// throws.
		/// </summary>
		private void ProcessPracticeAtAuxiliaryCommand(float deltaTime, PracticeAtAuxiliaryCommand command)
		{
			if (command.Perform(deltaTime))
			{
				switch (command.Task)
				{
					case PracticeMeleeAtAuxiliaryTask practiceMeleeAtAuxiliaryTask:
						practiceMeleeAtAuxiliaryTask.AuxiliaryBuilding.DirectTaskCompleted(this);
						SwitchOccupation(UnitOccupation.Soldier, practiceMeleeAtAuxiliaryTask.ItemDefinition);
						break;
					case PracticeRangedAtAuxiliaryTask practiceRangedAtAuxiliaryTask:
						practiceRangedAtAuxiliaryTask.AuxiliaryBuilding.DirectTaskCompleted(this);
						SwitchOccupation(UnitOccupation.Soldier, practiceRangedAtAuxiliaryTask.ItemDefinition);
						break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Faces the weapon while the pick-up time runs, then heads for the auxiliary building. The
		/// weapon is used up at this point: dropped, removed from the world and reported to the
		/// task, so the unit walks there empty-handed.
		/// </summary>
		private void ProcessPickUpWeaponForPracticeAtAuxiliaryCommand(float deltaTime,
			PickUpWeaponForPracticeAtAuxiliaryCommand command)
		{
			Face(command.Item.Coord);

			if (command.Perform(deltaTime))
			{
				// Consume item for forging
				switch (command.Task)
				{
					case PracticeRangedAtAuxiliaryTask practiceRangedAtAuxiliaryTask:
						// The switch comes before the removal, so any reservation the old command
						// holds on the item is released by UnreserveCommandStuff before the item
						// is removed. Keep leaves the task running.
						SwitchCommand(
							new GoToAuxiliaryBuildingCommand(command.Task, command.BuildingSlot,
								practiceRangedAtAuxiliaryTask.AuxiliaryBuilding),
							TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(command.Item, Items.RemovalReason.Consumed);
						practiceRangedAtAuxiliaryTask.ItemRemoved();
						break;
					case PracticeMeleeAtAuxiliaryTask practiceMeleeAtAuxiliaryTask:
						SwitchCommand(
							new GoToAuxiliaryBuildingCommand(command.Task, command.BuildingSlot,
								practiceMeleeAtAuxiliaryTask.AuxiliaryBuilding),
							TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(command.Item, Items.RemovalReason.Consumed);
						practiceMeleeAtAuxiliaryTask.ItemRemoved();
						break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// On reaching the weapon, takes it out of the input stock of the building it lies in and
		/// starts the timed pick-up. The item is already the carried item from here on, before the
		/// pick-up animation plays.
		/// </summary>
		private void ProcessFetchWeaponForPracticeAtAuxiliaryCommand(float deltaTime,
			FetchWeaponForPracticeAtAuxiliaryCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				// Take item from storage
				PickUpItemFromBuildingInputStock(command.Item, command.Item.LocatedAtBuilding);
				SwitchCommand(
					new PickUpWeaponForPracticeAtAuxiliaryCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
						command.Item, UnitDefinition.itemPickDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// When the forage time ends, Random.value is compared against probability. On success the
		/// task's item is created at the forage coord, picked up and carried to the delivery
		/// building. Otherwise the building is told the task is done and the unit returns to its
		/// slot or idles.
		/// </summary>
		private void ProcessForageCommand(float deltaTime, ForageCommand command)
		{
			if (command.Perform(deltaTime))
			{
				// here we need some chance maybe?
				var probability = ((ForageTask) command.Task).SuccessProbability;
				probability = 1;
				if (Random.value <= probability)
				{
					// Create new mushroom
					var itemDefinition = ((ForageTask) command.Task).ItemDefinition;
					// Created before the switch so the carry command can refer to it, and picked
					// up after the switch.
					var newItem = Owner.Items.AddItem(itemDefinition, command.Coord, Items.AdditionReason.Crafted);
					// Go deliver to tanner
					SwitchCommand(
						new CarryAcquiredItemToBuildingCommand(command.Task, command.BuildingSlot, newItem,
							((ForageTask) command.Task).Delivery),
						TaskAction.Keep);
					PickUpItemFromGround(newItem);
				}
				else
				{
					// Bad luck, we just finish up the task and go look elsewhere
					command.BuildingSlot.Building.DirectTaskCompleted(this);
					// Completes the task inside, after DirectTaskCompleted.
					SwitchCommandToWaitForTaskOrIdle(command.BuildingSlot);
				}
			}
		}

		/// <summary>
		/// On arrival at the forage coord, starts the timed forage using the task's WorkDuration.
		/// </summary>
		private void ProcessGoToForageCommand(float deltaTime, GoToForageCommand command)
		{
			if (GoTo(deltaTime, command.Coord, command))
			{
				SwitchCommand(
					new ForageCommand(command.Task, command.BuildingSlot, command.Tile, command.Coord,
						((ForageTask) command.Task).WorkDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// When the work time ends, the building is told the task is done, the unit moves on, and
		/// the prop is created at the target coord, clearing nearby non-blocking props.
		/// </summary>
		private void ProcessPlacePropWithoutItemForBuildingCommand(float deltaTime,
			PlacePropWithoutItemForBuildingCommand command)
		{
			if (command.Perform(deltaTime))
			{
				((PlacePropWithoutItemTask) command.Task).BuildingSlot.Building.DirectTaskCompleted(this);
				SwitchCommandToWaitForTaskOrIdle(command.BuildingSlot);
				// The prop is added after the switch, so any tile reservation held by the old
				// command is released first.
				Owner.Props.AddProp(command.PropDefinition, command.Coord, Props.ClearMode.ClearNonblockingNearby,
					Props.AdditionReason.Crafted);
			}
		}

		/// <summary>
		/// Stops at a small fixed visual offset from the target coord rather than on it; tree
		/// chopping and placing with an item use the same offset.
		/// </summary>
		private void ProcessGoToPlacePropWithoutItemLocationCommand(float deltaTime,
			GoToPlacePropWithoutItemLocationCommand command)
		{
			if (GoTo(deltaTime, command.Coord.HexShiftVisual(0.1f, -0.1f), command))
			{
				SwitchCommand(
					new PlacePropWithoutItemForBuildingCommand(command.Task, command.BuildingSlot, command.Tile, command.Coord,
						command.PropDefinition, ((PlacePropWithoutItemTask) command.Task).WorkDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Like placing without an item, but the carried item is then dropped and removed as
		/// consumed, and the task is told its item is gone.
		/// </summary>
		private void ProcessPlacePropWithItemForBuildingCommand(float deltaTime, PlacePropWithItemForBuildingCommand command)
		{
			if (command.Perform(deltaTime))
			{
				command.BuildingSlot.Building.DirectTaskCompleted(this);
				SwitchCommandToWaitForTaskOrIdle(command.BuildingSlot);
				Owner.Props.AddProp(command.PropDefinition, command.Coord, Props.ClearMode.ClearNonblockingNearby,
					Props.AdditionReason.Crafted);
				// Runs after the switch, so any item reservation of the old command is released
				// before removal.
				DropCarriedItemToGround(Coord);
				Owner.Items.RemoveItem(command.Item, Items.RemovalReason.Consumed);
				((PlacePropWithItemTask) command.Task).ItemRemoved();
			}
		}

		/// <summary>
		/// After the short drop time, starts the timed placing with the task's WorkDuration. The
		/// item stays carried until placing ends.
		/// </summary>
		private void ProcessDropPlacePropWithItemLocationCommand(float deltaTime, DropPlacePropWithItemLocationCommand command)
		{
			if (command.Perform(deltaTime))
			{
				SwitchCommand(
					new PlacePropWithItemForBuildingCommand(command.Task, command.BuildingSlot, command.Tile, command.Coord,
						command.Item, command.PropDefinition, ((PlacePropWithItemTask) command.Task).WorkDuration),
					TaskAction.Keep);
			}
		}

		private void ProcessGoToPlacePropWithItemLocationCommand(float deltaTime, GoToPlacePropWithItemLocationCommand command)
		{
			if (GoTo(deltaTime, command.Coord.HexShiftVisual(0.1f, -0.1f), command))
			{
				// Half of itemDropDuration. Example: 1.2 s gives a 0.6 s drop before placing
				// begins.
				var half = UnitDefinition.itemDropDuration / 2;
				SwitchCommand(
					new DropPlacePropWithItemLocationCommand(command.Task, command.BuildingSlot, command.Tile, command.Coord,
						command.Item, command.PropDefinition, half),
					TaskAction.Keep);
			}
		}

		/// <summary>
		/// Faces the tree and marks it used every frame while the chop timer runs. When done, a log
		/// of the task's item definition appears at the tree, the unit picks it up and carries it
		/// to the delivery building, a removal prop replaces the tree if its definition has one,
		/// and the tree is removed.
		/// </summary>
		private void ProcessChopTreeCommand(float deltaTime, ChopTreeCommand command)
		{
			Face(command.Prop.Coord);
			command.Prop.BeingUsed();

			if (command.Perform(deltaTime))
			{
				// Create new log
				var itemDefinition = ((ChopTreeTask) command.Task).ItemDefinition;
				// Created at the tree's coord rather than the unit's.
				var newItem = Owner.Items.AddItem(itemDefinition, command.Prop.Coord, Items.AdditionReason.Crafted);
				// Go deliver to mill
				SwitchCommand(new CarryAcquiredItemToBuildingCommand(command.Task, command.BuildingSlot, newItem,
					((ChopTreeTask) command.Task).Delivery), TaskAction.Keep);
				if (command.Prop.PropDefinition.removalProp != null)
				{
					Owner.Props.AddProp(command.Prop.PropDefinition.removalProp, command.Prop.Coord, Props.ClearMode.DontClear, Props.AdditionReason.Crafted);
				}
				// Picked up after the switch, so the new carry command already holds the item.
				PickUpItemFromGround(newItem);
				// Removed after the switch, which releases any prop reservation of the chop
				// command before the prop goes. PropRemoved tells the task last.
				Owner.Props.RemoveProp(command.Prop);
				((ITaskWithProp) command.Task).PropRemoved();
			}
		}

		/// <summary>
		/// Walks to the tree's offset position, then starts the timed chop with the task's
		/// WorkDuration.
		/// </summary>
		private void ProcessGoToChoppableTreeForBuildingCommand(float deltaTime, GoToChoppableTreeForBuildingCommand command)
		{
			if (GoTo(deltaTime, command.Prop.Coord.HexShiftVisual(0.1f, -0.1f), command))
			{
				SwitchCommand(
					new ChopTreeCommand(command.Task, command.BuildingSlot, command.Prop,
						((ChopTreeTask) command.Task).WorkDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// When done, the auxiliary building's tile becomes Tilled, the auxiliary building is told
		/// the task is done, and the unit returns to its slot or idles.
		/// </summary>
		private void ProcessTillTileUnderAuxiliaryBuildingCommand(float deltaTime,
			TillTileUnderAuxiliaryBuildingCommand command)
		{
			if (command.Perform(deltaTime))
			{
				// building worked with
				command.AuxiliaryBuilding.Tile.ChangeSurface(TileSurface.Tilled);
				command.AuxiliaryBuilding.DirectTaskCompleted(this);
				SwitchCommandToWaitForTaskOrIdle(command.BuildingSlot);
			}
		}

		/// <summary>
		/// Goes to the auxiliary building's own coord, without the processing offset used
		/// elsewhere.
		/// </summary>
		private void ProcessGoToTillTileUnderAuxiliaryBuildingCommand(float deltaTime,
			GoToTillTileUnderAuxiliaryBuildingCommand command)
		{
			if (GoTo(deltaTime, command.AuxiliaryBuilding.Coord, command))
			{
				SwitchCommand(
					new TillTileUnderAuxiliaryBuildingCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
						((TillTileTask) command.Task).WorkDuration), TaskAction.Keep);
			}
		}

		#endregion

		#region Acquire

		/// <summary>
		/// The delivery coord is recomputed every frame from the building and, for input delivery,
		/// the item definition, so it matches where the carry command walked to.
		/// </summary>
		private void ProcessDropAcquiredItemAtBuildingCommand(float deltaTime, DropAcquiredItemAtBuildingCommand command)
		{
			Face(command.BuildingSlot.Building.Coord);
			// AsOutput uses the building's output position; AsInput asks for the position of this
			// item definition's input pile.
			var offset = command.Delivery == BuildingDefinition.ItemDeliveryMethod.AsOutput
				? command.BuildingSlot.Building.GetOutputItemPositionOffset()
				: command.BuildingSlot.Building.GetInputItemPositionOffset(command.Item.ItemDefinition);
			var deliveryCoord = command.BuildingSlot.Building.Coord.HexShiftVisual(offset);
			if (command.Perform(deltaTime))
			{
				// The task is finished first, then the item is stocked at the computed coord. Any
				// other delivery method throws after the task was already completed and the unit
				// switched.
				command.BuildingSlot.Building.DirectTaskCompleted(this);
				SwitchCommandToWaitForTaskOrIdle(command.BuildingSlot);
				switch (command.Delivery)
				{
					case BuildingDefinition.ItemDeliveryMethod.AsOutput:
						StockCarriedItemToBuildingAsOutput(command.BuildingSlot.Building, deliveryCoord);
						break;
					case BuildingDefinition.ItemDeliveryMethod.AsInput:
						StockCarriedItemToBuildingAsInput(command.BuildingSlot.Building, deliveryCoord);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Walks to the same delivery coord the drop command uses, then starts the timed drop with
		/// itemDropDuration.
		/// </summary>
		private void ProcessCarryAcquiredItemToBuildingCommand(float deltaTime, CarryAcquiredItemToBuildingCommand command)
		{
			var offset = command.Delivery == BuildingDefinition.ItemDeliveryMethod.AsOutput
				? command.BuildingSlot.Building.GetOutputItemPositionOffset()
				: command.BuildingSlot.Building.GetInputItemPositionOffset(command.Item.ItemDefinition);
			var deliveryCoord = command.BuildingSlot.Building.Coord.HexShiftVisual(offset);
			if (GoTo(deltaTime, deliveryCoord, command))
			{
				SwitchCommand(
					new DropAcquiredItemAtBuildingCommand(command.Task, command.BuildingSlot, command.Item,
						UnitDefinition.itemDropDuration, command.Delivery), TaskAction.Keep);
			}
		}

		#endregion

		#region Process at facility

		/// <summary>
		/// After the drop time, consume and convert tasks start their work and remove the carried
		/// item as consumed. A produce task starts work with nothing carried. Other tasks throw.
		/// </summary>
		private void ProcessDropItemForProcessingAtAuxiliaryBuildingCommand(float deltaTime,
			DropItemForProcessingAtAuxiliaryBuildingCommand command)
		{
			Face(command.AuxiliaryBuilding.Coord);
			if (command.Perform(deltaTime))
			{
				// Consume item for 
				switch (command.Task)
				{
					case ConsumeItemAtAuxiliaryBuildingTask consumeItemAtAuxiliaryBuildingTask:
						SwitchCommand(
							new DoOperationAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot,
								command.AuxiliaryBuilding, consumeItemAtAuxiliaryBuildingTask.WorkDuration), TaskAction.Keep);
						// The item is first put down, then removed, then the task is told, all
						// after the switch.
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(command.Item, Items.RemovalReason.Consumed);
						consumeItemAtAuxiliaryBuildingTask.ItemRemoved();
						break;
					case ConvertItemAtAuxiliaryBuildingTask convertItemAtAuxiliaryBuildingTask:
						SwitchCommand(
							new DoOperationAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot,
								command.AuxiliaryBuilding, convertItemAtAuxiliaryBuildingTask.WorkDuration), TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(command.Item, Items.RemovalReason.Consumed);
						convertItemAtAuxiliaryBuildingTask.ItemRemoved();
						break;
					case ProduceItemAtAuxiliaryBuildingTask produceItemAtAuxiliaryBuildingTask:
						// No item carried
						SwitchCommand(
							new DoOperationAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot,
								command.AuxiliaryBuilding, produceItemAtAuxiliaryBuildingTask.WorkDuration), TaskAction.Keep);
						break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Walks to the auxiliary building's processing position, then drops the item there over
		/// itemDropDuration.
		/// </summary>
		private void ProcessCarryItemToProcessingAtAuxiliaryBuildingCommand(float deltaTime,
			CarryItemToProcessingAtAuxiliaryBuildingCommand command)
		{
			var standingCoord =
				command.AuxiliaryBuilding.Coord.HexShiftVisual(command.AuxiliaryBuilding.GetProcessingPositionVisualOffset());
			if (GoTo(deltaTime, standingCoord, command))
			{
				SwitchCommand(
					new DropItemForProcessingAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot,
						command.AuxiliaryBuilding, command.Item, UnitDefinition.itemDropDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Building counterpart of the auxiliary drop: consume and convert tasks start timed work
		/// and the carried item is removed. Other tasks throw here.
		/// </summary>
		private void ProcessDropItemForProcessingAtBuildingCommand(float deltaTime, DropItemForProcessingAtBuildingCommand command)
		{
			Face(command.BuildingSlot.Building.Coord);
			if (command.Perform(deltaTime))
			{
				// Consume item for 
				switch (command.Task)
				{
					case ConsumeItemTask consumeItemTask:
						SwitchCommand(
							new DoOperationAtBuildingCommand(command.Task, command.BuildingSlot, consumeItemTask.WorkDuration),
							TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(command.Item, Items.RemovalReason.Consumed);
						consumeItemTask.ItemRemoved();
						break;
					case ConvertItemTask convertItemTask:
						SwitchCommand(
							new DoOperationAtBuildingCommand(command.Task, command.BuildingSlot, convertItemTask.WorkDuration),
							TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(command.Item, Items.RemovalReason.Consumed);
						convertItemTask.ItemRemoved();
						break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Walks to the building's processing position, then drops over itemDropDuration.
		/// </summary>
		private void ProcessCarryItemToProcessingAtBuildingCommand(float deltaTime, CarryItemToProcessingAtBuildingCommand command)
		{
			var standingCoord =
				command.BuildingSlot.Building.Coord.HexShiftVisual(command.BuildingSlot.Building.GetProcessingPositionVisualOffset());
			if (GoTo(deltaTime, standingCoord, command))
			{
				SwitchCommand(
					new DropItemForProcessingAtBuildingCommand(command.Task, command.BuildingSlot, command.Item,
						UnitDefinition.itemDropDuration), TaskAction.Keep);
			}
		}

		#endregion
		
		#region Props

		/// <summary>
		/// After the pick-up time, walks the item to the prop's target location.
		/// </summary>
		private void ProcessPickUpItemForPlacePropWithItemCommand(float deltaTime, PickUpItemForPlacePropWithItemCommand command)
		{
			Face(command.Item.Coord);
			if (command.Perform(deltaTime))
			{
				SwitchCommand(
					new GoToPlacePropWithItemLocationCommand(command.Task, command.BuildingSlot, command.Tile, command.Coord,
						command.Item, command.PropDefinition), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Takes the item from the input stock of the building it lies in, then plays the pick-up.
		/// </summary>
		private void ProcessFetchItemForPlacingPropCommand(float deltaTime, FetchItemForPlacingPropCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				// Take item from storage
				PickUpItemFromBuildingInputStock(command.Item, command.Item.LocatedAtBuilding);
				SwitchCommand(
					new PickUpItemForPlacePropWithItemCommand(command.Task, command.BuildingSlot, command.Tile, command.Coord,
						command.Item, command.PropDefinition, UnitDefinition.itemPickDuration), TaskAction.Keep);
			}
		}

		#endregion

		#region Generic

		/// <summary>
		/// After the pick-up, carries the item to the auxiliary building's processing position.
		/// </summary>
		private void ProcessPickUpItemForAuxiliaryBuildingCommand(float deltaTime, PickUpItemForAuxiliaryBuildingCommand command)
		{
			Face(command.Item.Coord);
			if (command.Perform(deltaTime))
			{
				SwitchCommand(
					new CarryItemToProcessingAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot,
						command.AuxiliaryBuilding, command.Item), TaskAction.Keep);
			}
		}

		/// <summary>
		/// The item comes from its building's input stock, as in ProcessFetchItemFromInputCommand,
		/// but the chain ends at an auxiliary building.
		/// </summary>
		private void ProcessFetchItemForAuxiliaryBuildingCommand(float deltaTime, FetchItemForAuxiliaryBuildingCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				// Take item from input stock
				PickUpItemFromBuildingInputStock(command.Item, command.Item.LocatedAtBuilding);
				SwitchCommand(
					new PickUpItemForAuxiliaryBuildingCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
						command.Item, UnitDefinition.itemPickDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// After the pick-up, carries the item to the slot building's processing position.
		/// </summary>
		private void ProcessPickUpItemFromInputCommand(float deltaTime, PickUpItemFromInputCommand command)
		{
			Face(command.Item.Coord);
			if (command.Perform(deltaTime))
			{
				SwitchCommand(new CarryItemToProcessingAtBuildingCommand(command.Task, command.BuildingSlot, command.Item),
					TaskAction.Keep);
			}
		}

		/// <summary>
		/// First step for consume and convert tasks at a building: walk to the item, take it out of
		/// the input stock, then pick it up.
		/// </summary>
		private void ProcessFetchItemFromInputCommand(float deltaTime, FetchItemFromInputCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				// Take item from storage
				PickUpItemFromBuildingInputStock(command.Item, command.Item.LocatedAtBuilding);
				SwitchCommand(
					new PickUpItemFromInputCommand(command.Task, command.BuildingSlot, command.Item, UnitDefinition.itemPickDuration),
					TaskAction.Keep);
			}
		}

		/// <summary>
		/// When work at an auxiliary building ends: consume and operate tasks report completion to
		/// both the auxiliary building and the slot's building, then return the unit to its slot or
		/// idle. Convert and produce tasks report to the auxiliary building only, create their
		/// result at the unit, pick it up and carry it to delivery. Other tasks throw.
		/// </summary>
		private void ProcessDoOperationAtAuxiliaryBuildingCommand(float deltaTime, DoOperationAtAuxiliaryBuildingCommand command)
		{
			Face(command.AuxiliaryBuilding.Coord);
			if (command.Perform(deltaTime))
			{
				// Working at some facility
				switch (command.Task)
				{
					case ConsumeItemAtAuxiliaryBuildingTask consumeItemAtAuxiliaryBuildingTask:
						consumeItemAtAuxiliaryBuildingTask.AuxiliaryBuilding.DirectTaskCompleted(this);
						consumeItemAtAuxiliaryBuildingTask.BuildingSlot.Building.DirectTaskCompleted(this);
						SwitchCommandToWaitForTaskOrIdle(consumeItemAtAuxiliaryBuildingTask.BuildingSlot);
						break;
					case ConvertItemAtAuxiliaryBuildingTask convertItemAtAuxiliaryBuildingTask:
						convertItemAtAuxiliaryBuildingTask.AuxiliaryBuilding.DirectTaskCompleted(this);
						// Created before the switch so the carry command can refer to it, then
						// picked up after the switch.
						var newItemA = Owner.Items.AddItem(convertItemAtAuxiliaryBuildingTask.ItemDefinition, Coord,
							Items.AdditionReason.Crafted);
						SwitchCommand(
							new CarryAcquiredItemToBuildingCommand(command.Task, command.BuildingSlot,
								newItemA, convertItemAtAuxiliaryBuildingTask.Delivery), TaskAction.Keep);
						PickUpItemFromGround(newItemA);
						break;
					case ProduceItemAtAuxiliaryBuildingTask produceItemAtAuxiliaryBuildingTask:
						produceItemAtAuxiliaryBuildingTask.AuxiliaryBuilding.DirectTaskCompleted(this);
						var newItemB = Owner.Items.AddItem(produceItemAtAuxiliaryBuildingTask.ItemDefinition, Coord,
							Items.AdditionReason.Crafted);
						SwitchCommand(
							new CarryAcquiredItemToBuildingCommand(command.Task, command.BuildingSlot,
								newItemB, produceItemAtAuxiliaryBuildingTask.Delivery), TaskAction.Keep);
						PickUpItemFromGround(newItemB);
						break;
					// Reports to both buildings before SwitchCommandToWaitForTaskOrIdle completes
					// the task.
					case OperateAtAuxiliaryBuildingTask operateAtAuxiliaryBuildingTask:
						operateAtAuxiliaryBuildingTask.AuxiliaryBuilding.DirectTaskCompleted(this);
						operateAtAuxiliaryBuildingTask.BuildingSlot.Building.DirectTaskCompleted(this);
						SwitchCommandToWaitForTaskOrIdle(operateAtAuxiliaryBuildingTask.BuildingSlot);
						break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Walks to the auxiliary building's processing position and starts the task's work.
		/// Consume and convert tasks drop and remove the task's item on arrival; produce and
		/// operate start with nothing carried; practice tasks move on to
		/// PracticeAtAuxiliaryCommand. Other tasks throw.
		/// </summary>
		private void ProcessGoToAuxiliaryBuildingCommand(float deltaTime, GoToAuxiliaryBuildingCommand command)
		{
			if (GoTo(deltaTime,
				command.AuxiliaryBuilding.Coord.HexShiftVisual(command.AuxiliaryBuilding.GetProcessingPositionVisualOffset()),
				command))
			{
				switch (command.Task)
				{
					case ConsumeItemAtAuxiliaryBuildingTask consumeItemAtAuxiliaryBuildingTask:
						SwitchCommand(
							new DoOperationAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
								consumeItemAtAuxiliaryBuildingTask.WorkDuration), TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(consumeItemAtAuxiliaryBuildingTask.Item, Items.RemovalReason.Consumed);
						consumeItemAtAuxiliaryBuildingTask.ItemRemoved();
						break;
					case ConvertItemAtAuxiliaryBuildingTask convertItemAtAuxiliaryBuildingTask:
						SwitchCommand(
							new DoOperationAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
								convertItemAtAuxiliaryBuildingTask.WorkDuration), TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(convertItemAtAuxiliaryBuildingTask.Item, Items.RemovalReason.Consumed);
						convertItemAtAuxiliaryBuildingTask.ItemRemoved();
						break;
					case ProduceItemAtAuxiliaryBuildingTask produceItemAtAuxiliaryBuildingTask:
						// No item carried
						SwitchCommand(
							new DoOperationAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
								produceItemAtAuxiliaryBuildingTask.WorkDuration), TaskAction.Keep);
						break;
					case OperateAtAuxiliaryBuildingTask operateAtAuxiliaryBuildingTask:
						// No item carried
						SwitchCommand(
							new DoOperationAtAuxiliaryBuildingCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
								operateAtAuxiliaryBuildingTask.WorkDuration), TaskAction.Keep);
						break;
					case PracticeMeleeAtAuxiliaryTask practiceMeleeAtAuxiliaryTask:
						// No item carried
						SwitchCommand(
							new PracticeAtAuxiliaryCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
								practiceMeleeAtAuxiliaryTask.WorkDuration), TaskAction.Keep);
						break;
					case PracticeRangedAtAuxiliaryTask practiceRangedAtAuxiliaryTask:
						// No item carried
						SwitchCommand(
							new PracticeAtAuxiliaryCommand(command.Task, command.BuildingSlot, command.AuxiliaryBuilding,
								practiceRangedAtAuxiliaryTask.WorkDuration), TaskAction.Keep);
						break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// When work at a building ends: operate and consume tasks report completion and return to
		/// the slot or idle. Convert and produce tasks create their item at the unit, pick it up
		/// and carry it to delivery; their completion is reported later by
		/// ProcessDropAcquiredItemAtBuildingCommand. Other tasks throw.
		/// </summary>
		private void ProcessDoOperationAtBuildingCommand(float deltaTime, DoOperationAtBuildingCommand command)
		{
			Face(command.BuildingSlot.Building.Coord);
			if (command.Perform(deltaTime))
			{
				// Working at some facility
				switch (command.Task)
				{
					case OperateTask operateTask:
						operateTask.BuildingSlot.Building.DirectTaskCompleted(this);
						SwitchCommandToWaitForTaskOrIdle(operateTask.BuildingSlot);
						break;
					case ConsumeItemTask consumeItemTask:
						consumeItemTask.BuildingSlot.Building.DirectTaskCompleted(this);
						SwitchCommandToWaitForTaskOrIdle(consumeItemTask.BuildingSlot);
						break;
					// No DirectTaskCompleted here; it follows when the result is dropped at the
					// building.
					case ConvertItemTask convertItemTask:
						var newItemA = Owner.Items.AddItem(convertItemTask.ItemDefinition, Coord,
							Items.AdditionReason.Crafted);
						SwitchCommand(
							new CarryAcquiredItemToBuildingCommand(command.Task, command.BuildingSlot,
								newItemA, convertItemTask.Delivery), TaskAction.Keep);
						PickUpItemFromGround(newItemA);
						break;
					case ProduceItemTask produceItemTask:
						var newItemB = Owner.Items.AddItem(produceItemTask.ItemDefinition, Coord,
							Items.AdditionReason.Crafted);
						SwitchCommand(
							new CarryAcquiredItemToBuildingCommand(command.Task, command.BuildingSlot,
								newItemB, produceItemTask.Delivery), TaskAction.Keep);
						PickUpItemFromGround(newItemB);
						break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Walks to the waiting position of the command's slot index and starts timed work there.
		/// </summary>
		private void ProcessGoToBuildingSlotCommand(float deltaTime, GoToBuildingSlotCommand command)
		{
			// Each slot index has its own waiting offset, so several workers of one building stand
			// apart.
			if (GoTo(deltaTime,
				command.BuildingSlot.Building.Coord.HexShiftVisual(
					command.BuildingSlot.Building.GetWaitingPositionOffset(command.BuildingSlot.Index)), command))
			{
				switch (command.Task)
				{
					case ConsumeItemTask consumeItemTask:
						SwitchCommand(
							new DoOperationAtBuildingCommand(command.Task, command.BuildingSlot, consumeItemTask.WorkDuration),
							TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(consumeItemTask.Item, Items.RemovalReason.Consumed);
						consumeItemTask.ItemRemoved();
						break;
					case ConvertItemTask convertItemTask:
						SwitchCommand(
							new DoOperationAtBuildingCommand(command.Task, command.BuildingSlot, convertItemTask.WorkDuration),
							TaskAction.Keep);
						DropCarriedItemToGround(Coord);
						Owner.Items.RemoveItem(convertItemTask.Item, Items.RemovalReason.Consumed);
						convertItemTask.ItemRemoved();
						break;
					case ProduceItemTask produceItemTask:
						// No item carried
						SwitchCommand(
							new DoOperationAtBuildingCommand(command.Task, command.BuildingSlot, produceItemTask.WorkDuration),
							TaskAction.Keep);
						break;
					case OperateTask operateTask:
						// No item carried
						SwitchCommand(
							new DoOperationAtBuildingCommand(command.Task, command.BuildingSlot, operateTask.WorkDuration),
							TaskAction.Keep);
						break;
				}
			}
		}

		#endregion

		#region Construct / deconstruct
		
		/// <summary>
		/// Drives construction from the building's BuildProgress state: starts or joins
		/// preparation, starts a build step when material is present, finishes the task when
		/// Completed. Only waiting for the build trigger without material falls through to the
		/// builder balancing below.
		/// </summary>
		private void ProcessWaitToConstructBuildingCommand(float deltaTime, WaitToConstructBuildingCommand command)
		{
			switch (command.Building.BuildProgress.CurrentState)
			{
				// what you think of us? that we wait for task?
				// waiting for prepare? i think we should start preparing then	
				case BuildProgress.State.WaitingForPrepareTrigger:
					// The first builder to see WaitingForPrepareTrigger starts preparation; later
					// ones see Preparing and just join.
					command.Building.StartBuildPreparation();
					SwitchCommand(new PrepareConstructionBuildingCommand(command.Task, command.Building), TaskAction.Keep);
					return;
				case BuildProgress.State.Preparing:
					SwitchCommand(new PrepareConstructionBuildingCommand(command.Task, command.Building), TaskAction.Keep);
					return;
				case BuildProgress.State.WaitingForBuildTrigger:
					// Material on site is consumed and processed before the timed build step
					// starts. Without any, the unit stays in this command.
					if (command.Building.HasAnyMaterialForConstruction())
					{
						// Did we get any material so far?
						command.Building.ConsumeInputForConstruction(false);
						command.Building.ProcessBuildMaterial();
						SwitchCommand(new ConstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
						return;
					}

					// Reached only in WaitingForBuildTrigger without material. If the task manager
					// reports too many builders the task is aborted and the unit idles; otherwise
					// it may try a swap.
					break;
				case BuildProgress.State.Building:
					// MEH... currently processing, but lets see if we figure out it
					// this sometimes needs to be triggered a bit, should not happen frequently, though, just when we lave and re-enter the state
					// so lets make it that way
					SwitchCommand(new ConstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
					return;
				case BuildProgress.State.Completed:
					var idleCoord = GetCoordForIdling();
					// SwitchCommand completes the task before Constructed is called on the
					// building.
					SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
					command.Building.Constructed();
					return;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// do builders swap around, get new constructionjobbies, when their current is not that important (all components available already)
			// --> give jobless a chance to hire, every x seconds maybe (with 0.4 seconds its awesome how the builders switch around)
			if (Owner.TaskManager.TooManyBuilders())
			{
				// on call, we can idle for the foreseeable future
				SwitchCommand(new IdleCommand(this), TaskAction.Abort);
			}
			else
			{
				// swap max every X seconds, dunno, 0.5s seems to fast?
				if (command.Building.ConstructionPriority != ConstructionPriority.Highest)
				{
					// Highest-priority buildings never let their builders swap away. Example: at
					// 60 frames per second the timer passes 3 after about 181 frames and then
					// restarts from 0.
					_taskSwapTimer += deltaTime;
					if (_taskSwapTimer > 3f)
					{
						_taskSwapTimer = 0f;
						TrySwapBuildTask(command.Task);
					}
				}
			}
		}

		/// <summary>
		/// Faces the site. Process returns true when a preparation step ends, after which the wait
		/// command reads the build state again.
		/// </summary>
		private void ProcessPrepareConstructionBuildingCommand(float deltaTime, PrepareConstructionBuildingCommand command)
		{
			Face(command.Building.Coord);
			if (command.Process(deltaTime))
			{
				SwitchCommand(new WaitToConstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Each finished build step returns to the wait command, which decides what comes next.
		/// </summary>
		private void ProcessConstructBuildingCommand(float deltaTime, ConstructBuildingCommand command)
		{
			Face(command.Building.Coord);
			if (command.Process(deltaTime))
			{
				SwitchCommand(new WaitToConstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Deconstruction counterpart: WaitingForBuildTrigger starts a timed deconstruct step
		/// without checking material, Completed finishes the task and calls Deconstructed, and any
		/// other state throws.
		/// </summary>
		private void ProcessWaitToDeconstructBuildingCommand(float deltaTime, WaitToDeconstructBuildingCommand command)
		{
			switch (command.Building.BuildProgress.CurrentState)
			{
				case BuildProgress.State.WaitingForBuildTrigger:
					// Did we get any material so far?
					command.Building.ProcessBuildMaterial();
					SwitchCommand(new DeconstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
					break;
				case BuildProgress.State.Building:
					// MEH... currently processing, but lets see if we figure out it
					// this sometimes needs to be triggered a bit, should not happen frequently, though, just when we lave and re-enter the state
					// so lets make it that way
					SwitchCommand(new DeconstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
					break;
				case BuildProgress.State.Completed:
					var idleCoord = GetCoordForIdling();
					SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
					command.Building.Deconstructed();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		private void ProcessDeconstructBuildingCommand(float deltaTime, DeconstructBuildingCommand command)
		{
			Face(command.Building.Coord);
			if (command.Process(deltaTime))
			{
				// Material is reclaimed after each finished step, before the state is read again.
				command.Building.ReclaimInputForDeconstruction(false);
				SwitchCommand(new WaitToDeconstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Road counterpart of ProcessWaitToConstructBuildingCommand. Roads have no construction
		/// priority here, so the three-second swap timer always runs.
		/// </summary>
		private void ProcessWaitToConstructRoadCommand(float deltaTime, WaitToConstructRoadCommand command)
		{
			switch (command.Road.BuildProgress.CurrentState)
			{
				// what you think of us? that we wait for task?
				// waiting for prepare? i think we should start preparing then	
				case BuildProgress.State.WaitingForPrepareTrigger:
					command.Road.StartBuildPreparation();
					SwitchCommand(new PrepareConstructionRoadCommand(command.Task, command.Road), TaskAction.Keep);
					return;
				case BuildProgress.State.Preparing:
					SwitchCommand(new PrepareConstructionRoadCommand(command.Task, command.Road), TaskAction.Keep);
					return;
				case BuildProgress.State.WaitingForBuildTrigger:
					if (command.Road.HasAnyMaterialForConstruction())
					{
						// Did we get any material so far?
						command.Road.ConsumeInputForConstruction(false);
						command.Road.ProcessBuildMaterial();
						SwitchCommand(new ConstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
						return;
					}

					break;
				case BuildProgress.State.Building:
					SwitchCommand(new ConstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
					return;
				case BuildProgress.State.Completed:
					var idleCoord = GetCoordForIdling();
					SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
					command.Road.Constructed();
					return;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// do builders swap around, get new constructionjobbies, when their current is not that important (all components available already)
			// --> give jobless a chance to hire, every x seconds maybe (with 0.4 seconds its awesome how the builders switch around)
			if (Owner.TaskManager.TooManyBuilders())
			{
				// on call, we can idle for the foreseeable future
				SwitchCommand(new IdleCommand(this), TaskAction.Abort);
			}
			else
			{
				// swap max every X seconds, dunno, 0.5s seems to fast?
				_taskSwapTimer += deltaTime;
				// Same three-second threshold as for buildings.
				if (_taskSwapTimer > 3f)
				{
					_taskSwapTimer = 0f;
					TrySwapBuildTask(command.Task);
				}
			}
		}

		/// <summary>
		/// Road preparation step, looped through WaitToConstructRoadCommand.
		/// </summary>
		private void ProcessPrepareConstructionRoadCommand(float deltaTime, PrepareConstructionRoadCommand command)
		{
			Face(command.Road.Coord);
			if (command.Process(deltaTime))
			{
				SwitchCommand(new WaitToConstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Road build step, looped through WaitToConstructRoadCommand.
		/// </summary>
		private void ProcessConstructRoadCommand(float deltaTime, ConstructRoadCommand command)
		{
			Face(command.Road.Coord);
			if (command.Process(deltaTime))
			{
				SwitchCommand(new WaitToConstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Road counterpart of ProcessWaitToDeconstructBuildingCommand with the same state
		/// handling.
		/// </summary>
		private void ProcessWaitToDeconstructRoadCommand(float deltaTime, WaitToDeconstructRoadCommand command)
		{
			switch (command.Road.BuildProgress.CurrentState)
			{
				case BuildProgress.State.WaitingForBuildTrigger:
					// Did we get any material so far?
					command.Road.ProcessBuildMaterial();
					SwitchCommand(new DeconstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
					break;
				case BuildProgress.State.Building:
					// MEH... currently processing, but lets see if we figure out it
					// this sometimes needs to be triggered a bit, should not happen frequently, though, just when we lave and re-enter the state
					// so lets make it that way
					SwitchCommand(new DeconstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
					break;
				case BuildProgress.State.Completed:
					var idleCoord = GetCoordForIdling();
					SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
					command.Road.Deconstructed();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		/// <summary>
		/// Road counterpart; reclaims material after each finished step.
		/// </summary>
		private void ProcessDeconstructRoadCommand(float deltaTime, DeconstructRoadCommand command)
		{
			Face(command.Road.Coord);
			if (command.Process(deltaTime))
			{
				command.Road.ReclaimInputForDeconstruction(false);
				SwitchCommand(new WaitToDeconstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Goes to the road's coord and waits there to construct or deconstruct according to the
		/// task type; other tasks throw.
		/// </summary>
		private void ProcessGoToRoadCommand(float deltaTime, GoToRoadCommand command)
		{
			if (GoTo(deltaTime, command.Road.Coord, command))
			{
				switch (command.Task)
				{
					case ConstructRoadTask constructRoadTask:
						SwitchCommand(
							new WaitToConstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
						break;
					case DeconstructRoadTask deconstructRoadTask:
						SwitchCommand(
							new WaitToDeconstructRoadCommand(command.Task, command.Road), TaskAction.Keep);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Goes to the building's processing position rather than its coord, then waits to
		/// construct or deconstruct; other tasks throw.
		/// </summary>
		private void ProcessGoToBuildingCommand(float deltaTime, GoToBuildingCommand command)
		{
			if (GoTo(deltaTime,
				command.Building.Coord.HexShiftVisual(command.Building.GetProcessingPositionVisualOffset()), command))
			{
				switch (command.Task)
				{
					case ConstructBuildingTask constructBuildingTask:
						SwitchCommand(
							new WaitToConstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
						break;
					case DeconstructBuildingTask deconstructBuildingTask:
						SwitchCommand(
							new WaitToDeconstructBuildingCommand(command.Task, command.Building), TaskAction.Keep);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
		#endregion
		
		#region Put

		/// <summary>
		/// After the drop time, completes the task and stocks the item as construction input at the
		/// pile for its item definition.
		/// </summary>
		private void ProcessDropItemForConstructingAtBuildingCommand(float deltaTime,
			DropItemForConstructingAtBuildingCommand command)
		{
			Face(command.Building.Coord);
			if (command.Perform(deltaTime))
			{
				var deliveryCoord = command.Building.Coord.HexShiftVisual(
					command.Building.GetConstructionItemPositionOffset(command.Item.ItemDefinition));
				// The task is completed before the item is stocked; the coord was computed from
				// the item while it was still carried.
				var idleCoord = GetCoordForIdling();
				SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
				StockCarriedItemToBuildingAsInput(command.Building, deliveryCoord);
			}
		}

		/// <summary>
		/// Road counterpart; the item becomes road material.
		/// </summary>
		private void ProcessDropItemForConstructingAtRoadCommand(float deltaTime,
			DropItemForConstructingAtRoadCommand command)
		{
			Face(command.Road.Coord);
			if (command.Perform(deltaTime))
			{
				var deliveryCoord =
					command.Road.Coord.HexShiftVisual(command.Road.GetConstructionItemPositionOffset(command.Item.ItemDefinition));
				var idleCoord = GetCoordForIdling();
				SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
				StockCarriedItemToRoadAsInput(command.Road, deliveryCoord);
			}
		}

		/// <summary>
		/// Supply items are not stocked: the item is dropped, removed as consumed, and the building
		/// is told that a supply arrived.
		/// </summary>
		private void ProcessDropItemForSupplyAtBuildingCommand(float deltaTime,
			DropItemForSupplyAtBuildingCommand command)
		{
			Face(command.Building.Coord);
			if (command.Perform(deltaTime))
			{
				var idleCoord = GetCoordForIdling();
				SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
				DropCarriedItemToGround(Coord);
				Owner.Items.RemoveItem(command.Item, Items.RemovalReason.Consumed);
				command.Building.SupplyItemDelivered();
			}
		}

		/// <summary>
		/// Storage goes to the processing position rather than a per-definition pile.
		/// </summary>
		private void ProcessDropItemForStorageAtBuildingCommand(float deltaTime, DropItemForStorageAtBuildingCommand command)
		{
			Face(command.Building.Coord);
			if (command.Perform(deltaTime))
			{
				var deliveryCoord =
					command.Building.Coord.HexShiftVisual(command.Building.GetProcessingPositionVisualOffset());
				var idleCoord = GetCoordForIdling();
				SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
				StockCarriedItemToBuildingAsStorage(command.Building, deliveryCoord);
			}
		}

		/// <summary>
		/// Input delivery stocks the item at the input pile for its definition.
		/// </summary>
		private void ProcessDropItemForDeliveryToBuildingCommand(float deltaTime, DropItemForDeliveryToBuildingCommand command)
		{
			Face(command.Building.Coord);
			if (command.Perform(deltaTime))
			{
				var deliveryCoord = command.Building.Coord.HexShiftVisual(command.Building.GetInputItemPositionOffset(command.Item.ItemDefinition));
				var idleCoord = GetCoordForIdling();
				SwitchCommand(idleCoord != null ? new GoToCommand(idleCoord.Value) : new IdleCommand(this), TaskAction.Complete);
				StockCarriedItemToBuildingAsInput(command.Building, deliveryCoord);
			}
		}

		#endregion
		
		#region Carry

		/// <summary>
		/// The target is recomputed every frame from the building and the item definition.
		/// </summary>
		private void ProcessCarryItemForConstructingAtBuildingCommand(float deltaTime,
			CarryItemForConstructingAtBuildingCommand command)
		{
			var deliveryCoord =
				command.Building.Coord.HexShiftVisual(
					command.Building.GetConstructionItemPositionOffset(command.Item.ItemDefinition));
			if (GoTo(deltaTime, deliveryCoord, command))
			{
				SwitchCommand(
					new DropItemForConstructingAtBuildingCommand(command.Task, command.Building, command.Item,
						UnitDefinition.itemDropDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Road counterpart, ending in a drop over itemDropDuration.
		/// </summary>
		private void ProcessCarryItemForConstructingAtRoadCommand(float deltaTime,
			CarryItemForConstructingAtRoadCommand command)
		{
			var deliveryCoord =
				command.Road.Coord.HexShiftVisual(command.Road.GetConstructionItemPositionOffset(command.Item.ItemDefinition));
			if (GoTo(deltaTime, deliveryCoord, command))
			{
				SwitchCommand(
					new DropItemForConstructingAtRoadCommand(command.Task, command.Road, command.Item, UnitDefinition.itemDropDuration),
					TaskAction.Keep);
			}
		}

		/// <summary>
		/// Supply deliveries walk to the processing position.
		/// </summary>
		private void ProcessCarryItemForSupplyAtBuildingCommand(float deltaTime, CarryItemForSupplyAtBuildingCommand command)
		{
			var deliveryCoord =
				command.Building.Coord.HexShiftVisual(command.Building.GetProcessingPositionVisualOffset());
			if (GoTo(deltaTime, deliveryCoord, command))
			{
				SwitchCommand(
					new DropItemForSupplyAtBuildingCommand(command.Task, command.Building, command.Item,
						UnitDefinition.itemDropDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Storage deliveries also walk to the processing position.
		/// </summary>
		private void ProcessCarryItemForStorageAtBuildingCommand(float deltaTime, CarryItemForStorageAtBuildingCommand command)
		{
			var deliveryCoord =
				command.Building.Coord.HexShiftVisual(command.Building.GetProcessingPositionVisualOffset());
			if (GoTo(deltaTime, deliveryCoord, command))
			{
				SwitchCommand(
					new DropItemForStorageAtBuildingCommand(command.Task, command.Building, command.Item,
						UnitDefinition.itemDropDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Input deliveries walk to the pile for the item's definition.
		/// </summary>
		private void ProcessCarryItemForDeliveryToBuildingCommand(float deltaTime, CarryItemForDeliveryToBuildingCommand command)
		{
			var deliveryCoord =
				command.Building.Coord.HexShiftVisual(command.Building.GetInputItemPositionOffset(command.Item.ItemDefinition));
			if (GoTo(deltaTime, deliveryCoord, command))
			{
				SwitchCommand(
					new DropItemForDeliveryToBuildingCommand(command.Task, command.Building, command.Item,
						UnitDefinition.itemDropDuration), TaskAction.Keep);
			}
		}
		
		#endregion

		#region Pick up
		
		/// <summary>
		/// Faces the item while the pick-up time runs, then carries it on. The item was already
		/// taken when the fetch command arrived.
		/// </summary>
		private void ProcessPickUpItemForConstructingAtBuildingCommand(float deltaTime,
			PickUpItemForConstructingAtBuildingCommand command)
		{
			Face(command.Item.Coord);
			if (command.Perform(deltaTime))
			{
				// Go deliver it to building for processing
				SwitchCommand(new CarryItemForConstructingAtBuildingCommand(command.Task, command.Building, command.Item),
					TaskAction.Keep);
			}
		}

		/// <summary>
		/// Road counterpart of the construction pick-up.
		/// </summary>
		private void ProcessPickUpItemForConstructingAtRoadCommand(float deltaTime,
			PickUpItemForConstructingAtRoadCommand command)
		{
			Face(command.Item.Coord);
			if (command.Perform(deltaTime))
			{
				// Go deliver it to building for processing
				SwitchCommand(new CarryItemForConstructingAtRoadCommand(command.Task, command.Road, command.Item), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Pick-up step of the supply chain.
		/// </summary>
		private void ProcessPickUpItemForSupplyAtBuildingCommand(float deltaTime, PickUpItemForSupplyAtBuildingCommand command)
		{
			Face(command.Item.Coord);
			if (command.Perform(deltaTime))
			{
				// Go deliver it to building for processing
				SwitchCommand(new CarryItemForSupplyAtBuildingCommand(command.Task, command.Building, command.Item), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Pick-up step of the storage chain.
		/// </summary>
		private void ProcessPickUpItemForStorageAtBuildingCommand(float deltaTime, PickUpItemForStorageAtBuildingCommand command)
		{
			Face(command.Item.Coord);
			if (command.Perform(deltaTime))
			{
				// Go deliver it to building for processing
				SwitchCommand(new CarryItemForStorageAtBuildingCommand(command.Task, command.Building, command.Item),
					TaskAction.Keep);
			}
		}

		/// <summary>
		/// Pick-up step of the input delivery chain.
		/// </summary>
		private void ProcessPickUpItemForDeliveryToBuildingCommand(float deltaTime, PickUpItemForDeliveryToBuildingCommand command)
		{
			Face(command.Item.Coord);
			if (command.Perform(deltaTime))
			{
				// Go deliver it to building for processing
				SwitchCommand(new CarryItemForDeliveryToBuildingCommand(command.Task, command.Building, command.Item),
					TaskAction.Keep);
			}
		}
		
		#endregion

		#region Fetch from ground
		
		/// <summary>
		/// On reaching the item, takes it according to where it lies: on the ground, in a
		/// building's output stock, or in its storage stock. In any other state nothing is taken,
		/// and the pick-up still starts.
		/// </summary>
		private void ProcessFetchItemForConstructingAtBuildingCommand(float deltaTime,
			FetchItemForConstructingAtBuildingCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				if (command.Item.CurrentState == Item.State.OnGround)
				{
					PickUpItemFromGround(command.Item);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsOutput)
				{
					PickUpItemFromBuildingOutputStock(command.Item, command.Item.LocatedAtBuilding);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsStorage)
				{
					PickUpItemFromBuildingStorageStock(command.Item, command.Item.LocatedAtBuilding);
				}
				// Go deliver it to building for processing
				SwitchCommand(
					new PickUpItemForConstructingAtBuildingCommand(command.Task, command.Building, command.Item,
						UnitDefinition.itemPickDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Same as the building fetch, but the chain ends at a road.
		/// </summary>
		private void ProcessFetchItemForConstructingAtRoadCommand(float deltaTime,
			FetchItemForConstructingAtRoadCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				if (command.Item.CurrentState == Item.State.OnGround)
				{
					PickUpItemFromGround(command.Item);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsOutput)
				{
					PickUpItemFromBuildingOutputStock(command.Item, command.Item.LocatedAtBuilding);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsStorage)
				{
					PickUpItemFromBuildingStorageStock(command.Item, command.Item.LocatedAtBuilding);
				}
				// Go deliver it to building for processing
				SwitchCommand(
					new PickUpItemForConstructingAtRoadCommand(command.Task, command.Road, command.Item,
						UnitDefinition.itemPickDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Fetch step of the supply chain, with the same three sources.
		/// </summary>
		private void ProcessFetchItemForSupplyAtBuildingCommand(float deltaTime, FetchItemForSupplyAtBuildingCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				if (command.Item.CurrentState == Item.State.OnGround)
				{
					PickUpItemFromGround(command.Item);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsOutput)
				{
					PickUpItemFromBuildingOutputStock(command.Item, command.Item.LocatedAtBuilding);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsStorage)
				{
					PickUpItemFromBuildingStorageStock(command.Item, command.Item.LocatedAtBuilding);
				}
				// Go deliver it to building for processing
				SwitchCommand(
					new PickUpItemForSupplyAtBuildingCommand(command.Task, command.Building, command.Item,
						UnitDefinition.itemPickDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Fetch step of the storage chain, with the same three sources.
		/// </summary>
		private void ProcessFetchItemForStorageAtBuildingCommand(float deltaTime, FetchItemForStorageAtBuildingCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				if (command.Item.CurrentState == Item.State.OnGround)
				{
					PickUpItemFromGround(command.Item);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsOutput)
				{
					PickUpItemFromBuildingOutputStock(command.Item, command.Item.LocatedAtBuilding);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsStorage)
				{
					PickUpItemFromBuildingStorageStock(command.Item, command.Item.LocatedAtBuilding);
				}
				// Go deliver it to building for processing
				SwitchCommand(
					new PickUpItemForStorageAtBuildingCommand(command.Task, command.Building, command.Item,
						UnitDefinition.itemPickDuration), TaskAction.Keep);
			}
		}

		/// <summary>
		/// Fetch step of the input delivery chain, with the same three sources.
		/// </summary>
		private void ProcessFetchItemForDeliveryToBuildingCommand(float deltaTime, FetchItemForDeliveryToBuildingCommand command)
		{
			if (GoTo(deltaTime, command.Item.Coord, command))
			{
				if (command.Item.CurrentState == Item.State.OnGround)
				{
					PickUpItemFromGround(command.Item);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsOutput)
				{
					PickUpItemFromBuildingOutputStock(command.Item, command.Item.LocatedAtBuilding);
				}
				else if (command.Item.CurrentState == Item.State.StockedAtBuildingAsStorage)
				{
					PickUpItemFromBuildingStorageStock(command.Item, command.Item.LocatedAtBuilding);
				}
				// Go deliver it to building for processing
				SwitchCommand(
					new PickUpItemForDeliveryToBuildingCommand(command.Task, command.Building, command.Item,
						UnitDefinition.itemPickDuration), TaskAction.Keep);
			}
		}

		#endregion
		
		#region GoTo

		/// <summary>
		/// Soldier variant of stepping aside. On arrival the soldier idles, and its next idle tick
		/// searches for targets.
		/// </summary>
		private void PrcoessGoToOnGuardCommand(float deltaTime, GoToOnGuardCommand command)
		{
			if (GoTo(deltaTime, command.Coord, command))
			{
				// on call, we can idle for the foreseeable future
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
			}
		}

		/// <summary>
		/// Plain walk used to step aside or to leave a finished job; it ends in idle without
		/// touching any task.
		/// </summary>
		private void ProcessGoToCommand(float deltaTime, GoToCommand command)
		{
			if (GoTo(deltaTime, command.Coord, command))
			{
				// on call, we can idle for the foreseeable future
				SwitchCommand(new IdleCommand(this), TaskAction.NotExpecting);
			}
		}

		/// <summary>
		/// Walks to the slot's waiting position, then completes the occupy task and waits at the
		/// slot or idles.
		/// </summary>
		private void ProcessGoToOccupyBuildingCommand(float deltaTime, GoToOccupyBuildingCommand command)
		{
			var standingCoord =
				command.BuildingSlot.Building.Coord.HexShiftVisual(
					command.BuildingSlot.Building.GetWaitingPositionOffset(command.BuildingSlot.Index));
			if (GoTo(deltaTime, standingCoord, command))
			{
				SwitchCommandToWaitForTaskOrIdle(command.BuildingSlot);
			}
		}

		private void ProcessGoToWaitForTaskAtBuildingCommand(float deltaTime, GoToWaitForTaskAtBuildingCommand command)
		{
			// While Delay returns true the unit stands still; once it returns false the unit walks
			// to its slot's waiting position.
			if (!command.Delay(deltaTime))
			{
				var standingCoord =
					command.BuildingSlot.Building.Coord.HexShiftVisual(
						command.BuildingSlot.Building.GetWaitingPositionOffset(command.BuildingSlot.Index));
				// On arrival the building is asked again, because the job may have been taken in
				// the meantime.
				if (GoTo(deltaTime, standingCoord, command))
				{
					// We need to recheck here if there are still items present, as it can happen that we
					// go to a job and find out that the other Unit which previously reserved the job
					// has already picked up the item and we wait, while finding no item
					// this is because at prev frame the final sending was queued before our unit in the 
					// processing queue and after our unit we get here after being proposed the task again
					if (command.BuildingSlot.Building.ShouldContinueWorking(this, command.BuildingSlot))
					{
						SwitchCommand(new WaitForTaskAtBuildingCommand(command.BuildingSlot), TaskAction.NotExpecting);
					}
					else
					{
						// is end
						SwitchCommand(new IdleCommand(this), TaskAction.Complete);
					}
				}
			}
		}

		/// <summary>
		/// Checked every frame, not on the timer. As soon as the building no longer wants work from
		/// this slot, the unit completes and leaves for an idle coord, or idles in place.
		/// </summary>
		private void ProcessWaitForTaskAtBuildingCommand(WaitForTaskAtBuildingCommand command)
		{
			// We need to recheck here if there are still items present, as it can happen that we
			// go to a job and find out that the other Unit which previously reserved the job
			// has already picked up the item and we wait, while finding no item
			// this is because at prev frame the final sending was queued before our unit in the 
			// processing queue and after our unit we get here after being proposed the task again
			if (!command.BuildingSlot.Building.ShouldContinueWorking(this, command.BuildingSlot))
			{
				// is end
				var idleCoord = GetCoordForIdling();
				if (idleCoord != null)
				{
					SwitchCommand(new GoToCommand(idleCoord.Value), TaskAction.Complete);
				}
				else
				{
					SwitchCommand(new IdleCommand(this), TaskAction.Complete);
				}
			}
		}

		#endregion

		#region Command helpers

		/// <summary>
		/// Every half second, moves only if another idle unit stands within 0.2. If no free coord
		/// is found the unit stays put until the next check.
		/// </summary>
		private void ProcessWaitForTaskCommand(float deltaTime)
		{
			// however, once in a while, we want to see if maybe we can free up a bit space again ;) 
			if (!CheckTimer(deltaTime))
			{
				return;
			}

			// only move when someone pushed us
			if (AnotherIdleUnitTooClose())
			{
				// get somewhere where we're not in the way ;) problem is, potentially client being dumb, we might underflow here?
				// well doesnt matter, only client related thing, not our faulth not our problem
				var nearbyCoordWithoutObstructions = GetNearbyCoordWithoutObstructions(Coord);
				if (nearbyCoordWithoutObstructions != null)
				{
					SwitchCommand(new GoToCommand(nearbyCoordWithoutObstructions.Value), TaskAction.NotExpecting);
				}
			}
		}

		/// <summary>
		/// Returns true at most once per 0.5 s of accumulated deltaTime. Example: with frames of
		/// 0.2 s the timer goes 0.5, 0.3, 0.1, then -0.1, so the third call returns true and resets
		/// it to 0.5.
		/// </summary>
		private bool CheckTimer(float deltaTime)
		{
			_commandCheckTimer -= deltaTime;
			if (_commandCheckTimer > 0)
			{
				return false;
			}

			ResetTimer();
			return true;
		}

		private void ResetTimer()
		{
			// e.g. once every XXX seconds, for example when idle, or checking for stuff like that
			_commandCheckTimer = 0.5f;
		}

		/// <summary>
		/// A cleared timer makes the next CheckTimer return true whatever deltaTime is, since zero
		/// minus a non-negative delta is not above zero.
		/// </summary>
		private void ClearTimer()
		{
			_commandCheckTimer = 0;
		}

		/// <summary>
		/// Closest live unit within enemyDetectDistance whose designation differs from this unit's;
		/// null when none.
		/// </summary>
		private Unit FindAttackTarget()
		{
			return Owner.Units.GetClosestEntityInRange(Coord, UnitDefinition.enemyDetectDistance, m =>
					(m.UnitDefinition.designation != UnitDefinition.designation) && (m.CurrentState == State.Live));
		}

		/// <summary>
		/// Always finishes the current task with Complete. If the building still wants work at this
		/// slot, the unit goes back to wait there; otherwise it moves to an idle coord, or idles in
		/// place when none is found.
		/// </summary>
		private void SwitchCommandToWaitForTaskOrIdle(BuildingSlot buildingSlot)
		{
			if (buildingSlot.Building.ShouldContinueWorking(this, buildingSlot))
			{
				SwitchCommand(new GoToWaitForTaskAtBuildingCommand(buildingSlot), TaskAction.Complete);
			}
			else
			{
				// brooo, it seems like we already took away the item from the requested supplier
				// now that we checked we need to go somewhere randomly
				var idleCoord = GetCoordForIdling();
				if (idleCoord != null)
				{
					SwitchCommand(new GoToCommand(idleCoord.Value), TaskAction.Complete);
				}
				else
				{
					SwitchCommand(new IdleCommand(this), TaskAction.Complete);
				}
			}
		}

		/// <summary>
		/// A ground pick-up needs no building call; the stock variants below first take the item
		/// out of their building.
		/// </summary>
		private void PickUpItemFromGround([NotNull] Item item)
		{
			_carriedItem = item;
			_carriedItem.PickedUpFromGroundBy(this);
		}

		/// <summary>
		/// The building releases the item from its input stock before the item is told who carries
		/// it.
		/// </summary>
		private void PickUpItemFromBuildingInputStock([NotNull] Item item, [NotNull] Building building)
		{
			building.RetrieveInputItem(item);
			_carriedItem = item;
			_carriedItem.RetrievedFromBuildingInputStock(this);
		}

		/// <summary>
		/// Same order for the output stock.
		/// </summary>
		private void PickUpItemFromBuildingOutputStock([NotNull] Item item, [NotNull] Building building)
		{
			building.RetrieveOutputItem(item);
			_carriedItem = item;
			_carriedItem.RetrievedFromBuildingOutputStock(this);
		}

		/// <summary>
		/// Same order for the storage stock.
		/// </summary>
		private void PickUpItemFromBuildingStorageStock([NotNull] Item item, [NotNull] Building building)
		{
			building.RetrieveStorageItem(item);
			_carriedItem = item;
			_carriedItem.RetrievedFromBuildingStorageStock(this);
		}

		/// <summary>
		/// Needs a carried item. The item lands at the given coord and the unit carries nothing
		/// afterward.
		/// </summary>
		private void DropCarriedItemToGround(Coord exactCoord)
		{
			_carriedItem.DroppedToGround(exactCoord);
			_carriedItem = null;
		}

		/// <summary>
		/// The item is told its new place before the building adds it to its input stock; the unit
		/// then carries nothing.
		/// </summary>
		private void StockCarriedItemToBuildingAsInput(Building building, Coord exactCoord)
		{
			_carriedItem.StockedToBuildingAsInput(building, exactCoord);
			building.StockInputItem(_carriedItem);
			_carriedItem = null;
		}

		/// <summary>
		/// Road counterpart: the item becomes road material.
		/// </summary>
		private void StockCarriedItemToRoadAsInput(Road road, Coord exactCoord)
		{
			_carriedItem.StockedToRoadAsMaterial(road, exactCoord);
			road.StockMaterialItem(_carriedItem);
			_carriedItem = null;
		}

		/// <summary>
		/// Storage counterpart of the input stocking.
		/// </summary>
		private void StockCarriedItemToBuildingAsStorage(Building building, Coord exactCoord)
		{
			_carriedItem.StockedToBuildingAsStorage(building, exactCoord);
			building.StockStorageItem(_carriedItem);
			_carriedItem = null;
		}

		/// <summary>
		/// Output counterpart, used for results delivered AsOutput.
		/// </summary>
		private void StockCarriedItemToBuildingAsOutput(Building building, Coord exactCoord)
		{
			_carriedItem.StockedToBuildingAsOutput(building, exactCoord);
			building.StockOutputItem(_carriedItem);
			_carriedItem = null;
		}

		/// <summary>
		/// Returns true when another idle unit was too close, even if no free coord was found, and
		/// when a move off a building tile was started.
		/// </summary>
		private bool TryShuffleOutOfTheWay()
		{
			// First we check if we're standing in someone's entrance way and make way
			if (Owner.Buildings.GetFirstAt(Coord.ToTileCoord()) != null)
			{
				// why can this happen, we get set there? hm, aaah, we get kicked out oh my gawd :) so actually a loop can happen here
				// if the idle coords are terrible, we have to make them somewhat always possible then
				var idleCoord = GetCoordForIdling();
				// Reached only when a building occupies the unit's tile. The unit walks to an idle
				// coord, as a plain GoTo for workers or GoToOnGuard for soldiers; the result
				// reports whether such a coord existed.
				if (idleCoord != null)
				{
					// The first priority is to clear the road for our precious visitors :) to get in

					switch (CurrentOccupation)
					{
						case UnitOccupation.Worker:
							SwitchCommand(new GoToCommand(idleCoord.Value), TaskAction.NotExpecting);
							break;
						case UnitOccupation.Soldier:
							SwitchCommand(new GoToOnGuardCommand(this, idleCoord.Value), TaskAction.NotExpecting);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				return idleCoord != null;
			}

			// Aaah, underflow
			if (AnotherIdleUnitTooClose())
			{
				// get somewhere where we're not in the way ;) problem is, potentially client being dumb, we might underflow here?
				// well doesnt matter, only client related thing, not our faulth not our problem
				var nearbyCoordWithoutObstructions = GetNearbyCoordWithoutObstructions(Coord);
				// A free nearby coord starts a move of the occupation's kind. None found still
				// counts as true.
				if (nearbyCoordWithoutObstructions != null)
				{
					switch (CurrentOccupation)
					{
						case UnitOccupation.Worker:
							SwitchCommand(new GoToCommand(nearbyCoordWithoutObstructions.Value), TaskAction.NotExpecting);
							break;
						case UnitOccupation.Soldier:
							SwitchCommand(new GoToOnGuardCommand(this, nearbyCoordWithoutObstructions.Value),
								TaskAction.NotExpecting);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				return true;
			}

			// The unit is neither on a building tile nor crowded.
			return false;
		}

		/// <summary>
		/// Any other unit within 0.2 of the given coord, or of the unit's own coord when none is
		/// given.
		/// </summary>
		[Pure]
		private bool AnotherUnitTooClose(Coord? coord = null)
		{
			return Owner.Units.IsEntityInRange(coord ?? Coord, 0.2f, u => u != this);
		}

		[Pure]
		private bool AnotherIdleUnitTooClose()
		{
			// Only units whose command is an idling command count. The other unit's private field
			// is readable here because it is the same class.
			return Owner.Units.IsEntityInRange(Coord, 0.2f, u => u != this && u._command is IIdlingCommand);
		}

		/// <summary>
		/// Tries up to 10 random walkable spots around baseCoord, raising the second offset bound
		/// by 0.04 per try, from 0.2 to 0.56. Tries 0 to 6 accept the first walkable spot; tries 7
		/// to 9 accept one only when no other idle unit is within 0.2 of this unit. Returns null
		/// when all tries fail.
		/// </summary>
		[Pure]
		private Coord? GetNearbyCoordWithoutObstructions(Coord baseCoord)
		{
			// we try for a certain up-to-distance to go away to an unoccupied spot, until we find one that well free enough from
			// our perspective, as an >> complete << disperal may be near-impossible?
			// note: we have replaced the InvalidArguments check with an Optional value.HasValue check
			for (var tries = 0; tries < 10; tries++)
			{
				var potentialCoord = baseCoord.RandomlyOffset(0.2f, 0.2f + (tries * 0.4f / 10));
				// A spot that is not walkable uses up a try.
				if (!Owner.IsWalkableTile(potentialCoord.FullX, potentialCoord.FullY, false))
				{
					continue;
				}

				if (tries <= 6 || !AnotherIdleUnitTooClose())
				{
					return potentialCoord;
				}
			}

			return default;
		}

		/// <summary>
		/// Takes the closest walkable tile within hex range 3 and a random free spot near its
		/// coord. It falls back to the tile's coord and returns null only when no walkable tile is
		/// in range.
		/// </summary>
		[Pure]
		[CanBeNull]
		private Coord? GetCoordForIdling()
		{
			var closestWalkableTile = Owner.Tiles.GetClosestEntityInHexTileRange(Coord, 3, t =>
				Owner.IsWalkableTile(t.TileCoord.x, t.TileCoord.y, false));
			if (closestWalkableTile == null)
			{
				return null;
			}

			var nearbyCoordWithoutObstructions = GetNearbyCoordWithoutObstructions(closestWalkableTile.Coord);
			if (nearbyCoordWithoutObstructions == null)
			{
				return closestWalkableTile.Coord;
			}

			return nearbyCoordWithoutObstructions;
		}

		/// <summary>
		/// Samples 10 random angles over a full circle of 2π and places a point at the given
		/// distance from the target for each. It keeps the walkable point not near a reserved spot
		/// that is closest to this unit, or null if every sample fails.
		/// </summary>
		private Coord? GetFreeAttackCoordAround(Coord targetCoord, float distance)
		{
			// we try for a certain up-to-distance to go away to an unoccupied spot, until we find one that well free enough from
			// our perspective, as an >> complete << disperal may be near-impossible?
			// this is the place where we have previously used invalid values, for our optional usage
			Coord? bestCoord = null;
			var bestDistance = 0f;
			for (var tries = 0; tries < 10; tries++)
			{
				// find new angle from baseAngle - NO BULLY ALRIGHT
				var angle = Random.Range(0, 6.2831855f);
				var potentialCoord = targetCoord + Coord.FromAngle(angle, distance);

				if (Owner.IsWalkableTile(potentialCoord.FullX, potentialCoord.FullY, true))
				{
					// The minimum spacing to other reserved attack spots comes from the global
					// values.
					if (!Owner.SpotReservations.CloseToReserved(potentialCoord,
						    DefinitionManager.Instance.globalValues.unitAttackSpotMinDistance))
					{
						var potentialCoordDistanceToMoveRequest = Coord.DistanceTo(potentialCoord);
						// The first valid sample is always taken; later ones replace it only when
						// strictly closer. Example: samples 1.4, 0.9 and 1.1 away from the unit
						// leave the 0.9 one.
						if (bestCoord == null || (potentialCoordDistanceToMoveRequest < bestDistance))
						{
							bestCoord = potentialCoord;
							bestDistance = potentialCoordDistanceToMoveRequest;
						}
					}
				}
			}

			return bestCoord;
		}

		#endregion

		#region IAssignableUnit implementation

		/// <summary>
		/// Only a slot-bound wait, or the walk to it, counts as dedicated; the free
		/// WaitForTaskCommand does not. Any other command throws, so callers ask only while the
		/// unit is waiting.
		/// </summary>
		public bool IsWaitingDedicatedToWorking()
		{
			switch (_command)
			{
				case WaitForTaskAtBuildingCommand waitForTaskAtBuildingCommand:
				case GoToWaitForTaskAtBuildingCommand goToWaitForTaskAtBuildingCommand:
					return true;
				case WaitForTaskCommand waitForTaskCommand:
					return false;
				default:
					throw new ArgumentOutOfRangeException(nameof(_command));
			}
		}

		/// <summary>
		/// True only when the unit waits at, or walks to, the same building slot the task belongs
		/// to. Tasks without a slot and the free wait give false; other commands throw.
		/// </summary>
		public bool TaskDesired(Task task)
		{
			switch (_command)
			{
				case WaitForTaskAtBuildingCommand waitForTaskAtBuildingCommand:
				{
					if (task is ITaskWithBuildingSlot taskWithSlot)
					{
						return waitForTaskAtBuildingCommand.BuildingSlot == taskWithSlot.BuildingSlot;
					}

					break;
				}
				case GoToWaitForTaskAtBuildingCommand goToWaitForTaskAtBuildingCommand:
				{
					if (task is ITaskWithBuildingSlot taskWithSlot)
					{
						return goToWaitForTaskAtBuildingCommand.BuildingSlot == taskWithSlot.BuildingSlot;
					}

					break;
				}
				// work, task finding
				case WaitForTaskCommand _:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(_command));
			}

			return false;
		}

		/// <summary>
		/// The reverse view for general work: units bound to a slot refuse outside tasks, the free
		/// waiting unit takes any task, and other commands throw.
		/// </summary>
		public bool TaskDoable(Task task)
		{
			switch (_command)
			{
				case GoToWaitForTaskAtBuildingCommand _:
				case WaitForTaskAtBuildingCommand _:
					return false;
				// work, task finding
				case WaitForTaskCommand _:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(_command));
			}

			return true;
		}

		/// <summary>
		/// Turns an assigned task into the first command of its chain, always with
		/// ExpectingJustAssigned, so the unit must not be in a task command yet. Unknown task types
		/// throw NotImplementedException.
		/// </summary>
		public void TaskAssigned(Task assignedTask)
		{
			// Switch to target and do the job
			switch (assignedTask)
			{
				// building begin
				case DeliverInputItemToBuildingTask deliverInputItemToBuildingTask:
					// Delivery chains begin with a fetch that walks to the item wherever it lies.
					SwitchCommand(
						new FetchItemForDeliveryToBuildingCommand(deliverInputItemToBuildingTask,
							deliverInputItemToBuildingTask.Building,
							deliverInputItemToBuildingTask.Item), TaskAction.ExpectingJustAssigned);
					break;
				case DeliverStorageItemToBuildingTask deliverStorageItemToBuildingTask:
					SwitchCommand(
						new FetchItemForStorageAtBuildingCommand(deliverStorageItemToBuildingTask,
							deliverStorageItemToBuildingTask.Building,
							deliverStorageItemToBuildingTask.Item), TaskAction.ExpectingJustAssigned);
					break;
				case DeliverSupplyItemToBuildingTask deliverSupplyItemToBuildingTask:
					SwitchCommand(
						new FetchItemForSupplyAtBuildingCommand(deliverSupplyItemToBuildingTask,
							deliverSupplyItemToBuildingTask.Building,
							deliverSupplyItemToBuildingTask.Item), TaskAction.ExpectingJustAssigned);
					break;
				case DeliverConstructionItemToBuildingTask deliverConstructionItemToBuildingTask:
					SwitchCommand(
						new FetchItemForConstructingAtBuildingCommand(deliverConstructionItemToBuildingTask,
							deliverConstructionItemToBuildingTask.Building,
							deliverConstructionItemToBuildingTask.Item), TaskAction.ExpectingJustAssigned);
					break;
				// building end
				// road begin
				case DeliverConstructionItemToRoadTask deliverConstructionItemToRoadTask:
					SwitchCommand(
						new FetchItemForConstructingAtRoadCommand(deliverConstructionItemToRoadTask,
							deliverConstructionItemToRoadTask.Road,
							deliverConstructionItemToRoadTask.Item), TaskAction.ExpectingJustAssigned);
					break;
				// road end
				// processing begin
				case OccupyTask occupyTask:
					// Occupy only walks to the slot; the task is completed on arrival through
					// SwitchCommandToWaitForTaskOrIdle.
					SwitchCommand(new GoToOccupyBuildingCommand(occupyTask, occupyTask.BuildingSlot),
						TaskAction.ExpectingJustAssigned);
					break;
				// Operate and produce tasks need no item, so they start by walking to the slot's
				// waiting position.
				case OperateTask operateTask:
					SwitchCommand(new GoToBuildingSlotCommand(assignedTask, operateTask.BuildingSlot),
						TaskAction.ExpectingJustAssigned);
					break;
				// Consume and convert tasks first fetch their item from the building's input
				// stock.
				case ConsumeItemTask consumeItemTask:
					SwitchCommand(
						new FetchItemFromInputCommand(assignedTask, consumeItemTask.BuildingSlot, consumeItemTask.Item),
						TaskAction.ExpectingJustAssigned);
					break;
				case ConvertItemTask convertItemTask:
					SwitchCommand(
						new FetchItemFromInputCommand(assignedTask, convertItemTask.BuildingSlot, convertItemTask.Item),
						TaskAction.ExpectingJustAssigned);
					break;
				case ProduceItemTask produceItemTask:
					SwitchCommand(new GoToBuildingSlotCommand(assignedTask, produceItemTask.BuildingSlot),
						TaskAction.ExpectingJustAssigned);
					break;
				case ConsumeItemAtAuxiliaryBuildingTask consumeItemAtAuxiliaryBuildingTask:
					// Get itemloss on its way, then forge
					SwitchCommand(
						new FetchItemForAuxiliaryBuildingCommand(assignedTask, consumeItemAtAuxiliaryBuildingTask.BuildingSlot,
							consumeItemAtAuxiliaryBuildingTask.AuxiliaryBuilding,
							consumeItemAtAuxiliaryBuildingTask.Item), TaskAction.ExpectingJustAssigned);
					break;
				case ConvertItemAtAuxiliaryBuildingTask convertItemAtAuxiliaryBuildingTask:
					// Get itemloss on its way, then forge
					SwitchCommand(
						new FetchItemForAuxiliaryBuildingCommand(assignedTask, convertItemAtAuxiliaryBuildingTask.BuildingSlot,
							convertItemAtAuxiliaryBuildingTask.AuxiliaryBuilding,
							convertItemAtAuxiliaryBuildingTask.Item), TaskAction.ExpectingJustAssigned);
					break;
				// Produce and operate at an auxiliary building carry nothing and go straight
				// there.
				case ProduceItemAtAuxiliaryBuildingTask produceItemAtAuxiliaryBuildingTask:
					// Get itemloss on its way, then forge
					SwitchCommand(
						new GoToAuxiliaryBuildingCommand(assignedTask, produceItemAtAuxiliaryBuildingTask.BuildingSlot,
							produceItemAtAuxiliaryBuildingTask.AuxiliaryBuilding), TaskAction.ExpectingJustAssigned);
					break;
				case OperateAtAuxiliaryBuildingTask operateAtAuxiliaryBuildingTask:
					// Get itemloss on its way, then forge
					SwitchCommand(
						new GoToAuxiliaryBuildingCommand(assignedTask, operateAtAuxiliaryBuildingTask.BuildingSlot,
							operateAtAuxiliaryBuildingTask.AuxiliaryBuilding), TaskAction.ExpectingJustAssigned);
					break;
				// processing end
				// construct/deconstruct begin
				case ConstructBuildingTask constructBuildingTask:
					// Construction and deconstruction both go to the site and let the wait command
					// read the build state.
					SwitchCommand(
						new GoToBuildingCommand(assignedTask, constructBuildingTask.Building), TaskAction.ExpectingJustAssigned);
					break;
				case DeconstructBuildingTask deconstructBuildingTask:
					SwitchCommand(
						new GoToBuildingCommand(assignedTask, deconstructBuildingTask.Building), TaskAction.ExpectingJustAssigned);
					break;
				case ConstructRoadTask constructRoadTask:
					SwitchCommand(
						new GoToRoadCommand(assignedTask, constructRoadTask.Road), TaskAction.ExpectingJustAssigned);
					break;
				case DeconstructRoadTask deconstructRoadTask:
					SwitchCommand(
						new GoToRoadCommand(assignedTask, deconstructRoadTask.Road), TaskAction.ExpectingJustAssigned);
					break;
				// construct/deconstruct end
				// auxiliary START
				case TillTileTask tillTileTask:
					// Tilling goes to the auxiliary building's coord.
					SwitchCommand(
						new GoToTillTileUnderAuxiliaryBuildingCommand(assignedTask, tillTileTask.BuildingSlot,
							tillTileTask.AuxiliaryBuilding), TaskAction.ExpectingJustAssigned);
					break;
				// Practice tasks start by fetching the weapon item.
				case PracticeMeleeAtAuxiliaryTask practiceMeleeAtAuxiliaryTask:
					SwitchCommand(
						new FetchWeaponForPracticeAtAuxiliaryCommand(assignedTask, practiceMeleeAtAuxiliaryTask.BuildingSlot,
							practiceMeleeAtAuxiliaryTask.AuxiliaryBuilding, practiceMeleeAtAuxiliaryTask.Item),
						TaskAction.ExpectingJustAssigned);
					break;
				case PracticeRangedAtAuxiliaryTask practiceRangedAtAuxiliaryTask:
					SwitchCommand(
						new FetchWeaponForPracticeAtAuxiliaryCommand(assignedTask, practiceRangedAtAuxiliaryTask.BuildingSlot,
							practiceRangedAtAuxiliaryTask.AuxiliaryBuilding, practiceRangedAtAuxiliaryTask.Item),
						TaskAction.ExpectingJustAssigned);
					break;
				// auxiliary END
				// nature START
				case ForageTask forageTask:
					// Forage goes to the task's coord.
					SwitchCommand(
						new GoToForageCommand(assignedTask, forageTask.BuildingSlot, forageTask.Tile, forageTask.Coord),
						TaskAction.ExpectingJustAssigned);
					break;
				// Chopping walks to the tree's offset position.
				case ChopTreeTask chopTreeTask:
					SwitchCommand(
						new GoToChoppableTreeForBuildingCommand(assignedTask, chopTreeTask.BuildingSlot, chopTreeTask.Prop),
						TaskAction.ExpectingJustAssigned);
					break;
				case PlacePropWithoutItemTask placePropWithoutItemTask:
					SwitchCommand(
						new GoToPlacePropWithoutItemLocationCommand(assignedTask, placePropWithoutItemTask.BuildingSlot,
							placePropWithoutItemTask.Tile, placePropWithoutItemTask.Coord, placePropWithoutItemTask.PropDefinition),
						TaskAction.ExpectingJustAssigned);
					break;
				// Placing with an item first fetches that item from a building's input stock.
				case PlacePropWithItemTask placePropWithItemTask:
					SwitchCommand(
						new FetchItemForPlacingPropCommand(assignedTask, placePropWithItemTask.BuildingSlot,
							placePropWithItemTask.Tile, placePropWithItemTask.Coord, placePropWithItemTask.Item,
							placePropWithItemTask.PropDefinition),
						TaskAction.ExpectingJustAssigned);
					break;
				// nature END
				default:
					throw new NotImplementedException("Task " + assignedTask.GetType().Name + " not implemented");
			}
		}

		/// <summary>
		/// Called when the task of the current command is aborted from outside. The unit idles and
		/// drops anything carried, except in one case where it returns to waiting at its slot.
		/// ExpectingAborted leaves the task alone in SwitchCommand. A null reason matches no case
		/// and leads to idle.
		/// </summary>
		public void TaskAborted([CanBeNull] TaskAbortReason reason)
		{
			var wantsContinue = false;
			switch (reason)
			{
				case BuildingProductionChangedTaskAbortReason buildingProductionChangedTaskAbortReason:
					switch (_command)
					{
						case ICommandWithBuildingSlot commandWithBuildingSlot:
						{
							// The exception: production changed at a building that is not the
							// slot's own building but is the auxiliary building this command works
							// at; the unit then goes back to wait at its slot.
							if (commandWithBuildingSlot.BuildingSlot.Building != buildingProductionChangedTaskAbortReason.building)
							{
								switch (_command)
								{
									case ICommandWithAuxiliaryBuilding commandWithAuxiliaryBuilding:
									{
										if (commandWithAuxiliaryBuilding.AuxiliaryBuilding ==
										    buildingProductionChangedTaskAbortReason.building)
										{
											SwitchCommand(new GoToWaitForTaskAtBuildingCommand(commandWithBuildingSlot.BuildingSlot),
												TaskAction.ExpectingAborted);
											wantsContinue = true;
										}

										break;
									}
								}
							}

							break;
						}
					}

					break;
			}

			if (!wantsContinue)
			{
				SwitchCommand(new IdleCommand(this), TaskAction.ExpectingAborted);
			}

			// Runs after either switch, so even a unit sent back to its slot lets go of its item.
			if (_carriedItem != null)
			{
				DropCarriedItemToGround(Coord);
			}
		}

		/// <summary>
		/// Tries a swap to another task of the four build kinds in a fixed order and stops at the
		/// first one that succeeds.
		/// </summary>
		private void TrySwapBuildTask(Task currentTask)
		{
			// Try to go for construct building tasks first
			if (Owner.TaskManager.SwapTaskIfPossible<ConstructBuildingTask>(this, currentTask))
			{
				return;
			}

			// if all have been attempted, continue
			if (Owner.TaskManager.SwapTaskIfPossible<ConstructRoadTask>(this, currentTask))
			{
				return;
			}

			// if all have been attempted, continue
			if (Owner.TaskManager.SwapTaskIfPossible<DeconstructBuildingTask>(this, currentTask))
			{
				return;
			}

			// if all have been attempted, continue
			Owner.TaskManager.SwapTaskIfPossible<DeconstructRoadTask>(this, currentTask);
		}

		/// <summary>
		/// Answers a proposed swap: construction is wanted only where some material is present,
		/// deconstruction always; any other task type throws.
		/// </summary>
		public bool TaskSwapWantedTo(Task proposedTask)
		{
			switch (proposedTask)
			{
				case ConstructBuildingTask constructBuildingTask:
					return constructBuildingTask.Building.HasAnyMaterialForConstruction();
				case ConstructRoadTask constructRoadTask:
					return constructRoadTask.Road.HasAnyMaterialForConstruction();
				case DeconstructBuildingTask _:
					return true;
				case DeconstructRoadTask _:
					return true;
				default:
					throw new ArgumentOutOfRangeException(nameof(proposedTask));
			}
		}

		/// <summary>
		/// Gives up the task only when all of these hold: the command carries a task, the task has
		/// an item, that item lies on the ground, and the task type allows relinquishing. Returns
		/// true after asking the task manager to abort that task.
		/// </summary>
		public bool RelinquishItem()
		{
			if (!(_command is ICommandForTask commandForTask))
			{
				return false;
			}

			if (!(commandForTask.Task is ITaskWithItem taskWithItem))
			{
				return false;
			}

			if (taskWithItem.Item == null)
			{
				return false;
			}

			// An item already carried or stocked is not given up.
			if (taskWithItem.Item.CurrentState != Item.State.OnGround)
			{
				return false;
			}

			if (!(commandForTask.Task is ITaskWithPotentiallyRelinquishableItem))
			{
				return false;
			}

			// throw them away, all ;)
			Owner.TaskManager.AbortActiveTask(commandForTask.Task);
			return true;
		}

		/// <summary>
		/// Current coord, for callers that locate the unit.
		/// </summary>
		public Coord GetLocation()
		{
			return Coord;
		}

		#endregion

		#region Command switching

		/// <summary>
		/// The only place where _command changes. It resets both timers, reports leaving a wait,
		/// settles the old task per taskAction, releases the old reservations, then installs the
		/// new command, takes its reservations, sets its animation and reports a new wait. The new
		/// command is in place before ReportReadyForTask, so anything the task manager does during
		/// that report sees the waiting command.
		/// </summary>
		private void SwitchCommand([NotNull] Command newCommand, TaskAction taskAction)
		{
			ResetTimer();
			// Zeroing here means a construction unit must stay 3 s in one wait command before a
			// swap is tried.
			_taskSwapTimer = 0f;
			if (_command != null)
			{
				// If we were waiting, report to proper listeners that
				// we are switching away from waiting
				if (_command is ITaskWaitingCommand)
				{
					// Leaving a waiting command is reported before the old task is settled.
					Owner.TaskManager.ReportNoLongerReady(this);
				}

				// If we were in a task, we must either abort or complete it before
				// dropping it
				if (_command is ICommandForTask commandForTask)
				{
					switch (taskAction)
					{
						case TaskAction.Keep:
							// do nothing, just ignore as we will continue it later on and not only restart it
							break;
						case TaskAction.NotExpecting:
							break;
						case TaskAction.ExpectingAborted:
							break;
						case TaskAction.Complete:
							Owner.TaskManager.CompleteActiveTask(commandForTask.Task);
							break;
						case TaskAction.Abort:
							Owner.TaskManager.AbortActiveTask(commandForTask.Task);
							break;
						default:
							throw new ArgumentOutOfRangeException(nameof(taskAction), taskAction, null);
					}
				}

				// Released after the task is settled, still going by the old command's interfaces.
				UnreserveCommandStuff();
			}

			_command = newCommand;
			// Reservations follow the new command's interfaces; one command can take several kinds
			// at once.
			ReserveCommandStuff();
			SwitchAnimation(_command.AnimationName);

			// If we are starting to wait, switch the listeners to waiting
			if (_command is ITaskWaitingCommand)
			{
				Owner.TaskManager.ReportReadyForTask(this);
			}
		}

		private void ReserveCommandStuff()
		{
			if (_command is ICommandWithItem commandWithItem)
			{
				Owner.ItemReservationManager.Reserve(commandWithItem.Item, this);
			}

			if (_command is ICommandWithProp commandWithProp)
			{
				Owner.PropReservationManager.Reserve(commandWithProp.Prop, this);
			}

			if (_command is ICommandWithTile commandWithTile)
			{
				Owner.TileReservationManager.Reserve(commandWithTile.Tile, this);
			}

			if (_command is ICommandWithBuildingSlot commandWithBuildingSlot)
			{
				// The building is told of the occupant before the slot reservation is taken;
				// UnreserveCommandStuff undoes the two in reverse order.
				commandWithBuildingSlot.BuildingSlot.Building.OccupyingSlot(this, commandWithBuildingSlot.BuildingSlot);
				Owner.BuildingSlotReservationManager.Reserve(commandWithBuildingSlot.BuildingSlot, this);
			}

			if (_command is ICommandWithAuxiliaryBuilding commandWithAuxiliaryBuilding)
			{
				Owner.BuildingReservationManager.Reserve(commandWithAuxiliaryBuilding.AuxiliaryBuilding, this);
			}

			if (_command is ICommandWithRoadFull commandWithRoad)
			{
				Owner.RoadReservationManager.Reserve(commandWithRoad.Road, this);
			}

			if (_command is ICommandWithSpot commandWithSpot)
			{
				Owner.SpotReservations.Reserve(commandWithSpot.Spot, this);
			}
		}

		/// <summary>
		/// Mirror of ReserveCommandStuff for the command being replaced. Both must test the same
		/// interfaces, or a reservation taken by one command would never be released.
		/// </summary>
		private void UnreserveCommandStuff()
		{
			if (_command is ICommandWithItem commandWithItem)
			{
				Owner.ItemReservationManager.Unreserve(commandWithItem.Item, this);
			}

			if (_command is ICommandWithProp commandWithProp)
			{
				Owner.PropReservationManager.Unreserve(commandWithProp.Prop, this);
			}

			if (_command is ICommandWithTile commandWithTile)
			{
				Owner.TileReservationManager.Unreserve(commandWithTile.Tile, this);
			}

			if (_command is ICommandWithBuildingSlot commandWithBuildingSlot)
			{
				Owner.BuildingSlotReservationManager.Unreserve(commandWithBuildingSlot.BuildingSlot, this);
				commandWithBuildingSlot.BuildingSlot.Building.FreeingSlot(this, commandWithBuildingSlot.BuildingSlot);
			}

			if (_command is ICommandWithAuxiliaryBuilding commandWithAuxiliaryBuilding)
			{
				Owner.BuildingReservationManager.Unreserve(commandWithAuxiliaryBuilding.AuxiliaryBuilding, this);
			}

			if (_command is ICommandWithRoadFull commandWithRoad)
			{
				Owner.RoadReservationManager.Unreserve(commandWithRoad.Road, this);
			}

			if (_command is ICommandWithSpot commandWithSpot)
			{
				Owner.SpotReservations.Unreserve(commandWithSpot.Spot, this);
			}
		}

		#endregion

		/// <summary>
		/// Takes a world object for this prefab from the pool, stores it in both the field and the
		/// property, and binds it to this unit.
		/// </summary>
		private void CreateWorldObject(UnitWorldObject prefab)
		{
			worldObject = PoolManager.Instance.GetUnit(prefab);
			WorldObject = worldObject;
			worldObject.Initialize(this);
		}

		/// <summary>
		/// Passes an animation effect on to the building the command works at, preferring the
		/// auxiliary building, then the slot's building, then a plain building, and also to a prop
		/// the command works on.
		/// </summary>
		protected override void OnEffectTriggeredInAnimator(AnimationStep.EffectActuation effectActuation)
		{
			base.OnEffectTriggeredInAnimator(effectActuation);

			Building targetBuilding = null;
			if (_command is ICommandWithAuxiliaryBuilding withAuxiliaryBuilding)
			{
				targetBuilding = withAuxiliaryBuilding.AuxiliaryBuilding;	
			}
			else if (_command is ICommandWithBuildingSlot buildingSlot)
			{
				targetBuilding = buildingSlot.BuildingSlot.Building;	
			}
			else if(_command is ICommandWithBuilding building)
			{
				targetBuilding = building.Building;
			}

			targetBuilding?.TriggerEffectBurst();
			
			if (_command is ICommandWithProp commandWithProp)
			{
				commandWithProp.Prop.TriggerEffectBurst();
			} 
		}
		
		/// <summary>
		/// Calls to this method are dropped unless the DEBUG_TASK_LOG symbol is defined, so logging
		/// costs nothing otherwise.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG_TASK_LOG")]
		private void __LogTask(string message)
		{
			// Prefixes the message with the unit's coord and the command type name without
			// "Command".
			Debug.Log("[UNIT] {@" + Coord + ", " + _command.GetType().Name.Replace("Command", "") + "} " + message, worldObject);
		}
	}
}
