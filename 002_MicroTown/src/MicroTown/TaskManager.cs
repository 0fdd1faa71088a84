/*
 * Matches work that buildings and roads request with villagers who have reported themselves ready.
 * Requests go into one of two queues: planned deliveries, and everything else. Each ManagedUpdate
 * recounts villagers by profession, assigns regular tasks and then deliveries in priority order,
 * and finally recounts the queues. An assigned task moves from its queue to the accepted list and
 * stays there until it is completed or aborted. Changes to a building, road or item cancel the
 * queued tasks and abort the accepted tasks that involve it, and each change is reported back
 * through an Employer wrapper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
	[Saveable]
	public class TaskManager
	{
		[Save]
		private World _owner;

		/// <summary>
		/// The order of this array sets the order of the assignment passes. A queued task is only
		/// picked up if its priority equals one of these three values.
		/// </summary>
		private static readonly TaskPriority[]
			_priorities = {TaskPriority.Highest, TaskPriority.High, TaskPriority.Normal};

		/// <summary>
		/// Both proportion objects are built from the definition setups in the constructor and are
		/// saved with the manager.
		/// </summary>
		[Save] public DeliveryProportions DeliveryProportions { get; private set; }
		[Save] public ProfessionProportions ProfessionProportions { get; private set; }


		/// <summary>
		/// These profession counts are reset by CountUnits at the start of every update.
		/// Assignments within the same update then adjust them, so the profession limits see the
		/// effect of tasks handed out earlier in the same pass.
		/// </summary>
		public int CarrierCount { get; private set; }
		public int WorkerCount { get; private set; }
		public int BuilderCount { get; private set; }
		public int OtherProfessionCount { get; private set; }
		/// <summary>
		/// CountTasks fills these at the end of ManagedUpdate, so they exclude tasks assigned
		/// during that update.
		/// </summary>
		public int QueuedDeliveryTaskCount { get; private set; }
		public int QueuedWorkTaskCount { get; private set; }
		public int QueuedBuildTaskCount { get; private set; }
		public int QueuedOtherProfessionTaskCount { get; private set; }

		[Save] [Obsolete] private int _activeBuilderTaskCount;

		/// <summary>
		/// RequestTask puts IPlannedDeliveryTask instances here and all other tasks in the regular
		/// queue.
		/// </summary>
		[Save] private List<QueuedTask> _queuedDeliveryTasks = new List<QueuedTask>();
		[Save] private List<QueuedTask> _queuedRegularTasks = new List<QueuedTask>();
		/// <summary>
		/// Each entry keeps its worker, so an abort can notify the unit as well as the employer.
		/// </summary>
		[Save] private List<AcceptedTask> _acceptedTasks = new List<AcceptedTask>();

		/// <summary>
		/// Ready units grouped by occupation. The constructor creates a list for every occupation
		/// except None, so looking up None through the indexer would throw KeyNotFoundException.
		/// </summary>
		[Save]
		private Dictionary<UnitOccupation, List<Unit>> _availableWorkers =
			new Dictionary<UnitOccupation, List<Unit>>();


		public TaskManager(World owner)
		{
			_owner = owner;
			DeliveryProportions = new DeliveryProportions(DefinitionManager.Instance.deliveryProportionSetup);
			ProfessionProportions = new ProfessionProportions(DefinitionManager.Instance.professionProportionSetup);

			foreach (UnitOccupation occupation in Enum.GetValues(typeof(UnitOccupation)))
			{
				if (occupation != UnitOccupation.None)
					_availableWorkers.Add(occupation, new List<Unit>());
			}

			Initialize();
		}

		[LoadConstructor]
		private TaskManager()
		{
		}

		[OnLoaded(LoadOrder.taskManager)]
		private void OnLoaded()
		{
			// Accepted tasks whose prop no longer exists in the world are told so, which leaves
			// none of them holding a missing prop.
			foreach (AcceptedTask task in _acceptedTasks)
			{
				if (task.task is ITaskWithProp taskWithProp && taskWithProp.Prop != null &&
				    !_owner.Props.Entities.Contains(taskWithProp.Prop))
					taskWithProp.PropRemoved();
			}

			// Drops any queued delivery whose building no longer lists it, either in its
			// DeliveryTasks groups or as its SupplyDeliveryTask. After RemoveAt, i-- keeps the
			// loop on the element that shifted into slot i.
			for (int i = 0; i < _queuedDeliveryTasks.Count; i++)
			{
				if (_queuedDeliveryTasks[i].task is ITaskWithBuilding taskWithBuilding &&
				    !taskWithBuilding.Building.DeliveryTasks.Any(dt =>
					    dt.Any(t => t is QueuedTaskSetup qt && qt.Task == _queuedDeliveryTasks[i].task)))
				{
					if (!(taskWithBuilding.Building.SupplyDeliveryTask is QueuedTaskSetup qts) ||
					    qts.Task != _queuedDeliveryTasks[i].task)
					{
						_queuedDeliveryTasks.RemoveAt(i);
						i--;
					}
				}
			}

			Initialize();
		}

		private void Initialize()
		{
		}

		/// <summary>
		/// The order matters. Assignment reads CarrierCount and BuilderCount, so units are counted
		/// first. Tasks are counted last, so the queue counts reflect what is still waiting.
		/// </summary>
		public void ManagedUpdate()
		{
			CountUnits();

			AssignQueuedTasks();

			CountTasks();
		}

		/// <summary>
		/// Buildings default to Normal priority, while roads must always pass one. Both are wrapped
		/// as Employers so the queues treat them alike.
		/// </summary>
		public void RequestTask([NotNull] Building employer, [NotNull] Task task, TaskPriority priority = TaskPriority.Normal)
		{
			RequestTask(new BuildingEmployer(employer), task, priority);
		}

		public void RequestTask([NotNull] Road employer, [NotNull] Task task, TaskPriority priority)
		{
			RequestTask(new RoadEmployer(employer), task, priority);
		}

		private void RequestTask([NotNull] Employer employer, [NotNull] Task task, TaskPriority priority)
		{
			// This routing decides which pass handles the task: deliveries go through item
			// matching, and every other task goes through regular assignment.
			if (task is IPlannedDeliveryTask)
				_queuedDeliveryTasks.Add(new QueuedTask(task, employer, priority));
			else
				_queuedRegularTasks.Add(new QueuedTask(task, employer, priority));
		}

		/// <summary>
		/// First throws InvalidOperationException when the task is not queued, so callers must pass
		/// a task that is still waiting. The employer is notified only after the entry has been
		/// removed.
		/// </summary>
		public void CancelQueuedTask([NotNull] Task task)
		{
			QueuedTask finishedTask;
			if (task is IPlannedDeliveryTask)
			{
				finishedTask = _queuedDeliveryTasks.First(qt => qt.task == task);
				_queuedDeliveryTasks.Remove(finishedTask);
			}
			else
			{
				finishedTask = _queuedRegularTasks.First(qt => qt.task == task);
				_queuedRegularTasks.Remove(finishedTask);
			}

			finishedTask.employer.TaskCancelled(finishedTask.task);
		}

		/// <summary>
		/// The task must be in the accepted list, or First throws. The worker receives the reason,
		/// which may be null, before the employer is told about the task.
		/// </summary>
		public void AbortActiveTask([NotNull] Task task, [CanBeNull] TaskAbortReason reason = null)
		{
			AcceptedTask finishedTask = _acceptedTasks.First(qt => qt.task == task);
			_acceptedTasks.Remove(finishedTask);

			finishedTask.worker.TaskAborted(reason);
			finishedTask.employer.TaskAborted(finishedTask.task);
		}

		/// <summary>
		/// Unlike an abort, completion notifies only the employer and not the worker.
		/// </summary>
		public void CompleteActiveTask([NotNull] Task task)
		{
			AcceptedTask finishedTask = _acceptedTasks.First(qt => qt.task == task);
			_acceptedTasks.Remove(finishedTask);

			finishedTask.employer.TaskFinished(finishedTask.task);
		}

		/// <summary>
		/// Entries are keyed by the unit's current occupation. ReportNoLongerReady looks up the
		/// same key, so it removes the unit only if its occupation is unchanged since the unit was
		/// added.
		/// </summary>
		public void ReportReadyForTask([NotNull] Unit unit)
		{
			_availableWorkers[unit.CurrentOccupation].Add(unit);
		}

		public void ReportNoLongerReady([NotNull] Unit unit)
		{
			_availableWorkers[unit.CurrentOccupation].Remove(unit);
		}

		/// <summary>
		/// Queued tasks are cancelled and accepted tasks are aborted when the building is their
		/// employer or the task uses it. Each removal shifts the list, so i-- rechecks the slot.
		/// </summary>
		public void BuildingBeingAltered([NotNull] Building building, TaskAbortReason abortReason = null)
		{
			for (int i = 0; i < _queuedRegularTasks.Count; i++)
			{
				if (_queuedRegularTasks[i].employer.Is(building) ||
				    _queuedRegularTasks[i].task.UsesBuilding(building))
				{
					CancelQueuedTask(_queuedRegularTasks[i].task);
					i--;
				}
			}

			for (int i = 0; i < _queuedDeliveryTasks.Count; i++)
			{
				if (_queuedDeliveryTasks[i].employer.Is(building) ||
				    _queuedDeliveryTasks[i].task.UsesBuilding(building))
				{
					CancelQueuedTask(_queuedDeliveryTasks[i].task);
					i--;
				}
			}

			// The reason reaches the worker unchanged. It is null when the caller relies on the
			// default, or it can be a subclass such as BuildingProductionChangedTaskAbortReason.
			for (int i = 0; i < _acceptedTasks.Count; i++)
			{
				if (_acceptedTasks[i].employer.Is(building) || _acceptedTasks[i].task.UsesBuilding(building))
				{
					AbortActiveTask(_acceptedTasks[i].task, abortReason);
					i--;
				}
			}
		}

		/// <summary>
		/// This mirrors BuildingBeingAltered for roads, but the reason has no default and must be
		/// passed.
		/// </summary>
		public void RoadBeingAltered([NotNull] Road road, TaskAbortReason abortReason)
		{
			for (int i = 0; i < _queuedRegularTasks.Count; i++)
			{
				if (_queuedRegularTasks[i].employer.Is(road) ||
				    _queuedRegularTasks[i].task.UsesRoad(road))
				{
					CancelQueuedTask(_queuedRegularTasks[i].task);
					i--;
				}
			}

			for (int i = 0; i < _queuedDeliveryTasks.Count; i++)
			{
				if (_queuedDeliveryTasks[i].employer.Is(road) ||
				    _queuedDeliveryTasks[i].task.UsesRoad(road))
				{
					CancelQueuedTask(_queuedDeliveryTasks[i].task);
					i--;
				}
			}

			for (int i = 0; i < _acceptedTasks.Count; i++)
			{
				if (_acceptedTasks[i].employer.Is(road) || _acceptedTasks[i].task.UsesRoad(road))
				{
					AbortActiveTask(_acceptedTasks[i].task, abortReason);
					i--;
				}
			}
		}

		/// <summary>
		/// Items have no employer, so only UsesItem is checked. Accepted tasks are aborted with a
		/// null reason.
		/// </summary>
		public void ItemBeingAltered([NotNull] Item item)
		{
			for (int i = 0; i < _queuedRegularTasks.Count; i++)
			{
				if (_queuedRegularTasks[i].task.UsesItem(item))
				{
					CancelQueuedTask(_queuedRegularTasks[i].task);
					i--;
				}
			}

			for (int i = 0; i < _queuedDeliveryTasks.Count; i++)
			{
				if (_queuedDeliveryTasks[i].task.UsesItem(item))
				{
					CancelQueuedTask(_queuedDeliveryTasks[i].task);
					i--;
				}
			}

			for (int i = 0; i < _acceptedTasks.Count; i++)
			{
				if (_acceptedTasks[i].task.UsesItem(item))
				{
					AbortActiveTask(_acceptedTasks[i].task, null);
					i--;
				}
			}
		}


		/// <summary>
		/// Scans the regular queue in list order, not by priority, and takes the first task of type
		/// T that the worker wants. The current task is aborted first, with a swap reason, and then
		/// AssignTask hands over the new one. Profession counts are not adjusted here. Returns
		/// false with the current task untouched when nothing matches.
		/// </summary>
		public bool SwapTaskIfPossible<T>(Unit worker, Task currentTask) where T : Task
		{
			//check for more competent things
			for (int i = 0; i < _queuedRegularTasks.Count; i++)
			{
				QueuedTask task = _queuedRegularTasks[i];
				if (task.task is T && worker.TaskSwapWantedTo(task.task))
				{
					AbortActiveTask(currentTask, new SwappingTaskTaskAbortReason());
					AssignTask(i, worker);

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// This uses a strict comparison, whereas regular assignment stops taking builder tasks
		/// once the count equals the limit. With maxBuilders 3 and three builders, this returns
		/// false, yet no further builder tasks are assigned.
		/// </summary>
		public bool TooManyBuilders()
		{
			return BuilderCount > ProfessionProportions.maxBuilders;
		}

		public bool TooFewCarriers()
		{
			return CarrierCount < ProfessionProportions.minCarriers;
		}

		/// <summary>
		/// Every matching entry in all three lists is updated. A task that is not found is ignored.
		/// </summary>
		public void ChangeTaskPriority(Task task, TaskPriority newPriority)
		{
			for (int i = 0; i < _queuedRegularTasks.Count; i++)
			{
				if (_queuedRegularTasks[i].task == task)
					_queuedRegularTasks[i].UpdatePriority(newPriority);
			}

			for (int i = 0; i < _queuedDeliveryTasks.Count; i++)
			{
				if (_queuedDeliveryTasks[i].task == task)
					_queuedDeliveryTasks[i].UpdatePriority(newPriority);
			}

			for (int i = 0; i < _acceptedTasks.Count; i++)
			{
				if (_acceptedTasks[i].task == task)
					_acceptedTasks[i].UpdatePriority(newPriority);
			}
		}

		/// <summary>
		/// Only villagers are counted. A profession outside the four handled cases throws.
		/// </summary>
		private void CountUnits()
		{
			CarrierCount = 0;
			WorkerCount = 0;
			BuilderCount = 0;
			OtherProfessionCount = 0;
			foreach (Unit unit in _owner.Units.Entities.Where(u =>
				u.UnitDefinition.designation == UnitDefinition.Designation.Villager))
				AdjustProfessionCountsFor(unit.CurrentProfession);
		}

		/// <summary>
		/// Calls come in pairs around an assignment: first negative, for the old profession, then
		/// positive, for whatever profession the unit has after the assignment calls.
		/// </summary>
		private void AdjustProfessionCountsFor(UnitProfession profession, bool negative = false)
		{
			int adj = negative ? -1 : 1;
			switch (profession)
			{
				case UnitProfession.Generic:
					OtherProfessionCount += adj;
					break;
				case UnitProfession.Worker:
					WorkerCount += adj;
					break;
				case UnitProfession.Carrier:
					CarrierCount += adj;
					break;
				case UnitProfession.Builder:
					BuilderCount += adj;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Counts the queued deliveries, and the queued regular tasks by profession; a profession
		/// outside the three listed throws.
		/// </summary>
		private void CountTasks()
		{
			// Regular tasks that do not implement ITaskWithProfession are not counted in any of
			// the three totals.
			QueuedDeliveryTaskCount = _queuedDeliveryTasks.Count;
			QueuedWorkTaskCount = 0;
			QueuedBuildTaskCount = 0;
			QueuedOtherProfessionTaskCount = 0;
			foreach (QueuedTask task in _queuedRegularTasks)
			{
				if (task.task is ITaskWithProfession prof)
				{
					switch (prof.TaskProfession)
					{
						case UnitProfession.Generic: QueuedOtherProfessionTaskCount++; break;
						case UnitProfession.Worker: QueuedWorkTaskCount++; break;
						case UnitProfession.Builder: QueuedBuildTaskCount++; break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
			}
		}

		/// <summary>
		/// Regular tasks run first, so they get the first pick of pooled units that both passes
		/// could use.
		/// </summary>
		private void AssignQueuedTasks()
		{
			if (!AnyUnitAvailableForTasks())
				return;

			TryAssignQueuedRegularTasks();

			TryAssignQueuedDeliveryTasks();
		}

		private bool AnyUnitAvailableForTasks()
		{
			foreach (List<Unit> workers in _availableWorkers.Values)
			{
				if (workers.Count > 0)
					return true;
			}

			return false;
		}

		/// <summary>
		/// For each priority, and for each item type, the queued deliveries for that item are
		/// matched with retrievable items and with units. Item types found unavailable are recorded
		/// in __affectedItems for the rest of this call, lower priorities included.
		/// </summary>
		private void TryAssignQueuedDeliveryTasks()
		{
			var __affectedItems = new List<ItemDefinition>();
			foreach (var priority in _priorities)
			{
				for (int i = 0; i < _queuedDeliveryTasks.Count; i++)
				{
					if (_queuedDeliveryTasks[i].taskPriority == priority)
					{
						IPlannedDeliveryTask task1 = (IPlannedDeliveryTask) _queuedDeliveryTasks[i].task;
						if (__affectedItems.Contains(task1.DesiredItem))
							continue;

						var __neededForProcessingTasks = new List<QueuedTask>();
						var __storageTasks = new List<QueuedTask>();

						// This collects later deliveries of the same item, at any priority.
						// Storage deliveries are gathered only until the first delivery needed for
						// processing appears; after that, only processing deliveries are used.
						for (int j = i; j < _queuedDeliveryTasks.Count; j++)
						{
							if (_queuedDeliveryTasks[j].task is IPlannedDeliveryTask task2 &&
							    task1.DesiredItem == task2.DesiredItem)
							{
								if (task2.NeededForProcessing)
									__neededForProcessingTasks.Add(_queuedDeliveryTasks[j]);

								if (__neededForProcessingTasks.Count == 0)
									__storageTasks.Add(_queuedDeliveryTasks[j]);
							}
						}

						List<QueuedTask> __checkedTasks = __neededForProcessingTasks.Count > 0
							? __neededForProcessingTasks
							: __storageTasks;

						// Items already in storage may be taken only to feed processing, not to
						// move them to other storage.
						bool allowStored = __neededForProcessingTasks.Count > 0;

						IEnumerable<Item> designated = _owner.Items.GetAllDesignated(task1.DesiredItem)
						                                     .Where(it => it.CanRetrieve(allowStored));
						if (!designated.Any())
						{
							//unavailable item, move to next task
							__affectedItems.Add(task1.DesiredItem);
							continue;
						}

						List<Item> items = designated.ToList();

						// At most min(items, tasks) deliveries are made. For example, 5 items and
						// 2 tasks give at most 2 runs.
						int maxRunCount = Mathf.Min(items.Count, __checkedTasks.Count);
						for (int j = 0; j < maxRunCount; j++)
						{
							// Only tasks whose employer is ready are weighed, grouped by delivery
							// Owner through CountDistinctFrom. DeliveryProportions picks an owner,
							// and then a random task for that owner is chosen. If no employer is
							// ready, the first task is taken.
							List<(EntityDefinition, int)> targetItems = __checkedTasks
							                                            .Where(ct => ct.employer.IsReady())
							                                            .CountDistinctFrom(
								                                            ct => ((IPlannedDeliveryTask) ct.task).Owner);

							QueuedTask chosenTask;

							if (targetItems.Count > 0)
							{
								var chosenDesignation =
									DeliveryProportions.Choose(task1.DesiredItem, targetItems);

								chosenTask = (from t in __checkedTasks
								              where ((IPlannedDeliveryTask) t.task).Owner == chosenDesignation
								              select t).ToList().GetRandom();
							}
							else
							{
								chosenTask = __checkedTasks[0];
							}

							__checkedTasks.Remove(chosenTask);

							var employerCoord = chosenTask.employer.GetSelfLocation();
							// The item picked by distance to the employer is taken out of the
							// candidates, so no two deliveries in one run share an item.
							Item nearestItem = items.ExtractMin(item => item.Coord.DistanceTo(employerCoord));
							items.Remove(nearestItem);

							Unit worker = GetBestWorker(chosenTask, chosenTask.task.GetLocationCoord(), false);

							// The chosen task has already been dropped from __checkedTasks but is
							// still queued, so it will be tried again next update.
							if (worker == null)
							{
								//break to the next active item
								break;
							}

							// The accepted entry stores the concrete task built for this item.
							// Later Complete or Abort calls must pass that concrete task, while
							// the employer is given both tasks.
							Task actualWork =
								((IPlannedDeliveryTask) chosenTask.task).PrepareActualTask(nearestItem);

							var acceptedTask = new AcceptedTask(actualWork, chosenTask.employer, worker, chosenTask.taskPriority);
							_acceptedTasks.Add(acceptedTask);
							AdjustProfessionCountsFor(worker.CurrentProfession, true);
							chosenTask.employer.TaskAccepted(worker, chosenTask.task, actualWork);
							worker.TaskAssigned(actualWork);
							AdjustProfessionCountsFor(worker.CurrentProfession);

							int index = _queuedDeliveryTasks.IndexOf(chosenTask);
							_queuedDeliveryTasks.RemoveAt(index);
							// When the removed entry sits at or before i, i-- keeps the loop
							// aligned. For example, if task1 itself is removed at i, the next i++
							// lands on the entry that shifted into its slot.
							if (index <= i)
								i--;
						}
					}
				}
			}
		}

		private void TryAssignQueuedRegularTasks()
		{
			foreach (var priority in _priorities)
			{
				for (int i = 0; i < _queuedRegularTasks.Count; i++)
				{
					if (_queuedRegularTasks[i].taskPriority == priority)
					{
						// This is recomputed for every task because assignments within this pass
						// change CarrierCount.
						bool hasMoreThanMinimumCarriers = CarrierCount > ProfessionProportions.minCarriers;
						Task task = _queuedRegularTasks[i].task;

						// Builder tasks are skipped once BuilderCount reaches maxBuilders.
						if (task is IPlannedDeliveryTask || (task is ITaskWithProfession prof &&
						    prof.TaskProfession == UnitProfession.Builder &&
						    BuilderCount >= ProfessionProportions.maxBuilders)) continue;

						// When carriers are at or below the minimum, only units for which
						// IsWaitingDedicatedToWorking holds may take the task.
						Unit worker = GetBestWorker(_queuedRegularTasks[i], task.GetLocationCoord(),
							!hasMoreThanMinimumCarriers);
						if (worker != null)
						{
							AdjustProfessionCountsFor(worker.CurrentProfession, true);
							AssignTask(i, worker);
							AdjustProfessionCountsFor(worker.CurrentProfession);
							// AssignTask removes the entry at i, so i-- lets the loop revisit that
							// slot.
							i--;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the accepted entry and cancels every other queued regular task that conflicts
		/// with it, skipping planned deliveries. Only then are the employer and the worker
		/// notified, and finally the entry is removed.
		/// </summary>
		private void AssignTask(int index, Unit worker)
		{
			var acceptedTask = new AcceptedTask(_queuedRegularTasks[index].task, _queuedRegularTasks[index].employer,
				worker, _queuedRegularTasks[index].taskPriority);
			_acceptedTasks.Add(acceptedTask);

			for (int i = 0; i < _queuedRegularTasks.Count; i++)
			{
				if (index == i)
					continue;

				if (_queuedRegularTasks[i].task is IPlannedDeliveryTask)
					continue;

				if (_queuedRegularTasks[i].task.ConflictsWith(_queuedRegularTasks[index].task))
				{
					CancelQueuedTask(_queuedRegularTasks[i].task);
					i--;
					// This tracks the assigned task as entries before it are removed. For example,
					// with index 4 and a conflict at 1, i drops to 0 and index to 3; a conflict at
					// 6 leaves index at 4.
					if (i < index)
						index--;
				}
			}

			_queuedRegularTasks[index].employer.TaskAccepted(worker, _queuedRegularTasks[index].task);
			worker.TaskAssigned(_queuedRegularTasks[index].task);

			_queuedRegularTasks.RemoveAt(index);
		}

		/// <summary>
		/// Units that desire the task are preferred. Only when none qualifies is a unit that can
		/// merely do it accepted. Within each stage, the closest unit wins.
		/// </summary>
		[Pure, CanBeNull]
		private Unit GetBestWorker(QueuedTask queuedTask, QuickCoord.Coord coord, bool mustAlreadyBeWorking)
		{
			var worker = GetBestWorker(queuedTask, coord, (u, t) => u.TaskDesired(t), mustAlreadyBeWorking);
			if (worker != null)
				return worker;

			worker = GetBestWorker(queuedTask, coord, (u, t) => u.TaskDoable(t), mustAlreadyBeWorking);
			if (worker != null)
				return worker;

			return null;
		}

		[Pure, CanBeNull]
		private Unit GetBestWorker(QueuedTask queuedTask, QuickCoord.Coord coord, Func<Unit, Task, bool> taskCheck,
			bool mustAlreadyBeWorking)
		{
			// The Worker occupation is used unless the task declares its own through
			// ITaskWithOccupation.
			var occupation = UnitOccupation.Worker;
			if (queuedTask.task is ITaskWithOccupation task)
				occupation = task.RequiredOccupation;

			IEnumerable<Unit> eligibleWorkers = _availableWorkers[occupation]
			                                       .Where(worker => taskCheck(worker, queuedTask.task) &&
			                                                        (!mustAlreadyBeWorking ||
			                                                         worker.IsWaitingDedicatedToWorking()));
			if (!eligibleWorkers.Any())
				return null;

			return GetClosestAvailableWorker(coord, eligibleWorkers);
		}

		/// <summary>
		/// A linear scan in which, because the comparison is strict, ties go to the earlier unit in
		/// pool order. A non-empty input never yields null.
		/// </summary>
		[Pure, NotNull]
		private Unit GetClosestAvailableWorker(QuickCoord.Coord coord, [NotNull, ItemNotNull] IEnumerable<Unit> workers)
		{
			Unit bestWorker = null;
			float bestDistance = 0;

			foreach (Unit worker in workers)
			{
				float distance = worker.GetLocation().DistanceTo(coord);
				if (bestWorker == null || distance < bestDistance)
				{
					bestWorker = worker;
					bestDistance = distance;
				}
			}

			return bestWorker;
		}

		/// <summary>
		/// Calls are dropped, including their argument expressions, unless the DEBUG_LOG symbol is
		/// defined.
		/// </summary>
		[Conditional("DEBUG_LOG")]
		private void __Log(string message)
		{
			UnityEngine.Debug.Log("[TASK MANAGER] " + message);
		}

		#region TaskManager's memory

		/// <summary>
		/// A pending request. Its priority can be changed in place through ChangeTaskPriority.
		/// </summary>
		[Saveable]
		private class QueuedTask
		{
			[Save] public Task task;
			[Save] public Employer employer;
			[Save] public TaskPriority taskPriority;

			public QueuedTask(Task task, Employer employer, TaskPriority taskPriority)
			{
				this.task = task;
				this.employer = employer;
				this.taskPriority = taskPriority;
			}

			[LoadConstructor]
			private QueuedTask()
			{
			}

			[OnLoaded]
			private void OnLoaded()
			{
				// A loaded priority of 0 is replaced with Normal, so the entry joins the Normal
				// assignment pass.
				if (taskPriority == 0)
					taskPriority = TaskPriority.Normal;
			}

			public void UpdatePriority(TaskPriority newPriority)
			{
				taskPriority = newPriority;
			}
		}

		/// <summary>
		/// A task that has been handed to a unit. The worker is kept so that AbortActiveTask can
		/// notify it.
		/// </summary>
		[Saveable]
		private class AcceptedTask
		{
			[Save] public Task task;
			[Save] public Employer employer;
			[Save] public Unit worker;
			[Save] public TaskPriority taskPriority;

			public AcceptedTask(Task task, Employer employer, Unit worker, TaskPriority taskPriority)
			{
				this.task = task;
				this.employer = employer;
				this.worker = worker;
				this.taskPriority = taskPriority;
			}

			[LoadConstructor]
			private AcceptedTask()
			{
			}

			[OnLoaded]
			private void OnLoaded()
			{
				if (taskPriority == 0)
					taskPriority = TaskPriority.Normal;
			}

			public void UpdatePriority(TaskPriority newPriority)
			{
				taskPriority = newPriority;
			}
		}

		/// <summary>
		/// Generic abstraction of a building or road.
		/// </summary>
		[Saveable]
		private abstract class Employer
		{
			/// <summary>
			/// actualTask is passed only by the delivery pass; regular assignments leave it null.
			/// </summary>
			public abstract void TaskAccepted(Unit worker, Task task, Task actualTask = null);

			public abstract void TaskCancelled(Task task);

			public abstract void TaskAborted(Task task);

			public abstract void TaskFinished(Task task);

			/// <summary>
			/// Read only by the delivery pass, where it filters which tasks are weighed by
			/// DeliveryProportions.
			/// </summary>
			public abstract bool IsReady();

			/// <summary>
			/// Used as the point from which the nearest delivery item is chosen.
			/// </summary>
			public abstract QuickCoord.Coord GetSelfLocation();

			public abstract bool Is(Building building);

			public abstract bool Is(Road road);
		}

		/// <summary>
		/// Forwards every callback to its building. Is(Road) always returns false, so a road change
		/// matches a building-employed task only through UsesRoad.
		/// </summary>
		[Saveable]
		private class BuildingEmployer : Employer
		{
			[Save] public Building Building { get; private set; }

			public BuildingEmployer([NotNull] Building building)
			{
				Building = building;
			}

			[LoadConstructor]
			private BuildingEmployer()
			{
			}

			public override void TaskAccepted(Unit worker, Task task, Task actualTask = null)
			{
				Building.TaskAccepted(worker, task, actualTask);
			}

			public override void TaskCancelled(Task task)
			{
				Building.TaskCancelled(task);
			}

			public override void TaskAborted(Task task)
			{
				Building.TaskAborted(task);
			}

			public override void TaskFinished(Task task)
			{
				Building.TaskFinished(task);
			}

			public override bool IsReady()
			{
				// Counts as ready only in the Ready state.
				return Building.CurrentState == BaseBuilding.State.Ready;
			}

			public override QuickCoord.Coord GetSelfLocation()
			{
				return Building.Coord;
			}

			public override bool Is(Building building)
			{
				return Building == building;
			}

			public override bool Is(Road road)
			{
				return false;
			}
		}

		/// <summary>
		/// The road counterpart of BuildingEmployer. Is(Building) always returns false, so building
		/// changes reach road-employed tasks only through UsesBuilding.
		/// </summary>
		[Saveable]
		private class RoadEmployer : Employer
		{
			[Save] public Road Road { get; private set; }

			public RoadEmployer([NotNull] Road road)
			{
				Road = road;
			}

			[LoadConstructor]
			private RoadEmployer()
			{
			}

			public override void TaskAccepted(Unit worker, Task task, Task actualTask = null)
			{
				Road.TaskAccepted(worker, task, actualTask);
			}

			public override void TaskCancelled(Task task)
			{
				Road.TaskCancelled(task);
			}

			public override void TaskAborted(Task task)
			{
				Road.TaskAborted(task);
			}

			public override void TaskFinished(Task task)
			{
				Road.TaskFinished(task);
			}

			public override bool IsReady()
			{
				return Road.CurrentState == BaseRoad.State.Ready;
			}

			public override QuickCoord.Coord GetSelfLocation()
			{
				return Road.Coord;
			}

			public override bool Is(Building building)
			{
				return false;
			}

			public override bool Is(Road road)
			{
				return Road == road;
			}
		}

		#endregion
	}
}
