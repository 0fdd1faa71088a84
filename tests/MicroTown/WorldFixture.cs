/*
 * The constructor builds everything a World needs before a test starts. Prefab makes the
 * PoolManager prefabs, then the shared item and unit definitions are created, and a
 * DefinitionManager gets every list filled (empty where unused) before its Initialize. Tests then
 * make worlds with NewWorld and drive them with Run or RunUntil, which call World.ManagedUpdate in
 * fixed steps. NewBuilding and NewItem hand out further definitions tied to the same pool prefabs;
 * a test that wants them in the DefinitionManager adds them to its lists itself.
 */
using System.Collections.Generic;
using MicroTown;
using QuickCoord;
using UnityEngine;

namespace Tests.MicroTownGame {
    // The smallest setup on which a World runs through the game's own code: pools whose prefabs
    // hold what the world objects draw with, and definitions with only the fields the world reads.
    // One grass tile type, villagers and zombies, a sandbox objective, and no techs, goals,
    // tutorials or achievements.
    public abstract class WorldFixture : GameFixture {
        /// <summary>
        /// Kept so that NewBuilding, NewItem and NewUnit can point new definitions at its prefabs.
        /// </summary>
        private readonly PoolManager _pools;
        /// <summary>
        /// The only tile type; NewWorld lays it on every tile.
        /// </summary>
        private readonly TileDefinition _grass;
        /// <summary>
        /// Protected so tests can add definitions or swap lists after construction, such as the
        /// unit or tutorial definitions.
        /// </summary>
        protected readonly DefinitionManager Definitions;
        protected readonly ItemDefinition Bow;
        protected readonly UnitDefinition Villager, Zombie;
        protected readonly RoadDefinition DirtRoad;

        protected WorldFixture() {
            // The pool manager is added first, as every definition below takes one of its prefabs.
            _pools = Add<PoolManager>();
            // All eleven tile renderer fields share the single renderer that Prefab makes.
            _pools.tilePrefab = Prefab<TileWorldObject>(SpriteSortingValues.Designation.Tiles, (p, r) =>
                p.spriteRenderer = p.borderSpriteRenderer = p.overlaySpriteRenderer = p.objectGhostSpriteRenderer =
                    p.tileGhostSpriteRenderer = p.upRightTransitionSpriteRenderer = p.rightTransitionSpriteRenderer =
                        p.downRightTransitionSpriteRenderer = p.downLeftTransitionSpriteRenderer =
                            p.leftTransitionSpriteRenderer = p.upLeftTransitionSpriteRenderer = r);
            // A bare prop component is enough here, as the definitions hold no props.
            _pools.propPrefab = Add<PropWorldObject>();
            // Buildings have no side sprites, and their effects and extras go under the renderer's
            // transform.
            _pools.buildingPrefab = Prefab<BuildingWorldObject>(SpriteSortingValues.Designation.Buildings, (p, r) => {
                p.spriteRenderer = p.extraSpriteRenderer = p.shadowSpriteRenderer = p.issueIconRenderer = r;
                p.sideSpriteRenderers = new List<SpriteRenderer>();
                p.effectContainer = p.extrasContainer = r.transform;
            });
            _pools.itemPrefab = Prefab<ItemWorldObject>(SpriteSortingValues.Designation.Items, (p, r) => {
                p.spriteRenderer = r;
                p.togglableContainer = r.transform;
            });
            _pools.unitPrefab = Prefab<UnitWorldObject>(SpriteSortingValues.Designation.Units, (p, r) =>
                p.spriteRenderer = p.itemSpriteRenderer = r);
            _pools.roadPrefab = Prefab<RoadWorldObject>(SpriteSortingValues.Designation.Roads, (p, r) =>
                p.centerSpriteRenderer = p.upRightSpriteRenderer = p.rightSpriteRenderer = p.downRightSpriteRenderer =
                    p.downLeftSpriteRenderer = p.leftSpriteRenderer = p.upLeftSpriteRenderer = r);
            // All seven containers are the pool manager's own transform, set before the pools
            // Initialize.
            _pools.tileContainer = _pools.propContainer = _pools.buildingContainer = _pools.itemContainer =
                _pools.unitContainer = _pools.roadContainer = _pools.extrasContainer = _pools.transform;
            _pools.Initialize();

            // One variant, and a sprite list of one null entry to go with it.
            _grass = new TileDefinition {
                designation = TileDefinition.Designation.LowGrasslands, prefab = _pools.tilePrefab, variants = 1,
                sprites = new List<Sprite> { null }
            };
            // The item set must hold tools and clothing; units leave a corpse.
            var tool = NewItem(ItemDefinition.Designation.Tool);
            var clothing = NewItem(ItemDefinition.Designation.Clothing);
            var corpse = NewItem(ItemDefinition.Designation.VillagerCorpse);
            Bow = NewItem(ItemDefinition.Designation.Bow);
            // Marked as a weapon; the ranged practice test fetches this bow.
            Bow.weapon = true;
            Villager = NewUnit(UnitDefinition.Designation.Villager, corpse);
            Zombie = NewUnit(UnitDefinition.Designation.Zombie, corpse);
            DirtRoad = new RoadDefinition { designation = RoadDefinition.Designation.DirtRoad, prefab = _pools.roadPrefab };

            Definitions = Add<DefinitionManager>();
            Definitions.tileDefinitions = new TileDefinitions { definitions = new List<TileDefinition> { _grass } };
            // Only the four items made here are defined; tests that need more add them to this
            // list.
            Definitions.itemDefinitions = new ItemDefinitions { definitions = new List<ItemDefinition> { tool, clothing, corpse, Bow } };
            Definitions.buildingDefinitions = new BuildingDefinitions { definitions = new List<BuildingDefinition>() };
            Definitions.roadDefinitions = new RoadDefinitions { definitions = new List<RoadDefinition> { DirtRoad } };
            Definitions.propDefinitions = new PropDefinitions { definitions = new List<PropDefinition>() };
            // Techs, goals and achievements are empty lists rather than null.
            Definitions.techDefinitions = new TechDefinitions { definitions = new List<TechDefinition>() };
            Definitions.goalDefinitions = new GoalDefinitions { definitions = new List<GoalDefinition>() };
            Definitions.achievementDefinitions = new AchievementDefinitions { definitions = new List<AchievementDefinition>() };
            // A single Sandbox objective, matching the objective NewWorld passes to World.
            Definitions.objectiveDefinitions = new ObjectiveDefinitions {
                definitions = new List<ObjectiveDefinition> {
                    new ObjectiveDefinition { designation = ObjectiveDefinition.Designation.Sandbox }
                }
            };
            Definitions.deliveryProportionSetup = new DeliveryProportionSetup { entries = new List<DeliveryProportionSetup.Entry>() };
            Definitions.professionProportionSetup = new ProfessionProportionSetup();
            // Thresholds and productivity values keep their defaults.
            // minNumberOfVillagersForUnhappiness is 100, far above the handful of villagers any
            // test here adds.
            Definitions.globalValues = new GlobalValues {
                happinessThresholds = new GlobalValues.HappinessThresholds(),
                productivityValues = new GlobalValues.ProductivityValues(),
                numberOfHomelessForUnhappiness = 1, minNumberOfVillagersForUnhappiness = 100,
                numberOfVillagersForUnhappiness = 1
            };
            // One entry per Designation value, with default values, so every designation has an
            // entry.
            var sorting = new SpriteSortingValues { entries = new List<SpriteSortingValues.Entry>() };
            foreach (SpriteSortingValues.Designation designation in System.Enum.GetValues(typeof(SpriteSortingValues.Designation))) {
                sorting.entries.Add(new SpriteSortingValues.Entry { designation = designation });
            }
            Definitions.spriteSortingValues = sorting;
            // Where a one-slot building that can be walked through has its waiting and
            // processing spots.
            Definitions.buildingLocations = new BuildingLocations {
                buildingLocationEntries = new List<BuildingLocations.BuildingLocationEntry> {
                    Spot(BuildingLocations.Location.Waiting, new Vector2(0.4f, 0f)),
                    Spot(BuildingLocations.Location.Processing, new Vector2(0f, 0.4f))
                }
            };
            // Runs last, once every list and value above is set.
            Definitions.Initialize();
        }

        // A world of size x size grass tiles, as the generator would leave it before any props;
        // its tutorial is off unless asked for.
        protected World NewWorld(int size = 8, TutorialAmount tutorials = TutorialAmount.Disabled) {
            // Width and height are both size; with the default of 8 the world has 64 tiles, from
            // (0,0) to (7,7).
            var world = new World(size, size, ObjectiveDefinition.Designation.Sandbox, tutorials);
            for (var x = 0; x < size; x++) {
                for (var y = 0; y < size; y++) {
                    world.Tiles.AddTile(_grass, new TileCoord(x, y));
                }
            }
            return world;
        }

        protected static void Run(World world, float seconds, float step = 0.1f) {
            // Updates while the summed time is under seconds, so Run(world, 0.6f) makes about six
            // updates of 0.1 s.
            for (var time = 0f; time < seconds; time += step) {
                world.ManagedUpdate(step);
            }
        }

        // Runs frames until the condition holds, for at most the given time.
        protected static void RunUntil(World world, System.Func<bool> condition, float seconds = 10f, float step = 0.1f) {
            // The condition is checked before each update, so one that is already true costs no
            // update. With the defaults, the test fails after about 100 updates if the condition
            // never holds.
            for (var time = 0f; !condition(); time += step) {
                Xunit.Assert.True(time < seconds, "the world did not get there in " + seconds + " s");
                world.ManagedUpdate(step);
            }
        }

        /// <summary>
        /// No slots unless asked for. The layout is FullyWalkable, matching the building locations
        /// set up in the constructor, and every list starts empty rather than null so a test can
        /// add inputs or auxiliaries.
        /// </summary>
        protected BuildingDefinition NewBuilding(BuildingDefinition.Designation designation, int slots = 0) {
            return new BuildingDefinition {
                designation = designation, prefab = _pools.buildingPrefab, numberOfSlots = slots,
                accessLayout = BuildingDefinition.AccessLayout.FullyWalkable, animationSetup = OneFrame("Idling"),
                inputItems = new List<BuildingDefinition.InputEntry>(),
                auxiliaryBuildings = new List<BuildingDefinition.AuxiliaryEntry>(), steps = new List<BuildingDefinition.StepEntry>(),
                multipleProducableItems = new List<ItemDefinition>()
            };
        }

        protected ItemDefinition NewItem(ItemDefinition.Designation designation) {
            return new ItemDefinition {
                designation = designation, prefab = _pools.itemPrefab, stackSprites = new List<Sprite> { null, null, null, null }
            };
        }

        private UnitDefinition NewUnit(UnitDefinition.Designation designation, ItemDefinition corpse) {
            return new UnitDefinition {
                designation = designation, prefab = _pools.unitPrefab, walkSpeed = 2f, foodConsumption = 1f, itemPickDuration = 0.2f,
                patherLogic = UnitDefinition.PatherLogic.Default, animationSetup = OneFrame("Idling"), corpseItem = corpse
            };
        }

        private static BuildingLocations.BuildingLocationEntry Spot(BuildingLocations.Location location, Vector2 offset) {
            return new BuildingLocations.BuildingLocationEntry {
                layout = BuildingDefinition.AccessLayout.FullyWalkable, location = location, index = 1, count = 1, offset = offset
            };
        }

        private static AnimationSetup OneFrame(string name) {
            // One default step under the given name; Idling is the only animation the definitions
            // here use.
            var entry = new AnimationEntry { name = name, steps = new List<AnimationStep> { new AnimationStep() } };
            return new AnimationSetup { entries = new List<AnimationEntry> { entry } };
        }

        // A world object with its drawing on a child, so that hiding a renderer leaves the pooled
        // object itself alone.
        private static T Prefab<T>(SpriteSortingValues.Designation designation, System.Action<T, SpriteRenderer> wire)
            where T : WorldObject {
            // The component sits on its own object, while the child view holds the sorting and the
            // renderer. Both containers are the view, so moving and rotating act on the drawing.
            var prefab = Add<T>();
            var view = new GameObject("view");
            view.transform.SetParent(prefab.transform, false);
            prefab.movableContainer = prefab.rotatableContainer = view.transform;
            prefab.sorting = view.AddComponent<WorldObjectSorting>();
            prefab.sorting.designation = designation;
            prefab.sorting.sortingEntries = new List<WorldObjectSorting.SortingEntry>();
            // wire receives the one renderer and assigns it to whichever fields the type has.
            wire(prefab, view.AddComponent<SpriteRenderer>());
            return prefab;
        }
    }
}
