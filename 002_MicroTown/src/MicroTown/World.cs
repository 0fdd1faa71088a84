/*
 * Sits at the top of the world hierarchy: it builds and saves the game-wide managers and reacts to
 * entity removal by informing the task manager and every unit. The full constructor creates each
 * manager with this world as owner and picks the objective definition by designation. The load
 * constructor leaves the managers for the saver to restore, so OnLoaded repeats the Prepare step
 * and runs the redeployment checks. ManagedUpdate runs the inherited entity updates before the
 * managers, and Recycle tears down pathing and then each entity collection.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class World : WorldWithKnowledge
    {
        [Save]
        public Stats Stats { get; private set; }
        [Save]
        public TaskManager TaskManager { get; private set; }
        [Save]
        public TechManager TechManager { get; private set; }
        [Save]
        public GoalManager GoalManager { get; private set; }
        [Save]
        public ObjectiveManager ObjectiveManager { get; private set; }
        [Save]
        public TutorialManager TutorialManager { get; private set; }
        [Save]
        public AchievementManager AchievementManager { get; private set; }


        public World(int width,
                     int length,
                     ObjectiveDefinition.Designation objectiveDesignation,
                     TutorialAmount tutorialAmount)
            : base(width, length)
        {
            Stats = new Stats(this);
            TaskManager = new TaskManager(this);
            TechManager = new TechManager(this);
            GoalManager = new GoalManager(this);
            TutorialManager = new TutorialManager(this, tutorialAmount);
            AchievementManager = new AchievementManager(this);
            // Prepare runs here and again in OnLoaded, because a loaded world skips this
            // constructor.
            AchievementManager.Prepare();
            ObjectiveDefinition objectiveDefinition = DefinitionManager.Instance.objectiveDefinitions.GetDefinition(objectiveDesignation);
            ObjectiveManager = new ObjectiveManager(this, objectiveDefinition);
        }

        [LoadConstructor]
        public World()
        {
        }

        [OnLoaded(LoadOrder.world)]
        private void OnLoaded(int version)
        {
            // Runs at LoadOrder.world, and the save version is handed to the world manager before
            // the other steps.
            WorldManager.Instance.CurrentSaveVersion = version;
            AchievementManager.Prepare();
            // Loops over a ToList copy, so the loop is not disturbed if a redeployment check adds
            // or removes buildings. Roads are handled the same way below.
            foreach (Building building in Buildings.Entities.ToList())
            {
                building.CheckForRedeployment();
            }

            foreach (Road road in Roads.Entities.ToList())
            {
                road.CheckForRedeployment();
            }
        }

        protected override void OnBuildingAdded(Building building)
        {
            base.OnBuildingAdded(building);
        }

        protected override void OnBuildingBeingDestroyed(Building building)
        {
            base.OnBuildingBeingDestroyed(building);
            // Passes null as the replacement, then lets every unit react to the building going
            // away.
            TaskManager.BuildingBeingAltered(building, null);
            foreach (Unit unit in Units.Entities)
            {
                unit.BuildingAltered(building);
            }
        }

        protected override void OnRoadBeingDestroyed(Road road)
        {
            base.OnRoadBeingDestroyed(road);
            TaskManager.RoadBeingAltered(road, null);
            foreach (Unit unit in Units.Entities)
            {
                unit.RoadAltered(road);
            }
        }

        protected override void OnUnitAdded(Unit unit)
        {
            base.OnUnitAdded(unit);
        }

        protected override void OnUnitBeingDestroyed(Unit removedUnit)
        {
            base.OnUnitBeingDestroyed(removedUnit);
            // Units has already dropped removedUnit before this event fires, so only the remaining
            // units are told.
            foreach (Unit unit in Units.Entities)
            {
                unit.UnitRemoved(removedUnit);
            }
        }

        public override void ManagedUpdate(float deltaTime)
        {
            // The entity collections and the horde update first through the base chain, then
            // tasks, tutorial, achievements and stats. TaskManager takes no delta time.
            base.ManagedUpdate(deltaTime);
            TaskManager.ManagedUpdate();
            TutorialManager.ManagedUpdate(deltaTime);
            AchievementManager.ManagedUpdate(deltaTime);
            Stats.ManagedUpdate(deltaTime);
        }

        public void Recycle()
        {
            // Pathing is dismantled before any entity collection is recycled.
            PathSearcher.Dismantle();
            Buildings.Recycle();
            Units.Recycle();
            Items.Recycle();
            Roads.Recycle();
            Props.Recycle();
            Tiles.Recycle();
        }

        public bool BuildingSupplyingResearched(BuildingDefinition.SuppliedItem suppliedItem)
        {
            // Maps a supplied item to the tech that unlocks it: Tools need Smelting and Clothing
            // needs Clothing. Any other value throws.
            switch (suppliedItem)
            {
                case BuildingDefinition.SuppliedItem.Tools:
                    return TechManager.IsTechUnlocked(DefinitionManager.Instance.techDefinitions.GetDefinition(TechDefinition.Designation.Smelting));
                case BuildingDefinition.SuppliedItem.Clothing:
                    return TechManager.IsTechUnlocked(DefinitionManager.Instance.techDefinitions.GetDefinition(TechDefinition.Designation.Clothing));
                default:
                    throw new ArgumentOutOfRangeException(nameof(suppliedItem), suppliedItem, null);
            }
        }
    }
}
