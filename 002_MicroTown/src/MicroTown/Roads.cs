/*
 * Grid-based collection of roads that updates and recycles them. Roads are added after
 * non-blocking props are cleared from the tile, and removed with listeners notified in between.
 * RoadAdded fires after a road is registered. RoadBeingDestroyed fires after it is unregistered
 * but before its Destroy runs.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class Roads : GriddedEntityCollection<Road>
    {
        [Save] public event Action<Road> RoadAdded;
        [Save] public event Action<Road> RoadBeingDestroyed;

        #region Life cycle

        public Roads(World owner) : base(owner)
        {
        }

        [LoadConstructor]
        private Roads() {}
        
        #endregion
        #region Processing

        public virtual void ManagedUpdate(float deltaTime)
        {
            var roads = Entities;
            var count = roads.Count;
            for (var i = 0; i < count; ++i)
            {
                roads[i].ManagedUpdate(deltaTime);
            }
        }
        
        public void Recycle()
        {
            foreach (var road in Entities)
            {
                road.Recycle();
            }
        }
        
        #endregion
        #region Changes

        [NotNull]
        public Road AddRoad([NotNull] RoadDefinition definition, Coord coord, BaseRoad.State state)
        {
            // heavyweight operation!
            Owner.Props.ClearInconsequentialAt(coord.ToTileCoord());

            var road = new Road(Owner, definition, coord, state);
            AddEntity(road);

            RoadAdded?.Invoke(road);
            
            return road;
        }

        public void RemoveRoad([NotNull] Road road, bool redeploying)
        {
            // The order is Destroying while still registered, then unregistering, then the event,
            // then Destroy. Subscribers therefore see the road before Destroy has run.
            road.Destroying();
            RemoveEntity(road);
            
            RoadBeingDestroyed?.Invoke(road);

            road.Destroy(redeploying);
        }

        public int GetCount(RoadDefinition road, BaseRoad.State state)
        {
            // Counts roads matching both definition and state with a linear scan over all roads.
            return Entities.Count(e => e.RoadDefinition == road && e.CurrentState == state); 
        }

        #endregion
    }
}
