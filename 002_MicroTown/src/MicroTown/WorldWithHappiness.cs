/*
 * Tracks how content the town is. Each happiness-producing building definition gets a
 * BuildingHappinessInfo keyed by designation. A full RecalculateHappiness follows any building or
 * unit being added or destroyed, any building state change, and each HappinessChanged event from a
 * tracked building. That pass assigns auxiliary buildings to auxiliarized providers, then sums
 * per-type current and max happiness. It then applies overpopulation and homelessness penalties
 * and maps the total to a WorldHappiness tier and a Productivity multiplier. Every override calls
 * the base first, so WorldWithPopulation has already updated VillagerLimit when the penalties read
 * it.
 */
#region Usings

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using QuickSaver;
    using UnityEngine;

#endregion

namespace MicroTown
{
    [Saveable]
    public abstract class WorldWithHappiness : WorldWithPopulation
    {
        #region Properties

        [Save]
        public WorldHappiness Happiness { get; private set; }

        [Save]
        public int TotalHappiness { get; private set; }

        /// <summary>
        /// Sum of the per-type maximums plus the overpopulation penalty; the homelessness penalty
        /// lowers only TotalHappiness.
        /// </summary>
        [Save]
        public int MaxHappiness { get; private set; }

        [Save]
        public int OverpopulationHappiness { get; private set; }

        [Save]
        public int HomelessnessHappiness { get; private set; }

        /// <summary>
        /// Set from the Happiness tier: 1 at Average, 1 minus a configured reduction at Low and
        /// Lowest, 1 plus a configured increase at High and Highest.
        /// </summary>
        [Save]
        public float Productivity { get; private set; }
        
        [Save]
        public float UnitHappinessConsumption { get; private set; }

        /// <summary>
        /// One entry per happiness-producing designation, created in the constructor; the overrides
        /// index it directly, so every such designation must have an entry.
        /// </summary>
        [Save] private Dictionary<BuildingDefinition.Designation, BuildingHappinessInfo> _happinessProvidingBuildings;

        public ReadOnlyCollection<BuildingHappinessInfo> HappinessProvidingBuildings
        {
            get
            {
                // A new list is built on every read, but it holds the live info objects, and its
                // order follows dictionary enumeration.
                return new ReadOnlyCollection<BuildingHappinessInfo>(_happinessProvidingBuildings.Values.ToList());
            }
        }

        #endregion

        /// <summary>
        /// The base constructor runs first, so population state is set up before the first
        /// RecalculateHappiness.
        /// </summary>
        protected WorldWithHappiness(int width, int length) : base(width, length)
        {
            _happinessProvidingBuildings =
                new Dictionary<BuildingDefinition.Designation, BuildingHappinessInfo>();

            foreach (var buildingDefinition in
                DefinitionManager.Instance.buildingDefinitions.definitions)
            {
                if (buildingDefinition.producesHappiness)
                {
                    _happinessProvidingBuildings.Add(buildingDefinition.designation,
                                                     new BuildingHappinessInfo(buildingDefinition));
                }
            }

            RecalculateHappiness();
        }

        /// <summary>
        /// Used when loading a save; fields are left for the saver to fill and no recalculation
        /// runs.
        /// </summary>
        [LoadConstructor]
        protected WorldWithHappiness()
        {
        }

        protected override void OnBuildingAdded(Building building)
        {
            base.OnBuildingAdded(building);

            // Only happiness producers are tracked and subscribed, but every added building
            // triggers a recalculation, since it may be an auxiliary or change VillagerLimit.
            if (building.BuildingDefinition.producesHappiness)
            {
                _happinessProvidingBuildings[building.BuildingDefinition.designation].buildings.Add(building);
                // Lets a change in one building's HappinessAmount rerun the whole calculation.
                building.HappinessChanged += OnBuildingHappinessAmountChanged;
            }

            RecalculateHappiness();
        }

        protected override void OnBuildingBeingDestroyed(Building building)
        {
            base.OnBuildingBeingDestroyed(building);

            if (building.BuildingDefinition.producesHappiness)
            {
                _happinessProvidingBuildings[building.BuildingDefinition.designation].buildings.Remove(building);
                // Unsubscribing stops a destroyed building from triggering further recalculations.
                building.HappinessChanged -= OnBuildingHappinessAmountChanged;
            }

            RecalculateHappiness();
        }

        protected override void OnBuildingStateChanged(Building building)
        {
            base.OnBuildingStateChanged(building);

            // Needed because only buildings in the Ready state count as working or as free
            // auxiliaries.
            RecalculateHappiness();
        }

        protected override void OnUnitAdded(Unit unit)
        {
            base.OnUnitAdded(unit);

            RecalculateHappiness();
        }

        protected override void OnUnitBeingDestroyed(Unit unit)
        {
            base.OnUnitBeingDestroyed(unit);

            RecalculateHappiness();
        }

        /// <summary>
        /// Per-designation figures exposed through HappinessProvidingBuildings and rewritten on
        /// each recalculation; buildings holds the tracked instances of that definition.
        /// </summary>
        [Saveable]
        public class BuildingHappinessInfo
        {
            [SaveExternal]
            public BuildingDefinition definition;

            [Save] public List<Building> buildings;

            [Save]
            public int currentHappiness = 0;

            [Save]
            public int maxHappiness = 0;

            /// <summary>
            /// Only written for definitions whose happiness is allocated.
            /// </summary>
            [Save]
            public int potentialHappiness = 0;

            [Save]
            public int possibleHappiness = 0;
            
            [Save]
            public int coveredPopulation = 0;

            [LoadConstructor]
            private BuildingHappinessInfo()
            {
            }

            public BuildingHappinessInfo(BuildingDefinition definition)
            {
                this.definition = definition;
                buildings = new List<Building>();
            }
        }
        
        #region Happiness logic

        /// <summary>
        /// Recomputes every figure from scratch each call. Providers that are not Ready keep their
        /// last auxiliary amount, but it is never summed.
        /// </summary>
        private void RecalculateHappiness()
        {
            TotalHappiness = 0;
            MaxHappiness = 0;

            var globalValues = DefinitionManager.Instance.globalValues;

            // Calculating convent auxiliary happiness
            foreach (var valuePair in _happinessProvidingBuildings)
            {
                // Auxiliary amounts must be set on providers before the second loop sums
                // HappinessAmount.
                if (valuePair.Value.definition.happinessProduction == BuildingDefinition.HappinessProduction.Auxiliarized)
                {
                    // Right now we are limiting the amount of auxiliaries to one convent.
                    // If we need more conventus types, we would need to implement a better
                    // way to store the auxiliary type.
                    // Other option is build the auxiliaries on the fly but we lose good feedback
                    var auxiliary = valuePair.Value.definition.auxiliaryBuildings[0].building.designation;

                    // Keeps track of processed auxiliaries to not reprocess
                    var processed = new List<Building>();
                    // processed is shared by all providers of this type, so an auxiliary counts
                    // only for the first provider in list order that reaches it. Example: with
                    // capacity 2, provider A with three free auxiliaries in range takes two, and
                    // provider B, in range of those two and the third, gets 1.
                    foreach (var provider in valuePair.Value.buildings)
                    {
                        if (provider.CurrentState == BaseBuilding.State.Ready)
                        {
                            // Find auxiliaries in range
                            var auxiliaries = this.Buildings.GetEntitiesInHexTileRange(provider.TileCoord,
                                                                                       provider.BuildingDefinition.auxiliaryBuildingRange,
                                                                                       b => b.BuildingDefinition.designation == auxiliary);

                            // Calculate how many auxiliaries will be used. Clamped at the providers capacity.
                            var usedAux = 0;
                            foreach (var aux in auxiliaries)
                            {
                                if (aux.CurrentState == BaseBuilding.State.Ready && !processed.Contains(aux))
                                {
                                    processed.Add(aux);
                                    usedAux += 1;
                                    // Stops at capacity so the remaining auxiliaries stay free for
                                    // later providers.
                                    if (usedAux == valuePair.Value.definition.happinessCapacity)
                                    {
                                        break;
                                    }
                                }
                            }

                            provider.SetAuxiliaryHappiness(usedAux);
                        }
                    }
                }
            }

            foreach (var valuePair in _happinessProvidingBuildings)
            {
                var info = valuePair.Value;

                // Only Ready buildings count as working, and only their HappinessAmount is summed.
                var workingCount = info.buildings.Count(b => b.CurrentState == BaseBuilding.State.Ready);
                var currentHappiness =
                    info.buildings.Where(b => b.CurrentState == BaseBuilding.State.Ready).Sum(b => b.HappinessAmount);

                // Allocated happiness is limited by population: each point needs
                // happinessAllocation villagers, using integer division. Example: capacity 3 with
                // 2 working gives potential 6, and 25 villagers with allocation 10 gives possible
                // 2. Max is then 2, current is at most 2, and coveredPopulation is 60.
                // happinessAllocation must be non-zero here.
                if (info.definition.happinessIsAllocated)
                {
                    var potentialHappinessCount = info.definition.happinessCapacity * workingCount;
                    var possibleHappinessCount = (Units.VillagerCount / info.definition.happinessAllocation);
                    info.potentialHappiness = potentialHappinessCount;
                    info.maxHappiness = Mathf.Min(potentialHappinessCount, possibleHappinessCount);
                    info.currentHappiness = Mathf.Min(currentHappiness, possibleHappinessCount);
                    info.possibleHappiness = possibleHappinessCount;
                    info.coveredPopulation = potentialHappinessCount * info.definition.happinessAllocation;
                    
                    
                }
                else
                {
                    // Unallocated happiness ignores population and the summed HappinessAmount:
                    // current and max both equal capacity times working buildings, and the whole
                    // village counts as covered.
                    var potentialHappinessCount = info.definition.happinessCapacity * workingCount;
                    info.maxHappiness = potentialHappinessCount;
                    info.currentHappiness = potentialHappinessCount;
                    info.possibleHappiness = potentialHappinessCount;
                    info.coveredPopulation = Units.VillagerCount;
                }

                TotalHappiness += info.currentHappiness;
                MaxHappiness += info.maxHappiness;
            }

            // One point lost per started block of numberOfVillagersForUnhappiness villagers beyond
            // the minimum, applied to both total and max. Example: minimum 20, block 10 and 25
            // villagers give -ceil(5 / 10) = -1, while exactly 20 gives 0.
            if (Units.VillagerCount >= globalValues.minNumberOfVillagersForUnhappiness)
            {
                var overpopulationLength = Units.VillagerCount - globalValues.minNumberOfVillagersForUnhappiness;
                var numberOfVillagersForUnhappiness = globalValues.numberOfVillagersForUnhappiness;
                OverpopulationHappiness = -Mathf.CeilToInt((float)overpopulationLength / numberOfVillagersForUnhappiness);
                TotalHappiness += OverpopulationHappiness;
                MaxHappiness += OverpopulationHappiness;
            }
            else
            {
                OverpopulationHappiness = 0;
            }

            // Counts villagers above VillagerLimit, one point per started block. Example: limit
            // 10, 13 villagers and block 5 give -ceil(3 / 5) = -1.
            if (Units.VillagerCount > VillagerLimit)
            {
                var homelessVillagers = Units.VillagerCount - VillagerLimit;
                var numberOfHomelessForUnhappiness = globalValues.numberOfHomelessForUnhappiness;
                HomelessnessHappiness = -Mathf.CeilToInt((float) homelessVillagers / numberOfHomelessForUnhappiness);
                TotalHappiness += HomelessnessHappiness;
            }
            else
            {
                HomelessnessHappiness = 0;
            }

            // Calculating happiness status
            var thresholds = globalValues.happinessThresholds;
            // Low tiers are checked first and Highest before High, so overlapping thresholds
            // resolve to the lower tier, then to the more extreme high one. A total equal to a
            // threshold falls into that tier.
            if (TotalHappiness <= thresholds.lowestThreshold)
            {
                Happiness = WorldHappiness.Lowest;
            }
            else if (TotalHappiness <= thresholds.lowThreshold)
            {
                Happiness = WorldHappiness.Low;
            }
            else if (TotalHappiness >= thresholds.highestThreshold)
            {
                Happiness = WorldHappiness.Highest;
            }
            else if (TotalHappiness >= thresholds.highThreshold)
            {
                Happiness = WorldHappiness.High;
            }
            else
            {
                Happiness = WorldHappiness.Average;
            }

            // Setting the productivity
            var productivityValues = globalValues.productivityValues;
            // Example: with lowReduction 0.2, the Low tier gives productivity 0.8.
            switch (Happiness)
            {
                case WorldHappiness.Lowest:
                    Productivity = 1 - productivityValues.lowestReduction;
                    break;
                case WorldHappiness.Low:
                    Productivity = 1 - productivityValues.lowReduction;
                    break;
                case WorldHappiness.Average:
                    Productivity = 1;
                    break;
                case WorldHappiness.High:
                    Productivity = 1 + productivityValues.highIncrease;
                    break;
                case WorldHappiness.Highest:
                    Productivity = 1 + productivityValues.highestIncrease;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Handler for each tracked building's HappinessChanged event.
        /// </summary>
        private void OnBuildingHappinessAmountChanged()
        {
            RecalculateHappiness();
        }

        #endregion
    }
    
}
