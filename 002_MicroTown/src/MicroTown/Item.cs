/*
 * Models one movable item and tracks where it is: carried by a unit, in a building's input, output
 * or storage stock, on a road, or on the ground. Each public transition calls a ChangeCurrentState
 * overload that clears the other holder references, then moves and elevates the item. Most
 * transitions raise SomethingChanged, which is also forwarded from base coordinate, angle, facing
 * and elevation changes. A pooled world object is taken on creation or load and handed back on
 * Destroy or Recycle. CanRetrieve and CanProcess, together with the owner's reservation manager,
 * decide which items units may take next.
 */
using System;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class Item : Entity
    {
        public event Action<Item> SomethingChanged;

        [Save] public int StackSize { get; private set; } // This is used for items that are stakced at a building (Input or Output stock)
        [Save] public int SiblingIndex { get; private set; } // This is used for items that are stakced at a building (Input or Output stock)
        [SaveExternal] public ItemDefinition ItemDefinition { get; private set; }
        /// <summary>
        /// Looks up the first tile at the item's tile coordinate each time it is read.
        /// </summary>
        public Tile Tile => Owner.Tiles.GetFirstAt(Coord.ToTileCoord());

        /// <summary>
        /// This pooled view object must be set by CreateWorldObject before Destroy or Recycle hand
        /// it back to the pool.
        /// </summary>
        private ItemWorldObject _worldObject;

        [Save] public State CurrentState { get; private set; } 
            [Save] public Unit CarriedByUnit { get; private set; }
            [Save] public Building LocatedAtBuilding { get; private set; }
            [Save] public Road LocatedAtRoad { get; private set; }
        public override EntityDefinition Definition => ItemDefinition;

        public Item([NotNull] World owner, [NotNull] ItemDefinition definition, Coord coord) : base(owner, coord, 0)
        {
            ItemDefinition = definition;
            CurrentState = State.OnGround;
            StackSize = 1;
            SiblingIndex = 0;
            // These forwards let listeners follow every base change through the single
            // SomethingChanged event.
            CoordChanged += OnSomethingInBaseChanged;
            AngleChanged += OnSomethingInBaseChanged;
            FacingChanged += OnSomethingInBaseChanged;
            ElevationChanged += OnSomethingInBaseChanged;

            Initialize();
        }
        
        [LoadConstructor]
        private Item()
        {
        }

        [OnLoaded(LoadOrder.item)]
        private void OnLoaded()
        {
            // An item that the world's collection no longer holds gets no world object.
            if (!Owner.Items.Entities.Contains(this))
            {
                return;
            }

            // A stocked item whose building is gone from the world is put back on the ground, so
            // after loading the building reference never points at a missing building.
            if (CurrentState == State.StockedAtBuildingAsInput || CurrentState == State.StockedAtBuildingAsOutput || CurrentState == State.StockedAtBuildingAsStorage)
            {
                if (!Owner.Buildings.Entities.Contains(LocatedAtBuilding))
                {
                    CurrentState = State.OnGround;
                    LocatedAtBuilding = null;
                }
            }

            Initialize();
        }

        private void Initialize()
        {
            CreateWorldObject(ItemDefinition.prefab);
        }
        
        public void ManagedUpdate(float deltaTime)
        {
            
        }

        public override void Destroy(bool redeploying)
        {
            // The state is set first so the item already reads Destroyed while the base class
            // tears it down.
            CurrentState = State.Destroyed;
            base.Destroy(redeploying);
            _worldObject.Dismantle();
            PoolManager.Instance.ReturnItem(_worldObject);
        }

        public override void Recycle()
        {
            base.Recycle();
            _worldObject.Dismantle();
            PoolManager.Instance.ReturnItem(_worldObject);
        }
        
        protected override void UpdateRevision()
        {
            Revision = 0;
        }

        public void PickedUpFromGroundBy([NotNull] Unit unit)
        {
            // Every carry transition resets stacking to a single item at index 0 and lifts the
            // item to the carrying unit's height.
            ChangeCurrentState(State.CarriedByUnit, unit);
            StackSize = 1;
            SiblingIndex = 0;
            Elevate(unit.GetItemCarryElevation());
            SomethingChanged?.Invoke(this);
        }
        
        public void RetrievedFromBuildingInputStock([NotNull] Unit unit)
        {
            ChangeCurrentState(State.CarriedByUnit, unit);
            StackSize = 1;
            SiblingIndex = 0;
            Elevate(unit.GetItemCarryElevation());
            SomethingChanged?.Invoke(this);
        }
        
        public void RetrievedFromBuildingOutputStock([NotNull] Unit unit)
        {
            ChangeCurrentState(State.CarriedByUnit, unit);
            StackSize = 1;
            SiblingIndex = 0;
            Elevate(unit.GetItemCarryElevation());
            SomethingChanged?.Invoke(this);
        }
        
        public void RetrievedFromBuildingStorageStock([NotNull] Unit unit)
        {
            ChangeCurrentState(State.CarriedByUnit, unit);
            StackSize = 1;
            SiblingIndex = 0;
            Elevate(unit.GetItemCarryElevation());
            SomethingChanged?.Invoke(this);
        }
        
        public void DroppedToGround(Coord exactCoord)
        {
            // Here the move happens before the state change; the stock transitions change state
            // first.
            Move(exactCoord);
            ChangeCurrentState(State.OnGround);
            StackSize = 1;
            SiblingIndex = 0;
            Elevate(0);
            SomethingChanged?.Invoke(this);
        }
        
        public void StockedToBuildingAsInput([NotNull] Building building, Coord exactCoord)
        {
            // Stacking values are kept; the building supplies new ones later through
            // StockedSiblingsChanged.
            ChangeCurrentState(State.StockedAtBuildingAsInput, building);
            Move(exactCoord);
            Elevate(0);
            SomethingChanged?.Invoke(this);
        }
        
        public void StockedToBuildingAsStorage([NotNull] Building building, Coord exactCoord)
        {
            ChangeCurrentState(State.StockedAtBuildingAsStorage, building);
            Move(exactCoord);
            Elevate(0);
            SomethingChanged?.Invoke(this);
        }
        
        public void StockedToBuildingAsOutput([NotNull] Building building, Coord exactCoord)
        {
            ChangeCurrentState(State.StockedAtBuildingAsOutput, building);
            Move(exactCoord);
            Elevate(0);
            SomethingChanged?.Invoke(this);
        }
        
        public void StockedToRoadAsMaterial([NotNull] Road road, Coord exactCoord)
        {
            ChangeCurrentState(State.StockedAtRoadAsMaterial, road);
            Move(exactCoord);
            Elevate(0);
            SomethingChanged?.Invoke(this);
        }
        
        public void LeftOnGround()
        {
            ChangeCurrentState(State.OnGround);
            StackSize = 1;
            SiblingIndex = 0;
            Elevate(0);
            SomethingChanged?.Invoke(this);
        }

        /// <summary>
        /// CarriedByUnit must be set, because the elevation comes from that unit. This method does
        /// not invoke SomethingChanged directly.
        /// </summary>
        public void CarryingAt(Coord coord)
        {
            StackSize = 1;
            SiblingIndex = 0;
            Elevate(CarriedByUnit.GetItemCarryElevation());
            Move(coord);
        }

        public void StockedSiblingsChanged(int stackIndex, int stackSize, int siblingIndex)
        {
            // Only the size and the sibling index are stored.
            StackSize = stackSize;
            SiblingIndex = siblingIndex;
            
            SomethingChanged?.Invoke(this);
        }

        /// <summary>
        /// A reserved item is never available. Otherwise, ground items and output stock can be
        /// taken, and storage stock only when allowStored is true. Input stock, carried, road and
        /// destroyed items cannot be taken.
        /// </summary>
        public bool CanRetrieve(bool allowStored)
        {
            if (Owner.ItemReservationManager.IsReserved(this))
            {
                return false;
            }
            
            return CurrentState == State.OnGround || CurrentState == State.StockedAtBuildingAsOutput || (allowStored && CurrentState == State.StockedAtBuildingAsStorage);
        }

        /// <summary>
        /// Only unreserved items in a building's input stock are ready to be processed.
        /// </summary>
        public bool CanProcess()
        {
            if (Owner.ItemReservationManager.IsReserved(this))
            {
                return false;
            }
            
            return CurrentState == State.StockedAtBuildingAsInput;
        }

        private void ChangeCurrentState(State newState, [NotNull] Building building)
        {
            // Each overload clears the holders it does not set, so at most one of the three
            // references is set at a time.
            CarriedByUnit = null;
            LocatedAtRoad = null;
            CurrentState = newState;
            LocatedAtBuilding = building;
        }
        
        private void ChangeCurrentState(State newState, [NotNull] Road road)
        {
            CarriedByUnit = null;
            LocatedAtBuilding = null;
            CurrentState = newState;
            LocatedAtRoad = road;
        }
        
        private void ChangeCurrentState(State newState, [NotNull] Unit unit)
        {
            LocatedAtBuilding = null;
            LocatedAtRoad = null;
            CurrentState = newState;
            CarriedByUnit = unit;
        }
        
        private void ChangeCurrentState(State newState)
        {
            // The ground state has no holder, so all three references are cleared.
            CarriedByUnit = null;
            LocatedAtBuilding = null;
            LocatedAtRoad = null;
            CurrentState = newState;
        }
        
        private void CreateWorldObject(ItemWorldObject prefab)
        {
            _worldObject = PoolManager.Instance.GetItem(prefab);
            // The object is kept both in the typed field and in the base WorldObject.
            WorldObject = _worldObject;
            _worldObject.Initialize(this);
        }

        private void OnSomethingInBaseChanged(Entity entity)
        {
            SomethingChanged?.Invoke(this);
        }
        
        public enum State
        {
            OnGround, CarriedByUnit, StockedAtBuildingAsInput, StockedAtBuildingAsOutput, StockedAtBuildingAsStorage, Destroyed, StockedAtRoadAsMaterial
        }
    }
}
