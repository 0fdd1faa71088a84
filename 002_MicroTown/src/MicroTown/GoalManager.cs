/*
 * Tracks every goal definition as it moves one way through three lists: active, then completed
 * once its conditions hold, then claimed once its knowledge award is paid. The constructor seeds
 * goals flagged activeFromStart, runs one evaluation, and then hooks tech, item, unit and building
 * events. From then on, any of those world changes triggers CheckForChanges, which activates newly
 * eligible goals and completes satisfied ones. Changes to the lists raise GoalValuesChanged and
 * GoalDisplayChanged. An evaluation that changes no list raises GoalMinorDisplayChanged instead,
 * since progress counts shown by FormatGoalCondition may still have moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
[Saveable]
public class GoalManager
{
    /// <summary>
    /// ActiveGoal, CompletedGoal and ClaimedGoal each only wrap a definition; which list an entry
    /// sits in is its state.
    /// </summary>
    [Saveable]
    public class ActiveGoal
    {
        [SaveExternal] public GoalDefinition definition;

        public ActiveGoal([NotNull]GoalDefinition definition)
        {
            this.definition = definition;
        }

        [LoadConstructor]
        private ActiveGoal()
        {
        }
    }
    
    [Saveable]
    public class CompletedGoal
    {
        [SaveExternal] public GoalDefinition definition;

        public CompletedGoal([NotNull] GoalDefinition definition)
        {
            this.definition = definition;
        }

        [LoadConstructor]
        private CompletedGoal()
        {
        }
    }
    
    [Saveable]
    public class ClaimedGoal
    {
        [SaveExternal] public GoalDefinition definition;

        public ClaimedGoal([NotNull]GoalDefinition definition)
        {
            this.definition = definition;
        }

        [LoadConstructor]
        private ClaimedGoal()
        {
        }
    }

    /// <summary>
    /// Every lookup in this class finds a definition by == against the entries of these three
    /// lists.
    /// </summary>
    [Save] private World _owner;
    [Save] private List<ActiveGoal>		_activeGoals;
    [Save] private List<CompletedGoal>	_completedGoals;
    [Save] private List<ClaimedGoal>	_claimedGoals;
   
    public List<ActiveGoal>    ActiveGoals		=> _activeGoals;
    public List<CompletedGoal> CompletedGoals	=> _completedGoals;
    public List<ClaimedGoal>   ClaimedGoals		=> _claimedGoals;
	
	[Save] public event Action GoalValuesChanged;
	public event Action GoalDisplayChanged;
	public event Action GoalMinorDisplayChanged;
	
	public GoalManager(World owner)
	{
		_owner = owner;
		_activeGoals = new List<ActiveGoal>();
		_completedGoals = new List<CompletedGoal>();
		_claimedGoals = new List<ClaimedGoal>();

		// While the constructor runs, no one has subscribed yet, so the events raised by
		// ActivateGoal reach no handlers.
		foreach (var goal in DefinitionManager.Instance.goalDefinitions.definitions)
		{
			if (!goal.activeFromStart)
			{
				continue;
			}
			ActivateGoal(goal);
		}
		
		// Run once before the subscriptions below, so goals already satisfied at creation are
		// picked up at once.
		CheckForChanges();

        // These handlers are only attached here, in the world-based constructor.
        owner.TechManager.TechValuesChanged += OnTechsChanged;
		owner.Items.ItemAdded += OnItemAdded;
		owner.Items.ItemBeingDestroyed += OnItemRemoved;
		owner.Units.UnitAdded += OnUnitAdded;
		owner.Units.UnitBeingDestroyed += OnUnitRemoved;
		owner.Buildings.BuildingAdded += OnBuildingAdded;
		owner.Buildings.BuildingStateChanged += OnBuildingStateChanged;
		owner.Buildings.BuildingBeingDestroyed += OnBuildingRemoved;
	}

	[LoadConstructor]
	private GoalManager()
	{
	}
	
	/// <summary>
	/// Precondition: definition is currently in the completed list. The award is read from the
	/// matched entry, and the goal then moves from completed to claimed.
	/// </summary>
	public void ClaimGoal([NotNull] GoalDefinition definition)
	{
		var completedGoal = _completedGoals.FirstOrDefault(ag => ag.definition == definition);
		var award = completedGoal.definition.knowledgeAward;
		_owner.IncreaseKnowledge(award);
		_completedGoals.Remove(completedGoal);
		_claimedGoals.Add(new ClaimedGoal(definition));
		
		GoalValuesChanged?.Invoke();
		GoalDisplayChanged?.Invoke();
	}

	public bool IsGoalCompletedOrClaimed([NotNull] GoalDefinition definition)
	{
		// Checks only the completed and claimed lists; an active goal returns false.
		return _claimedGoals.Any(cg => cg.definition == definition) || _completedGoals.Any(cg => cg.definition == definition);
	}
	
	private void ActivateGoal([NotNull] GoalDefinition definition)
	{
		_activeGoals.Add(new ActiveGoal(definition));
		GoalValuesChanged?.Invoke();
		GoalDisplayChanged?.Invoke();
	}

	private void CompleteGoal([NotNull] GoalDefinition definition)
	{
		// Adds to the completed list even when no active entry matches; it removes at most one
		// active entry.
		var activeGoal = _activeGoals.FirstOrDefault(ag => ag.definition == definition);
		if (activeGoal != null)
		{
			_activeGoals.Remove(activeGoal);
		}
		_completedGoals.Add(new CompletedGoal(definition));
		GoalValuesChanged?.Invoke();
		GoalDisplayChanged?.Invoke();
	}
	
	private void OnTechsChanged()
	{
		CheckForChanges();
	}
	
	private void OnItemAdded(Item item)
	{
		CheckForChanges();
	}

	private void OnItemRemoved(Item item)
	{
		CheckForChanges();
	}
	
	private void OnUnitAdded(Unit unit)
	{
		CheckForChanges();
	}

	private void OnUnitRemoved(Unit unit)
	{
		CheckForChanges();
	}

	private void OnBuildingAdded(Building building)
	{
		CheckForChanges();
	}

	private void OnBuildingStateChanged(Building building)
	{
		CheckForChanges();
	}

	private void OnBuildingRemoved(Building building)
	{
		CheckForChanges();
	}

	private void CheckForChanges()
	{
		var changed = false;
		// First pass: a definition is activated only if it is in none of the three lists and its
		// RequirementsMet check passes. A goal activated here can also be completed by the second
		// pass in the same call.
		foreach (var definition in DefinitionManager.Instance.goalDefinitions.definitions)
		{
			if (_activeGoals.Any(ag => ag.definition == definition) || _completedGoals.Any(cg => cg.definition == definition) || _claimedGoals.Any(cg => cg.definition == definition))
			{
				continue;
			}
			if (definition.RequirementsMet(_owner))
			{
				_activeGoals.Add(new ActiveGoal(definition));
				changed = true;
			}
		}

		for (var i = 0; i < _activeGoals.Count; i++)
		{
			if (!AreGoalConditionsComplete(_activeGoals[i]))
			{
				continue;
			}
			_completedGoals.Add(new CompletedGoal(_activeGoals[i].definition));
			// After RemoveAt the next goal shifts into index i, so i is stepped back to avoid
			// skipping it. For example, with [A, B] and A done, i goes 0 → -1 → 0 and B is checked
			// next.
			_activeGoals.RemoveAt(i);
			i--;
			changed = true;
		}

		if (changed)
		{
			GoalValuesChanged?.Invoke();
			GoalDisplayChanged?.Invoke();
		}
		else
		{
			GoalMinorDisplayChanged?.Invoke();
		}
	}

	private bool AreGoalConditionsComplete(ActiveGoal activeGoal)
	{
		// Every entry must hold. A definition with no entries counts as complete as soon as it is
		// active.
		foreach (var entry in activeGoal.definition.entries)
		{
			if (!IsGoalConditionComplete(entry))
			{
				return false;
			}
		}
		return true;
	}

	public bool IsGoalConditionComplete(GoalDefinition.ConditionEntry condition)
	{
		switch (condition.condition)
		{
			// None breaks out of the switch and reaches the throw below, so it raises
			// ArgumentOutOfRangeException just like an unknown value.
			case GoalDefinition.Condition.None: break;
			case GoalDefinition.Condition.CraftedItems: return (_owner.Items.GetCraftedCount(condition.item) >= condition.value);
			case GoalDefinition.Condition.ConsumedItems: return (_owner.Items.GetConsumedCount(condition.item) >= condition.value);
			// Only buildings in the Ready state count.
			case GoalDefinition.Condition.HaveBuildings: return _owner.Buildings.GetCount(condition.building, MicroTown.BaseBuilding.State.Ready) >= condition.value;
			case GoalDefinition.Condition.HaveVillagers: return _owner.Units.VillagerCount >= condition.value;
            case GoalDefinition.Condition.CraftedTrees: return _owner.Props.CraftedTreeCount >= condition.value;
            // Ready roads of both types add together. For example, 3 of road and 2 of roadAlt give
            // 5, which meets a value of 5. With no roadAlt, only road counts.
            case GoalDefinition.Condition.HaveRoads: return (_owner.Roads.GetCount(condition.road, MicroTown.BaseRoad.State.Ready) + (condition.roadAlt != null ? _owner.Roads.GetCount(condition.roadAlt, MicroTown.BaseRoad.State.Ready) : 0)) >= condition.value;
            default: throw new ArgumentOutOfRangeException();
        }
        throw new ArgumentOutOfRangeException();
	}

    public string FormatGoalCondition(GoalDefinition.ConditionEntry condition)
    {
        switch (condition.condition)
        {
            case GoalDefinition.Condition.None: break;
            // Each case builds a tag in square brackets followed by "current / target", for
            // example "[I=<designation>] 3 / 10". The current counts come from the same sources
            // that IsGoalConditionComplete tests.
            case GoalDefinition.Condition.CraftedItems: return "[I="+condition.item.designation+"] " + (_owner.Items.GetCraftedCount(condition.item)) + " / " + condition.value;
            case GoalDefinition.Condition.ConsumedItems: return "[I=" + condition.item.designation + "] " + (_owner.Items.GetConsumedCount(condition.item)) + " / " + condition.value;
            case GoalDefinition.Condition.HaveBuildings: return "[B=" + condition.building.designation + "] " + _owner.Buildings.GetCount(condition.building, MicroTown.BaseBuilding.State.Ready) + " / " + condition.value;
            case GoalDefinition.Condition.HaveVillagers: return "[U=Villager] " + _owner.Units.VillagerCount + " / " + condition.value;
            case GoalDefinition.Condition.CraftedTrees: return "[P=Tree] " + _owner.Props.CraftedTreeCount + " / " + condition.value;
            // With roadAlt set, both tags are shown, followed by the combined Ready count of the
            // two road types.
            case GoalDefinition.Condition.HaveRoads: return "[R=" + condition.road.designation + "] " + (condition.roadAlt != null ? " / [R=" + condition.roadAlt.designation + "] " : "") + (_owner.Roads.GetCount(condition.road, MicroTown.BaseRoad.State.Ready) + (condition.roadAlt != null ? _owner.Roads.GetCount(condition.roadAlt, MicroTown.BaseRoad.State.Ready) : 0)) + " / " + condition.value;
            default: throw new ArgumentOutOfRangeException();
        }
        throw new ArgumentOutOfRangeException();
    }
	
	/// <summary>
	/// Moves every active goal to completed without checking any conditions.
	/// </summary>
	public void __CompleteAll()
	{
		foreach (var goal in _activeGoals)
		{
			_completedGoals.Add(new CompletedGoal(goal.definition));
		}
		_activeGoals.Clear();
		GoalValuesChanged?.Invoke();
		GoalDisplayChanged?.Invoke();
		
	}
	
	/// <summary>
	/// Forces one goal to completed through CompleteGoal, whether or not it was active.
	/// </summary>
	public void __CompleteGoal([NotNull] GoalDefinition definition)
	{
		CompleteGoal(definition);
	}
}
}
