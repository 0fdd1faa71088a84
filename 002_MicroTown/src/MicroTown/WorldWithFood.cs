/*
 * Models food consumption and starvation on top of the happiness layer. FoodCount follows every
 * food item added or destroyed and sets the Food level, and FoodConsumption sums the
 * foodConsumption of live villagers. Each update drains ActiveFoodAmount, the unit of food
 * currently being eaten. When it runs out, a random stored food item is pulled to refill it. With
 * nothing stored, a starve timer builds up and kills a random villager each time it reaches
 * unitStarveTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MicroTown
{
    [Saveable]
    public abstract class WorldWithFood : WorldWithHappiness
    {
        [Save]
        public WorldFood Food { get; private set; }
        [Save]
        public int FoodCount { get; private set; }
        /// <summary>
        /// Seconds spent starving. Leftover time carries over past a kill, and the timer decays
        /// back to zero once food is available again.
        /// </summary>
        [Save]
        protected float _unitStarveTimer;
        [Save]
        public float FoodConsumption { get; private set; }
        [Save]
        public float ActiveFoodAmount { get; private set; }

        protected WorldWithFood(int width, int length)
            : base(width, length)
        {
            // The world starts with one full unit of food in use, and RecalculateFood sets Food to
            // Starving because FoodCount is 0.
            ActiveFoodAmount = 1;
            FoodCount = 0;
            RecalculateFood();
        }


        [LoadConstructor]
        protected WorldWithFood()
        {
        }

        public bool CanSpawnUnitWithinLimits()
        {
            // Spawning needs room under VillagerLimit and at least minFoodStoredToSpawnUnit food
            // items, the same threshold that separates Low from Stocked.
            return Units.VillagerCount < VillagerLimit &&
                   FoodCount >= DefinitionManager.Instance.globalValues.minFoodStoredToSpawnUnit;
        }

        protected override void OnUnitAdded(Unit unit)
        {
            base.OnUnitAdded(unit);
            if (unit.UnitDefinition.designation != UnitDefinition.Designation.Villager)
            {
                return;
            }

            FoodConsumption += unit.UnitDefinition.foodConsumption;
        }

        protected override void OnUnitBeingDestroyed(Unit unit)
        {
            base.OnUnitBeingDestroyed(unit);
            if (unit.UnitDefinition.designation != UnitDefinition.Designation.Villager)
            {
                return;
            }

            FoodConsumption -= unit.UnitDefinition.foodConsumption;
        }

        protected override void OnItemAdded(Item item)
        {
            base.OnItemAdded(item);
            if (!item.ItemDefinition.food)
            {
                return;
            }

            FoodCount++;
            RecalculateFood();
        }

        protected override void OnItemBeingDestroyed(Item item)
        {
            base.OnItemBeingDestroyed(item);
            if (!item.ItemDefinition.food)
            {
                return;
            }

            FoodCount--;
            RecalculateFood();
        }

        public override void ManagedUpdate(float deltaTime)
        {
            base.ManagedUpdate(deltaTime);

            // Example: two villagers eating 0.05 each drain 0.1 per second, so one unit of food
            // lasts 10 seconds of summed deltaTime.
            if (ActiveFoodAmount > 0)
            {
                ActiveFoodAmount -= FoodConsumption * deltaTime;
            }

            if (ActiveFoodAmount <= 0)
            {
                // Only food stocked in storage buildings can be eaten. Food lying on the ground or
                // being carried is ignored.
                List<Item> foodItems = Items.Entities
                    .Where(e => e.ItemDefinition.food && e.CurrentState == Item.State.StockedAtBuildingAsStorage)
                    .ToList();
                if (foodItems.Count > 0)
                {
                    Item food = foodItems.GetRandom();
                    Building building = food.LocatedAtBuilding;
                    // In this order, the item is dropped, taken out of the building's storage and
                    // removed as Consumed, which restores one unit of food.
                    food.LeftOnGround();
                    building.RetrieveStorageItem(food);
                    Items.RemoveItem(food, Items.RemovalReason.Consumed);
                    ActiveFoodAmount += 1;
                }
                else
                {
                    _unitStarveTimer += deltaTime;
                    if (_unitStarveTimer >= DefinitionManager.Instance.globalValues.unitStarveTime)
                    {
                        KillRandomUnit();
                        // Subtracting rather than resetting keeps the overshoot, so another kill
                        // follows after a further unitStarveTime without food.
                        _unitStarveTimer -= DefinitionManager.Instance.globalValues.unitStarveTime;
                    }
                }
            }
            else
            {
                // While fed, the timer runs down at the same rate it built up, and never goes
                // below 0.
                if (_unitStarveTimer > 0)
                {
                    _unitStarveTimer -= deltaTime;
                    if (_unitStarveTimer < 0)
                    {
                        _unitStarveTimer = 0;
                    }
                }
            }
        }

        private void RecalculateFood()
        {
            // 0 food items is Starving, fewer than minFoodStoredToSpawnUnit is Low, and anything
            // else is Stocked.
            if (FoodCount == 0)
            {
                Food = WorldFood.Starving;
            }
            else if (FoodCount < DefinitionManager.Instance.globalValues.minFoodStoredToSpawnUnit)
            {
                Food = WorldFood.Low;
            }
            else
            {
                Food = WorldFood.Stocked;
            }
        }

        private void KillRandomUnit()
        {
            // Returns early when there is no villager to pick.
            if (Units.VillagerCount == 0)
                return;

            Unit unit = Units.Entities.Where(u => u.UnitDefinition.designation == UnitDefinition.Designation.Villager).GetRandom();
            // RemoveUnit raises UnitBeingDestroyed, which lowers FoodConsumption through
            // OnUnitBeingDestroyed.
            Units.RemoveUnit(unit);
        }
    }
}
