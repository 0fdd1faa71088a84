/*
 * Debug tools switched on by typing a fixed nine-key sequence. Every frame, AlwaysUpdate moves
 * through the sequence and, while debug is on, runs __PerformDebugInput, which maps hotkeys
 * straight onto world changes through WorldManager, SelectionManager and DefinitionManager. OnGUI
 * always draws a version label and, when both debug flags are set, a hotkey list, the tile under
 * the mouse and the play time. The two flags are linked: finishing the sequence sets both, while
 * the backquote key flips only the menu flag. Hotkeys are read with GetKeyDown, so each fires once
 * per press, and several pressed in one frame all run in order.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MicroTown
{
    public class DebugManager : GameSystem
    {
        public static DebugManager Instance { get; private set; }

        /// <summary>
        /// NonSerialized, so both flags start false on every run and cannot be left on through the
        /// inspector.
        /// </summary>
        [NonSerialized] public bool debugEnabled = false;
        /// <summary>
        /// Only shows or hides the OnGUI list; hotkeys keep working while it is hidden.
        /// </summary>
        [NonSerialized] public bool debugMenuEnabled = false;

        /// <summary>
        /// The letters must be pressed in this exact order; one letter occurs twice, so advancing
        /// must go by position, not by key.
        /// </summary>
        private static readonly KeyCode[] cheatCode = 
        {
            KeyCode.H, KeyCode.A, KeyCode.C, KeyCode.K,
            KeyCode.E, KeyCode.R, KeyCode.M, KeyCode.A, KeyCode.N
        };
        /// <summary>
        /// Index of the next key expected from cheatCode; wraps to 0 when the sequence completes or
        /// breaks.
        /// </summary>
        private int _cheatCodeIndex = 0;
        private GUIStyle _labelStyle;

        public override void Initialize()
        {
            Instance = this;
        }

        public override void GameStarted()
        {
        }

        public override void WorldStarted(World world)
        {
        }

        public override void AlwaysUpdate(float deltaTime)
        {
            // Only the expected key is checked each frame; a match moves one step forward.
            if (Input.GetKeyDown(cheatCode[_cheatCodeIndex]))
            {
                _cheatCodeIndex++;
                // After the ninth key the index equals the array length (9), so debug flips and
                // the menu follows its new value.
                if (_cheatCodeIndex == cheatCode.Length)
                {
                    Debug.Log("Cheat-code toggling debugEnabled to " + !debugEnabled);
                    _cheatCodeIndex = 0;
                    debugEnabled    = !debugEnabled;
                    debugMenuEnabled = debugEnabled;
                }
            }
            else if (Input.anyKeyDown)
            {
                for (var i = 0; i < cheatCode.Length; i++)
                {
                    if (Input.GetKeyDown(cheatCode[i]))
                    {
                        _cheatCodeIndex = 0;
                    }
                }
            }

            // Runs outside gameplay too, so the backquote toggle works on menus; the rest of
            // __PerformDebugInput gates itself on InGameplay.
            if (debugEnabled)
            {
                __PerformDebugInput();
            }
        }

        public override void SystemUpdate(float deltaTime)
        {
        }

        public override void GameplayUpdate(float deltaTime)
        {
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
        }

        /// <summary>
        /// Unity IMGUI callback, which can run several times per frame; GUI.skin is only usable
        /// inside OnGUI, so the label style is built here on first call and then cached.
        /// </summary>
        private void OnGUI()
        {
            if (_labelStyle == null)
            {
                _labelStyle = new GUIStyle(GUI.skin.label);
                _labelStyle.fontSize = 12;
                _labelStyle.padding = new RectOffset(0, 0, 0, 0);
                _labelStyle.margin = new RectOffset(0, 0, 0, 0);
            }

            GUI.color = Color.gray;
            // Drawn for all players, debug or not; during gameplay a run of spaces pushes it to
            // the right, and the text is "EA-" followed by Application.version.
            GUILayout.Label(
                (Game.Instance.InGameplay ? "                       " : "") + "EA-" + Application.version,
                _labelStyle);
            if (!debugEnabled) return;

            // The list needs both flags, so backquote can hide it without switching debug off.
            if (!debugMenuEnabled) return;
            GUILayout.Space(50);
            GUI.color = Color.magenta;
            GUILayout.Label(SteamManager.Initialized ? "Steam on" : "Steam off", _labelStyle);
            GUILayout.Label("~ - toggle this list", _labelStyle);
            // The lines below read WorldManager's world and stats, so they are skipped unless a
            // game is being played.
            if (!Game.Instance.Playing) return;
            // Shows the loaded world's save version next to the current save version.
            GUILayout.Label("World v." + WorldManager.Instance.CurrentSaveVersion + " / " + WorldManager.saveVersion, _labelStyle);
            GUILayout.Label("F1-F4 - speed 1x; 3x; 10x;", _labelStyle);
            GUILayout.Label("F5 - restart", _labelStyle);
            GUILayout.Label("F6/F7 - save/load world", _labelStyle);
            GUILayout.Label("F8 - add knowledge", _labelStyle);
            GUILayout.Label("F9 - unlock techs (ctrl-secret)", _labelStyle);
            GUILayout.Label("F10 - fill food", _labelStyle);
            GUILayout.Label("F11 - add materials", _labelStyle);
            GUILayout.Label("F12 - complete goals", _labelStyle);
            GUILayout.Label("Del - destroy sel. building", _labelStyle);
            GUILayout.Label("Ins - redeploy sel. entity", _labelStyle);
            GUILayout.Label("PgDw - destroy sel. items", _labelStyle);
            GUILayout.Label(". - suspend world", _labelStyle);
            GUILayout.Label("4 - spawn worker", _labelStyle);
            GUILayout.Label("5 - spawn soldier", _labelStyle);
            GUILayout.Label("6 - spawn zombie", _labelStyle);
            GUILayout.Label("Alt+build - instant", _labelStyle);
            GUILayout.Label("Alt+click goal - complete", _labelStyle);
            GUILayout.Space(10);
            GUILayout.Space(10);
            // Null when the mouse is over no tile, which shows "No tile" instead of coordinates.
            var tile = RaycastManager.Instance.GetTileUnderMouse();
            if (tile != null)
            {
                var c = tile.TileOwner.TileCoord;
                GUILayout.Label("Tile " + c.x + ", " + c.y, _labelStyle);
            }
            else
            {
                GUILayout.Label("No tile", _labelStyle);
            }
            // Total play time of the current world, turned into text by UIManager's formatter.
            var playTime = UIManager.Instance.TimeToString(WorldManager.Instance.World.Stats.PlayTime);
            GUILayout.Label("Play time: " + playTime, _labelStyle);
            GUI.color = Color.white;
        }

        /// <summary>
        /// Called each frame from AlwaysUpdate only while debugEnabled; each hotkey is a separate
        /// if, so keys pressed in the same frame all apply, top to bottom.
        /// </summary>
        private void __PerformDebugInput()
        {
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                debugMenuEnabled = !debugMenuEnabled;
            }

            // Every hotkey below acts on a live world, so none of them run outside gameplay.
            if (!Game.Instance.InGameplay) return;

            // F1 to F4 set the world speed multiplier to 1, 3, 10 and 50.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                WorldManager.Instance.__speed = 1;
            }
            if (Input.GetKeyDown(KeyCode.F2))
            {
                WorldManager.Instance.__speed = 3;
            }
            if (Input.GetKeyDown(KeyCode.F3))
            {
                WorldManager.Instance.__speed = 10;
            }
            if (Input.GetKeyDown(KeyCode.F4))
            {
                WorldManager.Instance.__speed = 50;
            }
            // Restart: the width, objective designation and tutorial amount are read before
            // StopPlaying, so the new world is started with the current world's settings.
            if (Input.GetKeyDown(KeyCode.F5))
            {
                Debug.Log("DEBUG -- GAME STOPPING");
                var size = WorldManager.Instance.World.Width;
                var designation = WorldManager.Instance.World.ObjectiveManager.Objective.designation;
                var tutorialAmount = WorldManager.Instance.World.TutorialManager.Amount;
                Game.Instance.StopPlaying(Game.GameStopResult.Abandon);
                Debug.Log("DEBUG -- GAME STOPPED, NOW STARTING");
                var fastDebug = false;
                // The two false flags fill the fast-debug parameters, so the restart builds a
                // normal world.
                Game.Instance.StartPlaying(new WorldStartOptions(size, fastDebug, fastDebug, designation, tutorialAmount));
                Debug.Log("DEBUG -- GAME STARTED");
            }
            if (Input.GetKeyDown(KeyCode.F6))
            {
                Debug.Log("DEBUG -- SAVING GAME");
                // The save's returned progress is handed to the loading panel with its text; F6
                // and F7 pass the same first argument, 10.
                LoadingPanel.Show(Game.Instance.SaveWorld( 10, true ), "Quick-saving...", "Please wait while we crunch the numbers", TipDefinition.Purpose.Gameplay);
                Debug.Log("DEBUG -- GAME SAVED");
            }
            if (Input.GetKeyDown(KeyCode.F7))
            {
                Debug.Log("DEBUG -- LOADING GAME");
                LoadingPanel.Show(Game.Instance.LoadWorld( 10 ), "Quick-loading...", "Please wait while we crunch the numbers", TipDefinition.Purpose.Gameplay);
                Debug.Log("DEBUG -- GAME LOADED");
            }
            if (Input.GetKeyDown(KeyCode.F8))
            {
                // Each F8 press adds 100 knowledge.
                WorldManager.Instance.World.IncreaseKnowledge(100);
            }
            // F9 unlocks every tech not yet unlocked, skipping any whose name starts with an
            // underscore; _Secret techs are also skipped unless Left Ctrl is held.
            if (Input.GetKeyDown(KeyCode.F9))
            {
                foreach (var techDefinition in DefinitionManager.Instance.techDefinitions.definitions)
                {
                    if (techDefinition.designation == TechDefinition.Designation._Secret && !Input.GetKey(KeyCode.LeftControl)) continue;
                    if (WorldManager.Instance.World.TechManager.IsTechUnlocked(techDefinition)) continue;
                    if (techDefinition.name.StartsWith("_")) continue;
                    WorldManager.Instance.World.TechManager.UnlockTech(techDefinition);
                }
            }
            // F10 fills every Ready granary that has a storable item type.
            if (Input.GetKeyDown(KeyCode.F10))
            {
                foreach (var building in WorldManager.Instance.World.Buildings.Entities.Where(
                    b => b.BuildingDefinition.designation == BuildingDefinition.Designation.Granary &
                         b.CurrentState == BaseBuilding.State.Ready))
                {
                    if (building.StorableItem == null) continue;
                    // Adds items until the count in input slot 0 reaches storage space minus
                    // booked slots; e.g. space 20, booked 5, holding 12 adds 3. The loop ends only
                    // as that count grows, so it relies on StockStorageItem adding to it.
                    while (building.__InputItems[0].Count < building.BuildingDefinition.storageSpace - building.__BookedInputSlots[0])
                    {
                        // Each item is created on the granary's coordinate, marked as stored
                        // there, then handed to the building.
                        var item = WorldManager.Instance.World.Items.AddItem(building.StorableItem, building.Coord, Items.AdditionReason.Unspecified);
                        item.StockedToBuildingAsStorage(building, building.Coord);
                        building.StockStorageItem(item);
                    }
                }
            }
            // F11 drops building materials near the world centre: startX + 40 works out to half
            // the width for even widths, e.g. width 200 gives startX 60 and x 100.
            if (Input.GetKeyDown(KeyCode.F11))
            {
                var startX = (WorldManager.Instance.World.Width - 80) / 2;
                var startY = (WorldManager.Instance.World.Length - 80) / 2;
                // Fixed counts on four adjacent tiles: 50 planks, 30 stone slabs, 40 bricks and 30
                // glass.
                for (var i = 0; i < 50; i++)
                {
                    WorldManager.Instance.World.Items.AddItem(DefinitionManager.Instance.itemDefinitions.GetDefinition(ItemDefinition.Designation.Plank), new QuickCoord.Coord(startX + 40, startY + 38), Items.AdditionReason.Unspecified);
                }
                for (var i = 0; i < 30; i++)
                {
                    WorldManager.Instance.World.Items.AddItem(DefinitionManager.Instance.itemDefinitions.GetDefinition(ItemDefinition.Designation.StoneSlab), new QuickCoord.Coord(startX + 41, startY + 39), Items.AdditionReason.Unspecified);
                }
                for (var i = 0; i < 40; i++)
                {
                    WorldManager.Instance.World.Items.AddItem(DefinitionManager.Instance.itemDefinitions.GetDefinition(ItemDefinition.Designation.Brick), new QuickCoord.Coord(startX + 40, startY + 39), Items.AdditionReason.Unspecified);
                }
                for (var i = 0; i < 30; i++)
                {
                    WorldManager.Instance.World.Items.AddItem(DefinitionManager.Instance.itemDefinitions.GetDefinition(ItemDefinition.Designation.Glass), new QuickCoord.Coord(startX + 41, startY + 40), Items.AdditionReason.Unspecified);
                }
            }

            if (Input.GetKeyDown(KeyCode.F12))
            {
                // F12 completes every goal through GoalManager's own helper.
                WorldManager.Instance.World.GoalManager.__CompleteAll();
            }

            // Delete removes the selected building and the selected road; both are checked, so one
            // press handles either.
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                if (WorldManager.Instance.World != null)
                {
                    if (SelectionManager.Instance.SelectedBuilding != null)
                    {
                        WorldManager.Instance.World.Buildings.RemoveBuilding(SelectionManager.Instance.SelectedBuilding.BuildingOwner, false);
                    }

                    if (SelectionManager.Instance.SelectedRoad != null)
                    {
                        WorldManager.Instance.World.Roads.RemoveRoad(SelectionManager.Instance.SelectedRoad.RoadOwner, false);
                    }
                }
            }

            // Insert calls __Redeploy on the selected building's and road's owners.
            if (Input.GetKeyDown(KeyCode.Insert))
            {
                if (WorldManager.Instance.World != null)
                {
                    if (SelectionManager.Instance.SelectedBuilding != null)
                    {
                        SelectionManager.Instance.SelectedBuilding.BuildingOwner.__Redeploy();
                    }

                    if (SelectionManager.Instance.SelectedRoad != null)
                    {
                        SelectionManager.Instance.SelectedRoad.RoadOwner.__Redeploy();
                    }
                }
            }

            // PageDown deletes the loose and stocked items on the selected tile.
            if (Input.GetKeyDown(KeyCode.PageDown))
            {
                if (WorldManager.Instance.World != null && SelectionManager.Instance.SelectedTile != null)
                {
                    // done as a separate array because it changes the collection being enumerated
                    var items = WorldManager.Instance.World.Items.GetAllAt(SelectionManager.Instance.SelectedTile.TileOwner.TileCoord, null)?.ToList();
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            // Reserved items are left alone, as are items being carried.
                            if (WorldManager.Instance.World.ItemReservationManager.IsReserved(item)) continue;
                            switch (item.CurrentState)
                            {
                                case Item.State.CarriedByUnit:
                                    break;
                                case Item.State.OnGround:
                                    WorldManager.Instance.World.Items.RemoveItem(item, Items.RemovalReason.Unspecified);
                                    break;
                                // A stocked item is first taken out of its building's list and put
                                // on the ground, then removed, so the building does not keep a
                                // reference to a deleted item.
                                case Item.State.StockedAtBuildingAsInput:
                                    item.LocatedAtBuilding.RetrieveInputItem(item);
                                    item.LeftOnGround();
                                    WorldManager.Instance.World.Items.RemoveItem(item, Items.RemovalReason.Unspecified);
                                    break;
                                case Item.State.StockedAtBuildingAsOutput:
                                    item.LocatedAtBuilding.RetrieveOutputItem(item);
                                    item.LeftOnGround();
                                    WorldManager.Instance.World.Items.RemoveItem(item, Items.RemovalReason.Unspecified);
                                    break;
                                case Item.State.StockedAtBuildingAsStorage:
                                    item.LocatedAtBuilding.RetrieveStorageItem(item);
                                    item.LeftOnGround();
                                    WorldManager.Instance.World.Items.RemoveItem(item, Items.RemovalReason.Unspecified);
                                    break;
                                // Any item state not handled above throws.
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
                }
            }

            // Keys 4, 5 and 6 spawn a unit on the selected tile, each at a random offset from its
            // coordinate.
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                if (WorldManager.Instance.World != null)
                {
                    if (SelectionManager.Instance.SelectedTile != null)
                    {
                        WorldManager.Instance.World.Units.AddUnit(
                            DefinitionManager.Instance.unitDefinitions.GetDefinition(UnitDefinition.Designation.Villager),
                            SelectionManager.Instance.SelectedTile.TileOwner.Coord.RandomlyOffset(0.15f, 0.4f, true)
                        );
                    }
                }
            }
            
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                if (WorldManager.Instance.World != null)
                {
                    if (SelectionManager.Instance.SelectedTile != null)
                    {
                        // Shift+5 spawns ten soldiers with a wider offset argument; each is
                        // spawned as a villager and then switched to Soldier with a Sword.
                        if (Input.GetKey(KeyCode.LeftShift))
                        {
                            for (int i = 0; i < 10; i++)
                            {
                                (WorldManager.Instance.World.Units.AddUnit(
                                    DefinitionManager.Instance.unitDefinitions.GetDefinition(UnitDefinition.Designation.Villager),
                                    SelectionManager.Instance.SelectedTile.TileOwner.Coord.RandomlyOffset(0.3f, 5f, true)
                                )).SwitchOccupation(UnitOccupation.Soldier, DefinitionManager.Instance.itemDefinitions.GetDefinition(ItemDefinition.Designation.Sword));
                            }
                        }
                        else
                        {
                            (WorldManager.Instance.World.Units.AddUnit(
                                DefinitionManager.Instance.unitDefinitions.GetDefinition(UnitDefinition.Designation.Villager),
                                SelectionManager.Instance.SelectedTile.TileOwner.Coord.RandomlyOffset(0.15f, 0.45f, true)
                            )).SwitchOccupation(UnitOccupation.Soldier, DefinitionManager.Instance.itemDefinitions.GetDefinition(ItemDefinition.Designation.Sword));    
                        }
                        
                    }
                }
            }
            
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                if (WorldManager.Instance.World != null)
                {
                    if (SelectionManager.Instance.SelectedTile != null)
                    {
                        WorldManager.Instance.World.Units.AddUnit(
                            DefinitionManager.Instance.unitDefinitions.GetDefinition(UnitDefinition.Designation.Zombie),
                            SelectionManager.Instance.SelectedTile.TileOwner.Coord.RandomlyOffset(0.15f, 0.4f, true)
                        );
                    }
                }
            }

            // The period key flips the world's __suspend flag on each press.
            if (Input.GetKeyDown(KeyCode.Period))
            {
                WorldManager.Instance.__suspend = !WorldManager.Instance.__suspend;
            }
        }
    }
}
