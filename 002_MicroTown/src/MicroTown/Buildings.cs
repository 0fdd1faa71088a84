/*
 * Holds every building in a world in a map-indexed entity collection, adds and removes them in a
 * fixed order, and raises events so other systems can react. Each building's own StateChanged is
 * forwarded as BuildingStateChanged for as long as the building is in the collection. The query
 * helpers filter by definition, designation or state by scanning all entities, without any index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class Buildings : MappedEntityCollection<Building>
    {
        [Save]
        public event Action<Building> BuildingAdded;
        [Save]
        public event Action<Building> BuildingBeingDestroyed;
        [Save]
        public event Action<Building> BuildingStateChanged;

        public Buildings(World owner) : base(owner) { }

        [LoadConstructor]
        private Buildings() : base() { }

        public virtual void ManagedUpdate(float deltaTime)
        {
            // Uses an index loop over Entities, rereading Count on each pass, and passes the same
            // deltaTime to every building.
            var all = Entities;
            for (var i = 0; i < all.Count; i++)
                all[i].ManagedUpdate(deltaTime);
        }

        public void Recycle()
        {
            foreach (var building in Entities)
            {
                building.Recycle();
            }
        }

        [NotNull]
        public Building AddBuilding(
            [NotNull] BuildingDefinition definition, 
            Coord coord,
            BaseBuilding.State state
        )
        {
            // Props on the tile are cleared before the building is created. The tile is told about
            // the building, and BuildingAdded fires, only after the building is in the collection
            // and subscribed, so listeners can already find it.
            Owner.Props.ClearAllAt(coord.ToTileCoord());
            var building = new Building(Owner, definition, coord, state);
            AddEntity(building);
            building.StateChanged += OnStateChanged;
            building.Tile.BuildingAdded(building);
            BuildingAdded?.Invoke(building);
            return building;
        }

        public void RemoveBuilding([NotNull] Building building, bool redeploying)
        {
            // Unsubscribes first, so no state events are forwarded during teardown. Destroying
            // runs before removal, and Destroy is called only after BuildingBeingDestroyed
            // listeners have been notified.
            building.StateChanged -= OnStateChanged;
            building.Destroying();
            RemoveEntity(building);
            building.Tile.BuildingRemoved();
            BuildingBeingDestroyed?.Invoke(building);
            building.Destroy(redeploying);
        }

        public int GetCount(BaseBuilding.State state)
        {
            return Entities.Count(e => e.CurrentState == state);
        }

        public int GetCount(BuildingDefinition building, BaseBuilding.State state)
        {
            return Entities.Count(e => e.BuildingDefinition == building && e.CurrentState == state);
        }

        public int GetCount(BuildingDefinition building)
        {
            return Entities.Count(e => e.BuildingDefinition == building);
        }

        /// <summary>
        /// Where is lazy, so the filter runs against the live collection each time the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<Building> GetAll(BaseBuilding.State state)
        {
            return Entities.Where(e => e.CurrentState == state);
        }

        public IEnumerable<Building> GetAll(BuildingDefinition building, BaseBuilding.State state)
        {
            return Entities.Where(e => e.BuildingDefinition == building && e.CurrentState == state);
        }

        public IEnumerable<Building> GetAll(BuildingDefinition building)
        {
            return Entities.Where(e => e.BuildingDefinition == building);
        }

        public bool Any(BuildingDefinition building, BaseBuilding.State state)
        {
            return Entities.Any(e => e.BuildingDefinition == building && e.CurrentState == state);
        }

        public bool Any(BuildingDefinition building)
        {
            return Entities.Any(e => e.BuildingDefinition == building);
        }

        /// <summary>
        /// Returns null when no building matches. When several match, it returns the first in
        /// collection order.
        /// </summary>
        public Building GetFirst(BuildingDefinition building)
        {
            return Entities.FirstOrDefault(e => e.BuildingDefinition == building);
        }

        public Building GetFirst(BuildingDefinition.Designation designation)
        {
            return Entities.FirstOrDefault(e => e.BuildingDefinition.designation == designation);
        }

        private void OnStateChanged(Building building)
        {
            BuildingStateChanged?.Invoke(building);
        }
    }
}
