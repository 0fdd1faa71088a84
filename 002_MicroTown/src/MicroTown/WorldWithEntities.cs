/*
 * Owns the world's entity collections and answers placement questions over them. The constructor
 * creates each collection with this object cast to World, so a concrete subclass must be a World.
 * It also routes the collections' add and destroy events into protected virtual hooks, which
 * subclasses override while calling base. ManagedUpdate updates tiles, props, roads, buildings,
 * units and items in that order, then the optional horde. The CanConstruct and CanPlace checks
 * look at one tile's definition, reservation, loose items, roads, buildings and props, and return
 * false at the first blocker.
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
    public abstract class WorldWithEntities : WorldWithReservation
    {
        public enum PropPlacementLogic
        {
            Regular,
            AddSimilarReplacingNonBlocking
        }

        [Save]
        public Tiles Tiles { get; private set; }
        [Save]
        public Props Props { get; private set; }
        [Save]
        public Roads Roads { get; private set; }
        [Save]
        public Buildings Buildings { get; private set; }
        [Save]
        public Units Units { get; private set; }
        [Save]
        public Items Items { get; private set; }
        /// <summary>
        /// Null until SetHorde is called, and ManagedUpdate skips it while it is null.
        /// </summary>
        [Save, CanBeNull]
        public Horde Horde { get; private set; }
        
        protected WorldWithEntities(int width, int length)
            : base(width, length)
        {
            // The (World) cast throws if the concrete type is not a World.
            Tiles = new Tiles((World)this);
            Props = new Props((World)this);
            Roads = new Roads((World)this);
            Buildings = new Buildings((World)this);
            Units = new Units((World)this);
            Items = new Items((World)this);

            // Event wiring happens only in this constructor; the load constructor below subscribes
            // nothing.
            Buildings.BuildingAdded += OnBuildingAdded;
            Buildings.BuildingBeingDestroyed += OnBuildingBeingDestroyed;
            Buildings.BuildingStateChanged += OnBuildingStateChanged;
            Roads.RoadAdded += OnRoadAdded;
            Roads.RoadBeingDestroyed += OnRoadBeingDestroyed;
            Units.UnitAdded += OnUnitAdded;
            Units.UnitBeingDestroyed += OnUnitBeingDestroyed;
            Items.ItemAdded += OnItemAdded;
            Items.ItemBeingDestroyed += OnItemBeingDestroyed;
        }

        [LoadConstructor]
        protected WorldWithEntities()
        {
        }
        
        public override void ManagedUpdate(float deltaTime)
        {
            base.ManagedUpdate(deltaTime);
            Tiles.ManagedUpdate(deltaTime);
            Props.ManagedUpdate(deltaTime);
            Roads.ManagedUpdate(deltaTime);
            Buildings.ManagedUpdate(deltaTime);
            Units.ManagedUpdate(deltaTime);
            Items.ManagedUpdate(deltaTime);
            if (Horde != null)
            {
                Horde.ManagedUpdate(deltaTime);
            }
        }

        public bool CanConstructBuildingOn(TileCoord coord, BuildingDefinition definition)
        {
            // The tile is used without a null check, so the coordinate must lie on the map.
            Tile tile = Tiles.GetFirstAt(coord);
            // Buildings with required foundations may stand only on those tile definitions,
            // whatever canBuildBuildings says. Otherwise the tile's own canBuildBuildings decides.
            if (definition.requiredFoundations.Count > 0)
            {
                if (!definition.requiredFoundations.Contains(tile.TileDefinition))
                {
                    return false;
                }
            }
            else
            {
                if (!tile.TileDefinition.canBuildBuildings)
                {
                    return false;
                }
            }

            if (TileReservationManager.IsReserved(tile))
            {
                return false;
            }

            // Items carried by a unit do not block, but any other item on the tile does.
            if (Items.AnyAt(coord, i => i.CurrentState != Item.State.CarriedByUnit))
            {
                return false;
            }

            if (Buildings.AnyAt(coord))
            {
                return false;
            }

            if (Props.AnyAt(coord, p => p.PropDefinition.blocksConstruction))
            {
                return false;
            }

            if (Roads.AnyAt(coord))
            {
                return false;
            }

            // When minDistanceToSimilar is above 0, any building of the same designation within
            // that hex range blocks. A value of 0 turns the check off.
            if (definition.minDistanceToSimilar > 0 && Buildings.GetClosestEntityInHexTileRange(coord.ToCoord(), definition.minDistanceToSimilar, b => b.BuildingDefinition.designation == definition.designation) != null)
            {
                return false;
            }

            return true;
        }

        public bool CanConstructRoadOn(TileCoord coord, RoadDefinition definition, bool upgradeAllowed)
        {
            Tile tile = Tiles.GetFirstAt(coord);
            if (!tile.TileDefinition.canBuildRoads)
            {
                return false;
            }

            if (TileReservationManager.IsReserved(tile))
            {
                return false;
            }

            if (Items.AnyAt(coord, i => i.CurrentState != Item.State.CarriedByUnit))
            {
                return false;
            }

            // With upgradeAllowed, an empty tile passes, and an existing road passes only if it is
            // Ready and lists the new designation among its upgradeTargets. Without it, any road
            // blocks.
            if (upgradeAllowed)
            {
                Road roadAtCoord = Roads.GetFirstAt(coord);
                if (roadAtCoord != null &&
                    (roadAtCoord.CurrentState != BaseRoad.State.Ready ||
                     !roadAtCoord.RoadDefinition.upgradeTargets.Contains(definition.designation)))
                {
                    return false;
                }
            }
            else
            {
                if (Roads.AnyAt(coord))
                {
                    return false;
                }
            }

            if (Buildings.AnyAt(coord))
            {
                return false;
            }

            if (Props.AnyAt(coord, p => p.PropDefinition.blocksConstruction))
            {
                return false;
            }
            
            return true;
        }

        public bool CanPlacePropOn(TileCoord coord, PropPlacementLogic placementLogic, PropDefinition propDefinition)
        {
            Tile tile = Tiles.GetFirstAt(coord);
            if (TileReservationManager.IsReserved(tile))
            {
                return false;
            }

            if (Items.AnyAt(coord, i => i.CurrentState != Item.State.CarriedByUnit))
            {
                return false;
            }

            if (Roads.AnyAt(coord))
            {
                return false;
            }

            if (Buildings.AnyAt(coord))
            {
                return false;
            }

            IEnumerable<Prop> atCoord = Props.GetAllAt(coord);
            // A null result means the tile has no props, so it is free once the earlier checks
            // have passed.
            if (atCoord == null)
            {
                return true;
            }

            switch (placementLogic)
            {
                case PropPlacementLogic.Regular:
                    // Regular placement adds a prop only while the tile holds fewer than
                    // propsPerTile props.
                    if (atCoord.Count() >= TileDefinition.propsPerTile)
                    {
                        return false;
                    }

                    break;
                case PropPlacementLogic.AddSimilarReplacingNonBlocking:
                    // A blocking prop that differs in both definition and similarity group rules
                    // the tile out. Non-blocking props, and blocking props of the same definition
                    // or group, do not.
                    if (atCoord.Any(p => p.PropDefinition.blocksConstruction && p.PropDefinition != propDefinition && p.PropDefinition.similarityGroup != propDefinition.similarityGroup))
                    {
                        return false;
                    }

                    // A tile already full of this exact definition has nothing to replace and is
                    // refused, but a full tile with any other prop still passes. Example: with a
                    // limit of 3, three identical props give false, while two identical props plus
                    // one other give true.
                    if (atCoord.Count() == TileDefinition.propsPerTile && atCoord.All(p => p.PropDefinition == propDefinition))
                    {
                        return false;
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(placementLogic), placementLogic, null);
            }

            return true;
        }

        public bool Buildable(BuildingDefinition buildingDefinition)
        {
            // Requires met requirements and a constructable definition. A unique definition also
            // fails once any building of it exists.
            return buildingDefinition.requirements.Met((World)this) &&
                   buildingDefinition.constructable &&
                   (!buildingDefinition.unique || !Buildings.Any(buildingDefinition));
        }

        public bool Buildable(RoadDefinition roadDefinition)
        {
            return roadDefinition.requirements.Met((World)this);
        }

        public void SetHorde([NotNull] Horde horde)
        {
            Horde = horde;
        }

        /// <summary>
        /// These hooks are empty. Subclasses override them and call base, as World and
        /// WorldWithFood do.
        /// </summary>
        protected virtual void OnBuildingAdded(Building building)
        {
        }

        protected virtual void OnBuildingBeingDestroyed(Building building)
        {
        }

        protected virtual void OnBuildingStateChanged(Building building)
        {
        }

        protected virtual void OnRoadAdded(Road road)
        {
        }

        protected virtual void OnRoadBeingDestroyed(Road road)
        {
        }

        protected virtual void OnUnitAdded(Unit unit)
        {
        }

        protected virtual void OnUnitBeingDestroyed(Unit unit)
        {
        }

        protected virtual void OnItemAdded(Item item)
        {
        }

        protected virtual void OnItemBeingDestroyed(Item item)
        {
        }
    }
}
