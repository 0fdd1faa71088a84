/*
 * Keeps the villager housing limit. Each definition with a positive unitLimitIncrease gets a
 * BuildingPopulationInfo. RecalculatePopulation reruns on adding or removing a housing building,
 * on any building state change, and on adding or removing a villager. That pass sets VillagerLimit
 * to the sum, per housing type, of Ready buildings times unitLimitIncrease, and marks Population
 * Homeless when villagers exceed it. Clothing usage scales with how full that housing is.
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
    public abstract class WorldWithPopulation : WorldWithNavigation
    {
        #region Properties

        [Save] public WorldPopulation Population { get; private set; }

        [Save]
        public int VillagerLimit { get; private set; }

        /// <summary>
        /// Entries exist only for designations with positive unitLimitIncrease; the overrides index
        /// it directly after skipping zero-increase buildings.
        /// </summary>
        [Save] private Dictionary<BuildingDefinition.Designation, BuildingPopulationInfo> _housingProvidingBuildings;

        public ReadOnlyCollection<BuildingPopulationInfo> HousingProvidingBuildings
        {
            get
            {
                return new ReadOnlyCollection<BuildingPopulationInfo>(_housingProvidingBuildings.Values.ToList());
            }
        }
        
        #endregion

        protected WorldWithPopulation(int width, int length) : base(width, length)
        {
            VillagerLimit = 0;
            _housingProvidingBuildings =
                new Dictionary<BuildingDefinition.Designation, BuildingPopulationInfo>();

            foreach (var buildingDefinition in
                DefinitionManager.Instance.buildingDefinitions.definitions)
            {
                if (buildingDefinition.unitLimitIncrease > 0)
                {
                    _housingProvidingBuildings.Add(buildingDefinition.designation,
                                                   new BuildingPopulationInfo(buildingDefinition));
                }
            }

            RecalculatePopulation();
        }

        [LoadConstructor]
        protected WorldWithPopulation()
        {
        }

        protected override void OnBuildingAdded(Building building)
        {
            base.OnBuildingAdded(building);

            // A building adding no housing cannot change the limit, so it is neither tracked nor
            // recalculated.
            if (building.BuildingDefinition.unitLimitIncrease == 0)
            {
                return;
            }

            _housingProvidingBuildings[building.BuildingDefinition.designation].buildings.Add(building);
            RecalculatePopulation();
        }

        protected override void OnBuildingBeingDestroyed(Building building)
        {
            base.OnBuildingBeingDestroyed(building);

            if (building.BuildingDefinition.unitLimitIncrease == 0)
            {
                return;
            }

            _housingProvidingBuildings[building.BuildingDefinition.designation].buildings.Remove(building);
            RecalculatePopulation();
        }

        protected override void OnBuildingStateChanged(Building building)
        {
            base.OnBuildingStateChanged(building);

            // A state change can move a housing building in or out of Ready, which changes the
            // limit.
            RecalculatePopulation();
        }

        protected override void OnUnitAdded(Unit unit)
        {
            base.OnUnitAdded(unit);

            // Only villagers count against housing, so other units skip the recalculation.
            if (unit.UnitDefinition.designation != UnitDefinition.Designation.Villager)
            {
                return;
            }

            RecalculatePopulation();
        }

        protected override void OnUnitBeingDestroyed(Unit unit)
        {
            base.OnUnitBeingDestroyed(unit);

            if (unit.UnitDefinition.designation != UnitDefinition.Designation.Villager)
            {
                return;
            }

            RecalculatePopulation();
        }

        [Saveable]
        public class BuildingPopulationInfo
        {
            [SaveExternal]
            public BuildingDefinition definition;

            [Save] public List<Building> buildings;

            [Save]
            public int housing = 0;

            [LoadConstructor]
            private BuildingPopulationInfo()
            {
            }

            public BuildingPopulationInfo(BuildingDefinition definition)
            {
                this.definition = definition;
                buildings = new List<Building>();
            }
        }

        /// <summary>
        /// Scales the configured clothing rate by occupancy capped at 1. Example: rate 2 with 6
        /// villagers and limit 12 gives 1, and 20 villagers gives 2. A limit of 0 returns 0 instead
        /// of dividing by zero.
        /// </summary>
        public float GetClothingUsageSpeed()
        {
            if (VillagerLimit == 0)
            {
                return 0;
            }

            return DefinitionManager.Instance.globalValues.clothingSupplyUsageSpeed
                   * Mathf.Min(1, (float) Units.VillagerCount / VillagerLimit);
        }

        public float GetToolUsageSpeed()
        {
            return DefinitionManager.Instance.globalValues.toolSupplyUsageSpeed;
        }

        /// <summary>
        /// Example: three Ready houses with increase 4 give a limit of 12. At 13 villagers
        /// Population becomes Homeless; at 12 it stays Housed.
        /// </summary>
        private void RecalculatePopulation()
        {
            VillagerLimit = 0;
            foreach (var valuePair in _housingProvidingBuildings)
            {
                var info = valuePair.Value;

                var housing = info.buildings.Count(b => b.CurrentState == BaseBuilding.State.Ready)
                              * info.definition.unitLimitIncrease;

                info.housing = housing;
                VillagerLimit += housing;
            }

            if (Units.VillagerCount > VillagerLimit)
            {
                Population = WorldPopulation.Homeless;
            }
            else
            {
                Population = WorldPopulation.Housed;
            }
        }
    }

}
