/*
 * Drives the tile highlights that show what the player is pointing at, what is selected and where
 * something may be built or operate. Each gameplay frame, and again whenever the input manager
 * reports a change of mode or mode contents, RefreshSelectionAsNeeded reads the tile under the
 * mouse and the current input mode. It stores the mouseover tile, selected tile, building and
 * road, and then picks per-tile colors, ghost sprites, a secondary overlay preview and a border
 * ring preview for that mode. The two preview kinds are cached in _overlayPreview and
 * _borderPreview, so that the loops over every tile in the world run only when a preview changes
 * or must follow the cursor. SelectFromTile and the nested SelectedEntities class build a snapshot
 * of everything on one tile and raise an event if any entity in it is destroyed.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class SelectionManager : GameSystem
    {
        /// <summary>
        /// Set in Initialize and used as the shared access point, so Initialize must run before
        /// anything reads it.
        /// </summary>
        public static SelectionManager Instance { get; private set; }

        /// <summary>
        /// The tile under the cursor as of the last refresh; null when the cursor is over no tile.
        /// </summary>
        [CanBeNull] public TileWorldObject MouseoverTile { get; private set; }
        /// <summary>
        /// The mouseover tile from the previous gameplay frame. NeedBorderRefresh compares it with
        /// MouseoverTile to tell whether the cursor has moved.
        /// </summary>
        [CanBeNull] public TileWorldObject LastMouseoverTile { get; private set; }
        /// <summary>
        /// Derived from the input mode by GetSelectedTile; in the auxiliary-building and
        /// operation-location modes it is the selected building's tile.
        /// </summary>
        [CanBeNull] public TileWorldObject SelectedTile { get; private set; }
        [CanBeNull] public BuildingWorldObject SelectedBuilding { get; private set; }
        [CanBeNull] public RoadWorldObject SelectedRoad { get; private set; }

        /// <summary>
        /// Inspector colors. The primary overlay colors the tile under the cursor or the selected
        /// tile, the secondary overlay colors every tile by validity, and the border colors are
        /// used for the range rings.
        /// </summary>
        public Color mouseoverTileColor;
        public Color selectedTileColor;
        public Color selectedMouseoverTileColor;

        public Color validConstructionTileColor;
        public Color invalidConstructionTileColor;
        public Color selectedBuildingMouseoverColor;
        public Color validTileOutlineColor;
        public Color invalidTileOutlineColor;
        public Color focusedTileOutlineColor;

        public Color auxiliaryRangeTileBorderColor;
        public Color auxiliaryRangeTileBorderColorFaded;

        public Color operationRangeTileBorderColor;
        public Color operationRangeTileBorderColorFaded;
        public Color validOperationRangeTileBorderColor;
        public Color invalidOperationRangeTileBorderColor;
        
        /// <summary>
        /// Odin validation that requires exactly 12 sprites, one per border direction.
        /// GetBorderSprite indexes this array by the Direction12 value minus one, so the order must
        /// match that enum.
        /// </summary>
        [OdinExtraAttributes.ValidateSize(12)]
        public Sprite[] tileBorderSprites;

        /// <summary>
        /// Cached previews, which start at None as the default enum values. The Set methods compare
        /// against them to skip needless full-world repaints.
        /// </summary>
        private OverlayPreview _overlayPreview;
        private BorderPreview _borderPreview;

        public override void Initialize()
        {
            Instance = this;
        }

        public override void GameStarted()
        {
        }

        public override void WorldStarted(World world)
        {
            // The subscription lasts for one world and is removed in WorldDismantling, which keeps
            // a handler from piling up for each world that is started.
            InputManager.Instance.InputModeOrItsContentChanged += OnInputManagerChange;
        }

        public override void AlwaysUpdate(float deltaTime)
        {
        }

        public override void SystemUpdate(float deltaTime)
        {
        }

        public override void GameplayUpdate(float deltaTime)
        {
            // LastMouseoverTile is assigned only after the refresh, so that during the refresh
            // NeedBorderRefresh still sees the previous frame's tile and can detect cursor
            // movement.
            RefreshSelectionAsNeeded();
            LastMouseoverTile = MouseoverTile;
        }

        public override void GameplayPausedUpdate(float deltaTime)
        {
        }

        public override void GameplayPaused()
        {
        }

        public override void GameplayResumed()
        {
        }

        public override void WorldDismantling()
        {
            // The references are cleared so the next world starts with no stale mouseover or
            // selection. Because RefreshSelectionAsNeeded compares references, it will then treat
            // the first tile it finds as a change.
            InputManager.Instance.InputModeOrItsContentChanged -= OnInputManagerChange;

            MouseoverTile = null;
            SelectedTile = null;
            SelectedBuilding = null;
            SelectedRoad = null;
        }

        /// <summary>
        /// Gathers everything standing on one tile into a new SelectedEntities, which also
        /// subscribes to each entity's Destroyed event. Empty prop, item and unit collections are
        /// turned into null, so consumers only need a null check to know that nothing of that kind
        /// is present.
        /// </summary>
        [Pure]
        [NotNull]
        public SelectedEntities SelectFromTile([NotNull] Tile tile)
        {
            var building = WorldManager.Instance.World.Buildings.GetFirstAt(tile.TileCoord);
            var road = WorldManager.Instance.World.Roads.GetFirstAt(tile.TileCoord);
            var props = WorldManager.Instance.World.Props.GetAllAt(tile.TileCoord);
            if (props != null && !props.Any())
                props = null;
            // Items currently carried by a unit are left out, so only items lying on the tile or
            // otherwise present there are selectable.
            var items =
                WorldManager.Instance.World.Items.GetAllAt(tile.TileCoord,
                    i => i.CurrentState != Item.State.CarriedByUnit);
            if (items != null && !items.Any())
                items = null;
            var units = WorldManager.Instance.World.Units.GetAllAt(tile.TileCoord);
            if (units != null && !units.Any())
                units = null;
            
            return new SelectedEntities(tile: tile, building: building, road: road, props: props, items: items,
                units: units);
        }

        /// <summary>
        /// Runs in two steps. First it updates the cached mouseover tile, selected tile, building
        /// and road, undoing the visuals of whichever ones changed. Then it repaints according to
        /// the current input mode. It is called every gameplay frame and on every input change.
        /// </summary>
        private void RefreshSelectionAsNeeded()
        {
            var newMouseoverTile = RaycastManager.Instance.GetTileUnderMouse();
            // References are compared, so moving within the same tile does nothing here. Leaving a
            // tile wipes its primary overlay and ghosts before the new tile is painted below.
            if (MouseoverTile != newMouseoverTile)
            {
                if (MouseoverTile != null)
                {
                    MouseoverTile.ClearPrimaryOverlay();
                    MouseoverTile.ClearGhosts();
                }

                MouseoverTile = newMouseoverTile;
                // Only the proposed-operation-range ring is centered on the cursor in a way that
                // needs an immediate redraw when the tile changes; the method ignores every other
                // border preview.
                RefreshBordersOnTilesDueToMouseoverTileChange();
            }

            var newSelectedTile = GetSelectedTile();
            if (SelectedTile != newSelectedTile)
            {
                if (SelectedTile != null)
                {
                    SelectedTile.ClearPrimaryOverlay();
                    SelectedTile.ClearGhosts();
                }

                SelectedTile = newSelectedTile;
            }

            var newSelectedBuilding = GetSelectedBuilding();
            if (SelectedBuilding != newSelectedBuilding)
            {
                if (SelectedBuilding != null)
                {
                    // The building that loses its selection gets MouseLeft, which is its only
                    // notification. The road has no matching call, so a change of road just
                    // replaces the reference.
                    SelectedBuilding.MouseLeft();
                }

                SelectedBuilding = newSelectedBuilding;
            }

            var newSelectedRoad = GetSelectedRoad();
            if (SelectedRoad != newSelectedRoad)
            {
                SelectedRoad = newSelectedRoad;
            }

            //Colors:
            switch (InputManager.Instance.CurrentInputMode)
            {
                case InputManager.NormalInputMode _:
                    if (MouseoverTile != null)
                    {
                        MouseoverTile.SetPrimaryOverlay(mouseoverTileColor);
                        MouseoverTile.ClearGhosts();
                    }

                    SetBordersOnTiles(BorderPreview.None);
                    SetOverlayOnTiles(OverlayPreview.None);
                    break;
                case InputManager.SelectionInputMode selectionInputMode:
                    if (MouseoverTile != null)
                    {
                        // A tile that is both under the cursor and selected gets its own color.
                        // When the cursor is elsewhere, the selected tile is repainted with
                        // selectedTileColor so that it stays marked.
                        MouseoverTile.SetPrimaryOverlay(SelectedTile == MouseoverTile
                            ? selectedMouseoverTileColor
                            : mouseoverTileColor);
                        MouseoverTile.ClearGhosts();

                        if (MouseoverTile != SelectedTile)
                            SelectedTile.SetPrimaryOverlay(selectedTileColor);
                    }

                    // The auxiliary building range takes precedence. A building that has both
                    // ranges greater than zero shows only its auxiliary ring, the operation ring
                    // shows only when the auxiliary range is 0, and a building with neither shows
                    // no ring.
                    if (selectionInputMode.selection.building != null)
                    {
                        if (selectionInputMode.selection.building.BuildingDefinition.auxiliaryBuildingRange > 0)
                        {
                            SetBordersOnTiles(BorderPreview.RangeForAuxiliaryBuildings);
                        }
                        else if (selectionInputMode.selection.building.BuildingDefinition.operationMaxRange > 0)
                        {
                            SetBordersOnTiles(BorderPreview.RangeForBuildingOperation);
                        }
                        else
                        {
                            SetBordersOnTiles(BorderPreview.None);
                        }
                    }
                    else
                    {
                        SetBordersOnTiles(BorderPreview.None);
                    }

                    SetOverlayOnTiles(OverlayPreview.None);
                    break;
                case InputManager.ConstructBuildingInputMode constructBuildingInputMode:
                    if (MouseoverTile != null)
                    {
                        // The cursor tile is tinted by whether the chosen building could be placed
                        // there, and its ghost shows the building's sprite as a preview.
                        MouseoverTile.SetPrimaryOverlay(
                            WorldManager.Instance.World.CanConstructBuildingOn(MouseoverTile.TileOwner.TileCoord,
                                constructBuildingInputMode.buildingDefinition)
                                ? validConstructionTileColor
                                : invalidConstructionTileColor);
                        MouseoverTile.SetGhosts(constructBuildingInputMode.buildingDefinition.sprite);
                    }

                    // Uses the same precedence as in selection mode, but the ring is drawn around
                    // the cursor instead of an existing building.
                    if (constructBuildingInputMode.buildingDefinition.auxiliaryBuildingRange > 0)
                    {
                        SetBordersOnTiles(BorderPreview.RangeForAuxiliaryBuildings);
                    }
                    else if (constructBuildingInputMode.buildingDefinition.operationMaxRange > 0)
                    {
                        SetBordersOnTiles(BorderPreview.RangeForBuildingOperation);
                    }
                    else
                    {
                        SetBordersOnTiles(BorderPreview.None);
                    }

                    SetOverlayOnTiles(OverlayPreview.ValidateBuildingConstruction);
                    break;
                case InputManager.ConstructAuxiliaryBuildingInputMode constructAuxiliaryBuildingInputMode:
                    if (MouseoverTile != null)
                    {
                        MouseoverTile.SetPrimaryOverlay(
                            WorldManager.Instance.World.CanConstructBuildingOn(MouseoverTile.TileOwner.TileCoord,
                                constructAuxiliaryBuildingInputMode.buildingDefinition)
                                ? validConstructionTileColor
                                : invalidConstructionTileColor);
                        MouseoverTile.SetGhosts(constructAuxiliaryBuildingInputMode.buildingDefinition.sprite);
                    }

                    // Keeps the building that the auxiliary building will belong to marked while
                    // the cursor moves around it.
                    if (MouseoverTile != SelectedTile)
                        SelectedTile.SetPrimaryOverlay(selectedTileColor);

                    // The ring here is the auxiliary range around the selected building, centered
                    // on it and not on the cursor, so it is not redrawn when the mouse moves.
                    SetBordersOnTiles(BorderPreview.ValidateAuxiliaryBuildingConstructionRange);
                    SetOverlayOnTiles(OverlayPreview.ValidateAuxiliaryBuildingConstruction);
                    break;
                case InputManager.ConstructRoadInputMode constructRoadInputMode:
                    if (MouseoverTile != null)
                    {
                        MouseoverTile.SetPrimaryOverlay(
                            WorldManager.Instance.World.CanConstructRoadOn(MouseoverTile.TileOwner.TileCoord,
                                constructRoadInputMode.roadDefinition, true)
                                ? validConstructionTileColor
                                : invalidConstructionTileColor);
                        // The first ghost slot is passed null and the road's center sprite goes in
                        // the second slot.
                        MouseoverTile.SetGhosts(null, constructRoadInputMode.roadDefinition.centerSprite);
                    }

                    SetBordersOnTiles(BorderPreview.None);
                    SetOverlayOnTiles(OverlayPreview.ValidateRoadConstruction);
                    break;
                case InputManager.SelectBuildingOperationLocationInputMode selectBuildingOperationLocationInputMode:
                    if (MouseoverTile != null)
                        MouseoverTile.SetPrimaryOverlay(focusedTileOutlineColor);
                    if (MouseoverTile != SelectedTile)
                        SelectedTile.SetPrimaryOverlay(selectedTileColor);

                    SetBordersOnTiles(BorderPreview.ProposedOperationRange);
                    SetOverlayOnTiles(OverlayPreview.ValidateInBuildingOperationRange);
                    break;
                default:
                    // Any input mode type without a case here stops the refresh with an exception,
                    // so adding a mode requires adding a case.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Maps the input mode to the tile that should be drawn as selected. The auxiliary-building
        /// and operation-location modes both carry a selection whose building is used, so the
        /// building's own tile counts as selected. Other modes have no selected tile.
        /// </summary>
        [CanBeNull]
        private TileWorldObject GetSelectedTile()
        {
            switch (InputManager.Instance.CurrentInputMode)
            {
                case InputManager.SelectionInputMode selectionInputMode:
                    return selectionInputMode.selection.tile.TileWorldObject;
                case InputManager.ConstructAuxiliaryBuildingInputMode constructAuxiliaryBuildingInputMode:
                    return constructAuxiliaryBuildingInputMode.selection.building.Tile.TileWorldObject;
                case InputManager.SelectBuildingOperationLocationInputMode selectBuildingOperationLocationInputMode:
                    return selectBuildingOperationLocationInputMode.selection.building.Tile.TileWorldObject;
            }

            return null;
        }

        [CanBeNull]
        private BuildingWorldObject GetSelectedBuilding()
        {
            switch (InputManager.Instance.CurrentInputMode)
            {
                case InputManager.SelectionInputMode selectionInputMode:
                    // A selection may be a bare tile with no building, hence the null-conditional;
                    // the other two modes always reach through a building.
                    return selectionInputMode.selection.building?
                        .BuildingWorldObject;
                case InputManager.ConstructAuxiliaryBuildingInputMode constructAuxiliaryBuildingInputMode:
                    return constructAuxiliaryBuildingInputMode.selection.building.BuildingWorldObject;
                case InputManager.SelectBuildingOperationLocationInputMode selectBuildingOperationLocationInputMode:
                    return selectBuildingOperationLocationInputMode.selection.building.BuildingWorldObject;
            }

            return null;
        }

        [CanBeNull]
        private RoadWorldObject GetSelectedRoad()
        {
            switch (InputManager.Instance.CurrentInputMode)
            {
                case InputManager.SelectionInputMode selectionInputMode:
                    return selectionInputMode.selection.road?.RoadWorldObject;
            }

            return null;
        }

        /// <summary>
        /// Redraws when the preview kind changes, or when the kind stays the same but
        /// NeedBorderRefresh reports that the ring has to follow the cursor.
        /// </summary>
        private void SetBordersOnTiles(BorderPreview newPreview)
        {
            if (_borderPreview == newPreview && !NeedBorderRefresh())
                return;

            _borderPreview = newPreview;
            RefreshBordersOnTiles();
        }

        /// <summary>
        /// Only construct-building mode redraws an unchanged ring, and only when the cursor moved
        /// to a different tile since the last frame, because that ring is centered on the cursor.
        /// None never needs a redraw because the borders are already cleared.
        /// </summary>
        private bool NeedBorderRefresh()
        {
            if (_borderPreview == BorderPreview.None)
                return false;

            switch (InputManager.Instance.CurrentInputMode)
            {
                case InputManager.SelectionInputMode _:
                    return false;
                case InputManager.ConstructBuildingInputMode _:
                    return LastMouseoverTile != MouseoverTile;
                case InputManager.ConstructAuxiliaryBuildingInputMode _:
                    return false;
                case InputManager.ConstructRoadInputMode _:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Called right after MouseoverTile changes, so the operation-location ring jumps to the
        /// new tile in the same frame without waiting for the next SetBordersOnTiles call.
        /// </summary>
        private void RefreshBordersOnTilesDueToMouseoverTileChange()
        {
            if (_borderPreview == BorderPreview.ProposedOperationRange)
            {
                RefreshBordersOnTiles();
            }
        }

        /// <summary>
        /// Repaints borders for the cached _borderPreview using the current state. Callers must set
        /// the preview first, or use this method directly when only the inputs of the preview
        /// changed.
        /// </summary>
        private void RefreshBordersOnTiles()
        {
            var world = WorldManager.Instance.World;

            switch (_borderPreview)
            {
                case BorderPreview.None:
                    ClearAllTileBorders(world);
                    break;
                case BorderPreview.ValidateAuxiliaryBuildingConstructionRange:
                    RefreshBordersOnTilesForValidateAuxiliaryBuildingConstructionRange(world);
                    break;
                case BorderPreview.RangeForAuxiliaryBuildings:
                    RefreshBordersOnTilesForRangeForAuxiliaryBuildings(world);
                    break;
                case BorderPreview.RangeForBuildingOperation:
                    RefreshBordersOnTilesForRangeForBuildingOperation(world);
                    break;
                case BorderPreview.ProposedOperationRange:
                    RefreshBordersOnTilesForProposedOperationRange(world);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Draws the auxiliary range ring around the selected building. If no building is selected,
        /// it logs the exception and returns without touching the existing borders.
        /// </summary>
        private void RefreshBordersOnTilesForValidateAuxiliaryBuildingConstructionRange([NotNull] World world)
        {
            if (SelectedBuilding == null)
            {
                Debug.LogException(new InvalidOperationException(
                    "Trying to RefreshBordersOnTilesForValidateAuxiliaryBuildingConstructionRange with no " +
                    "SelectedBuilding"));
                return;
            }

            DrawBorderInRange(world, SelectedBuilding.BuildingOwner.TileCoord,
                SelectedBuilding.BuildingOwner.BuildingDefinition.auxiliaryBuildingRange,
                auxiliaryRangeTileBorderColor);
        }

        /// <summary>
        /// Construct mode centers the full-strength ring on the cursor tile. Selection mode centers
        /// a faded ring on the selected building. In both modes the ring is cleared while the
        /// cursor is over no tile.
        /// </summary>
        private void RefreshBordersOnTilesForRangeForAuxiliaryBuildings([NotNull] World world)
        {
            if (MouseoverTile != null)
            {
                switch (InputManager.Instance.CurrentInputMode)
                {
                    case InputManager.ConstructBuildingInputMode constructBuildingInputMode:
                        DrawBorderInRange(world, MouseoverTile.TileOwner.TileCoord,
                            constructBuildingInputMode.buildingDefinition.auxiliaryBuildingRange,
                            auxiliaryRangeTileBorderColor);
                        break;
                    case InputManager.SelectionInputMode selectionInputMode:
                        DrawBorderInRange(world, selectionInputMode.selection.building.TileCoord,
                            selectionInputMode.selection.building.BuildingDefinition.auxiliaryBuildingRange,
                            auxiliaryRangeTileBorderColorFaded);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                ClearAllTileBorders(world);
            }
        }

        private void RefreshBordersOnTilesForRangeForBuildingOperation([NotNull] World world)
        {
            switch (InputManager.Instance.CurrentInputMode)
            {
                case InputManager.ConstructBuildingInputMode constructBuildingInputMode:
                    if (MouseoverTile != null)
                    {
                        DrawBorderInRange(world, MouseoverTile.TileOwner.TileCoord,
                            constructBuildingInputMode.buildingDefinition.operationMaxRange,
                            operationRangeTileBorderColor);
                    }
                    else
                    {
                        ClearAllTileBorders(world);
                    }

                    break;
                case InputManager.SelectionInputMode selectionInputMode:
                    if (SelectedBuilding != null)
                    {
                        // In selection mode the ring is centered on the building's tile shifted by
                        // its OperationOffset, so the operation area can sit away from the
                        // building itself.
                        DrawBorderInRange(world,
                            selectionInputMode.selection.building.TileCoord +
                            SelectedBuilding.BuildingOwner.OperationOffset,
                            selectionInputMode.selection.building.BuildingDefinition.operationMaxRange,
                            operationRangeTileBorderColorFaded);
                    }
                    else
                    {
                        Debug.LogException(
                            new InvalidOperationException(
                                "Trying to RefreshBordersOnTilesForRangeForBuildingOperation with no " +
                                "SelectedBuilding"));
                        ClearAllTileBorders(world);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Draws a ring of operationMaxRange around the cursor, with its color telling whether the
        /// cursor lies within operationLocationRange of the building. For example, with a location
        /// range of 4, a cursor 5 tiles away gets invalidOperationRangeTileBorderColor and one 4
        /// tiles away gets the valid color.
        /// </summary>
        private void RefreshBordersOnTilesForProposedOperationRange([NotNull] World world)
        {
            if (MouseoverTile != null)
            {
                if (InputManager.Instance.CurrentInputMode is InputManager.SelectBuildingOperationLocationInputMode
                    selectBuildingOperationLocationInputMode)
                {
                    var building = selectBuildingOperationLocationInputMode.selection.building;
                    var inLocationRange = MouseoverTile.TileOwner.TileCoord.TileDistanceTo(building.TileCoord) <=
                                          building.BuildingDefinition.operationLocationRange;
                    DrawBorderInRange(world, MouseoverTile.TileOwner.TileCoord,
                        building.BuildingDefinition.operationMaxRange,
                        inLocationRange ? validOperationRangeTileBorderColor : invalidOperationRangeTileBorderColor);
                }
                else
                {
                    Debug.LogException(
                        new InvalidOperationException(
                            "Trying to RefreshBordersOnTilesForProposedOperationRange but InputManager." +
                            $"CurrentInputMode is not the right type ({InputManager.Instance.CurrentInputMode.GetType().Name})"));
                    ClearAllTileBorders(world);
                }
            }
            else
            {
                ClearAllTileBorders(world);
            }
        }

        /// <summary>
        /// Visits every tile in the world, so its cost grows with world size.
        /// </summary>
        private static void ClearAllTileBorders([NotNull] World world)
        {
            foreach (var tile in world.Tiles.Entities)
            {
                tile.TileWorldObject.ClearBorder();
            }
        }

        /// <summary>
        /// Sets or clears the border on every tile in one pass, so any earlier ring is erased as
        /// the new one is drawn. Only tiles exactly at distance range from sourceCoord get a
        /// border, which forms a one-tile-wide ring.
        /// </summary>
        private void DrawBorderInRange([NotNull] World world, TileCoord sourceCoord, int range, Color color)
        {
            foreach (var tile in world.Tiles.Entities)
            {
                var direction = GetDirection(sourceCoord, tile.TileCoord, range);
                if (direction != Direction12.None)
                {
                    var borderSprite = GetBorderSprite(direction);
                    tile.TileWorldObject.SetBorder(borderSprite, color);
                }
                else
                {
                    tile.TileWorldObject.ClearBorder();
                }
            }
        }

        /// <summary>
        /// Returns None for tiles off the ring. For a tile on it, returns which of 12 edge pieces
        /// to draw, based on the offset from origin: six corner cases, then six straight segments
        /// between them.
        /// </summary>
        private Direction12 GetDirection(TileCoord origin, TileCoord target, int range)
        {
            if (origin.TileDistanceTo(target) != range)
                return Direction12.None;

            var x = target.x - origin.x;
            var y = target.y - origin.y;

            //Corners:
            if (x == -range && y == -range)
                return Direction12.Left;
            if (x == -range && y == 0)
                return Direction12.UpUpLeft;
            if (x == 0 && y == range)
                return Direction12.UpUpRight;
            if (x == range && y == range)
                return Direction12.Right;
            if (x == range && y == 0)
                return Direction12.DownDownRight;
            if (x == 0 && y == -range)
                return Direction12.DownDownLeft;

            //Straights:
            if (x < 0 && y > 0)
                return Direction12.Up;
            if (x > 0 && y > 0 && y > x)
                return Direction12.UpRight;
            if (x > 0 && y > 0)
                return Direction12.DownRight;
            if (x > 0 && y < 0)
                return Direction12.Down;
            if (x < 0 && y < 0 && y < x)
                return Direction12.DownLeft;
            if (x < 0 && y < 0)
                return Direction12.UpLeft;

            // Reached only for offsets that have a zero component but match none of the corners
            // above.
            return Direction12.Down;
        }

        private Sprite GetBorderSprite(Direction12 direction)
        {
            // Never called with None, because DrawBorderInRange clears the border for that case
            // instead.
            return tileBorderSprites[(int) direction - 1];
        }

        /// <summary>
        /// Walks every tile only when the overlay kind actually changes. A change that keeps the
        /// same kind, such as a new building definition, needs the forced RefreshOverlayOnTiles
        /// from OnInputManagerChange.
        /// </summary>
        private void SetOverlayOnTiles(OverlayPreview newValidation)
        {
            if (_overlayPreview == newValidation)
                return;

            _overlayPreview = newValidation;
            RefreshOverlayOnTiles();
        }

        /// <summary>
        /// Each validating case casts CurrentInputMode to the mode that set the preview. It relies
        /// on RefreshSelectionAsNeeded choosing the preview from that same mode, so the preview
        /// must be set before this runs.
        /// </summary>
        private void RefreshOverlayOnTiles()
        {
            var world = WorldManager.Instance.World;

            switch (_overlayPreview)
            {
                case OverlayPreview.None:
                    foreach (var tile in world.Tiles.Entities)
                    {
                        tile.TileWorldObject.ClearSecondaryOverlay();
                    }

                    break;
                case OverlayPreview.ValidateBuildingConstruction:
                {
                    var buildingDefinition =
                        ((InputManager.ConstructBuildingInputMode) InputManager.Instance.CurrentInputMode).
                        buildingDefinition;
                    foreach (var tile in world.Tiles.Entities)
                    {
                        if (world.CanConstructBuildingOn(tile.TileCoord, buildingDefinition))
                        {
                            tile.TileWorldObject.SetSecondaryOverlay(validTileOutlineColor);
                        }
                        else
                        {
                            tile.TileWorldObject.SetSecondaryOverlay(invalidTileOutlineColor);
                        }
                    }
                }
                    break;
                case OverlayPreview.ValidateAuxiliaryBuildingConstruction:
                {
                    var buildingDefinition =
                        ((InputManager.ConstructAuxiliaryBuildingInputMode) InputManager.Instance.CurrentInputMode).
                        buildingDefinition;
                    // The selected building's own tile is skipped, so its secondary overlay is
                    // left as it was and not marked valid or invalid.
                    foreach (var tile in world.Tiles.Entities)
                    {
                        if (tile != SelectedTile.TileOwner)
                        {
                            if (world.CanConstructBuildingOn(tile.TileCoord, buildingDefinition))
                            {
                                tile.TileWorldObject.SetSecondaryOverlay(validTileOutlineColor);
                            }
                            else
                            {
                                tile.TileWorldObject.SetSecondaryOverlay(invalidTileOutlineColor);
                            }
                        }
                    }
                }
                    break;
                case OverlayPreview.ValidateRoadConstruction:
                {
                    var roadDefinition =
                        ((InputManager.ConstructRoadInputMode) InputManager.Instance.CurrentInputMode).
                        roadDefinition;
                    foreach (var tile in world.Tiles.Entities)
                    {
                        if (world.CanConstructRoadOn(tile.TileCoord, roadDefinition, true))
                        {
                            tile.TileWorldObject.SetSecondaryOverlay(validTileOutlineColor);
                        }
                        else
                        {
                            tile.TileWorldObject.SetSecondaryOverlay(invalidTileOutlineColor);
                        }
                    }
                }
                    break;
                case OverlayPreview.ValidateInBuildingOperationRange:
                {
                    var building = ((InputManager.SelectBuildingOperationLocationInputMode) InputManager.Instance.
                        CurrentInputMode).selection.building;
                    foreach (var tile in world.Tiles.Entities)
                    {
                        // The boundary is inclusive: with an operationLocationRange of 3, tiles at
                        // distance 3 are valid and tiles at distance 4 are invalid.
                        if (tile.TileCoord.TileDistanceTo(building.TileCoord) >
                            building.BuildingDefinition.operationLocationRange)
                        {
                            tile.TileWorldObject.SetSecondaryOverlay(invalidTileOutlineColor);
                        }
                        else
                        {
                            tile.TileWorldObject.SetSecondaryOverlay(validTileOutlineColor);
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// First updates the cached selection so borders that read SelectedBuilding see the new
        /// mode. It then forces both previews to repaint, even if their kinds did not change,
        /// because the mode's contents, such as the building definition or selected building, may
        /// have changed.
        /// </summary>
        private void OnInputManagerChange()
        {
            RefreshSelectionAsNeeded();
            RefreshOverlayOnTiles();
            RefreshBordersOnTiles();
        }

        /// <summary>
        /// A snapshot of the entities on one tile that reports through SelectionInvalidated when
        /// any of them is destroyed. The owner must call FinishUp when done with it so the handlers
        /// are detached from the entities.
        /// </summary>
        public class SelectedEntities
        {
            [NotNull] public Tile tile;
            public Building building;
            public Road road;
            public System.Collections.Generic.IEnumerable<Prop> props;
            public System.Collections.Generic.IEnumerable<Item> items;
            public System.Collections.Generic.IEnumerable<Unit> units;

            /// <summary>
            /// Subscribes right away, so a snapshot starts watching its entities as soon as it is
            /// constructed.
            /// </summary>
            public SelectedEntities(
                [NotNull] Tile tile,
                Building building,
                Road road,
                System.Collections.Generic.IEnumerable<Prop> props,
                System.Collections.Generic.IEnumerable<Item> items,
                System.Collections.Generic.IEnumerable<Unit> units)
            {
                this.tile = tile;
                this.building = building;
                this.road = road;
                this.props = props;
                this.items = items;
                this.units = units;
                Subscribe();
            }

            /// <summary>
            /// Detaches from the old entities before copying in the new ones. Reversing that order
            /// would leave handlers on the old entities and let their destruction still invalidate
            /// this selection.
            /// </summary>
            public void Update(SelectedEntities newSelection)
            {
                Unsubscribe();

                tile = newSelection.tile;
                building = newSelection.building;
                road = newSelection.road;
                props = newSelection.props;
                items = newSelection.items;
                units = newSelection.units;

                Subscribe();
            }

            public void FinishUp()
            {
                Unsubscribe();
            }

            /// <summary>
            /// Each non-null entity and each member of the non-null collections gets the same
            /// handler. The collections are enumerated here and again in Unsubscribe.
            /// </summary>
            private void Subscribe()
            {
                if (building != null)
                    building.Destroyed += OnSomethingDestroyed;
                if (road != null)
                    road.Destroyed += OnSomethingDestroyed;
                if (props != null)
                    foreach (var prop in props)
                    {
                        prop.Destroyed += OnSomethingDestroyed;
                    }
                if (items != null)
                    foreach (var item in items)
                    {
                        item.Destroyed += OnSomethingDestroyed;
                    }
                if (units != null)
                    foreach (var unit in units)
                    {
                        unit.Destroyed += OnSomethingDestroyed;
                    }
            }

            private void Unsubscribe()
            {
                if (building != null)
                    building.Destroyed -= OnSomethingDestroyed;
                if (road != null)
                    road.Destroyed -= OnSomethingDestroyed;
                if (props != null)
                    foreach (var prop in props)
                    {
                        prop.Destroyed -= OnSomethingDestroyed;
                    }
                if (items != null)
                    foreach (var item in items)
                    {
                        item.Destroyed -= OnSomethingDestroyed;
                    }
                if (units != null)
                    foreach (var unit in units)
                    {
                        unit.Destroyed -= OnSomethingDestroyed;
                    }
            }

            /// <summary>
            /// Any single destroyed entity invalidates the whole selection; listeners receive no
            /// detail about which entity it was.
            /// </summary>
            private void OnSomethingDestroyed()
            {
                SelectionInvalidated?.Invoke();
            }

            public event Action SelectionInvalidated;
        }

        /// <summary>
        /// Which ring of tile borders is drawn: none, the auxiliary range around the selected
        /// building for auxiliary construction, the auxiliary range preview, the operation range
        /// preview, or the operation ring following the cursor when choosing an operation location.
        /// </summary>
        private enum BorderPreview
        {
            None,
            ValidateAuxiliaryBuildingConstructionRange,
            RangeForAuxiliaryBuildings,
            RangeForBuildingOperation,
            ProposedOperationRange,
        }

        /// <summary>
        /// Which per-tile secondary overlay is shown: none, building placement validity, road
        /// placement validity, auxiliary placement validity, or whether a tile is within the
        /// operation location range.
        /// </summary>
        private enum OverlayPreview
        {
            None,
            ValidateBuildingConstruction,
            ValidateRoadConstruction,
            ValidateAuxiliaryBuildingConstruction,
            ValidateInBuildingOperationRange,
        }
    }
}
