/*
 * Keeps the world's units, counts villagers and passes unit lifecycle events on to listeners.
 * AddUnit and RemoveUnit each adjust VillagerCount, hook or unhook the unit's StateChanged, and
 * raise UnitAdded or UnitBeingDestroyed, which the world subscribes to. A state change in one unit
 * is then relayed to every other unit. ManagedUpdate and Recycle forward to each unit.
 */
using System;
using System.Collections.ObjectModel;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class Units : MappedEntityCollection<Unit>
    {
        [Save]
        public event Action<Unit> UnitAdded;
        [Save]
        public event Action<Unit> UnitBeingDestroyed;

        [Save]
        public int VillagerCount { get; private set; }

        public Units(World owner) : base(owner)
        {
        }

        [LoadConstructor]
        private Units()
        {
        }

        public virtual void ManagedUpdate(float deltaTime)
        {
            ReadOnlyCollection<Unit> entities = Entities;

            for (int i = 0; i < entities.Count; i++)
            {
                entities[i].ManagedUpdate(deltaTime);
            }
        }

        public void Recycle()
        {
            foreach (Unit unit in Entities)
            {
                unit.Recycle();
            }
        }

        [NotNull]
        public Unit AddUnit([NotNull] UnitDefinition definition, Coord coord)
        {
            Unit unit = new Unit(Owner, definition, coord);

            // VillagerCount rises only for the Villager designation, and RemoveUnit lowers it
            // under the same test, so the two checks must stay matched.
            AddEntity(unit);
            if (unit.UnitDefinition.designation == UnitDefinition.Designation.Villager)
            {
                VillagerCount++;
            }

            unit.StateChanged += OnUnitStateChanged;

            UnitAdded?.Invoke(unit);

            return unit;
        }

        /// <summary>
        /// Tells every unit except the one that changed, so a unit is never told about itself.
        /// </summary>
        private void OnUnitStateChanged(Unit unit)
        {
            foreach (Unit _unit in Entities)
            {
                if (_unit != unit)
                {
                    _unit.UnitAltered(unit);
                }
            }
        }

        public void RemoveUnit([NotNull] Unit unit)
        {
            // The unit leaves Entities before UnitBeingDestroyed fires, so handlers that loop over
            // Entities no longer see it.
            RemoveEntity(unit);
            if (unit.UnitDefinition.designation == UnitDefinition.Designation.Villager)
            {
                VillagerCount--;
            }

            UnitBeingDestroyed?.Invoke(unit);

            unit.StateChanged -= OnUnitStateChanged;

            // redeploying is false because the unit is removed for good, not redeployed.
            unit.Destroy(false);
        }
    }
}
